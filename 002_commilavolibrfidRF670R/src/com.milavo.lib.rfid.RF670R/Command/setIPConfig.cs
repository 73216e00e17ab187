/*
 * Builds a request to set the reader's network settings and checks the reply. Each address string
 * is escaped and written only when it is non-null. dHCPEnable is written only when a constructor
 * took a DHCP flag, so the request carries just the settings that were given. ResponseHandler
 * needs only the command element and a zero resultCode to raise completion on RFIDReader. A
 * non-zero code goes to ErrorResponseHandler.
 */
using System;
using System.Security;
using System.Text;
using System.Xml;

namespace com.milavo.lib.rfid.RF670R.Command
{
    // setIPConfig
    public class setIPConfig : CommandObject
    {
        private String m_IpAddress = null;
        private String m_SubnetMask = null;
        private String m_Gateway = null;
        private bool m_DHCPenable = false;
        /// <summary>
        /// Separates "false" from "not given". Only the constructors with a bool set it, so the
        /// three-string constructor sends no dHCPEnable element at all.
        /// </summary>
        private bool m_DHCP_valueWasSpecified = false;

        public setIPConfig(String IpAddress, String SubnetMask, String Gateway)
            : base(CommandIdentifiers.setIPConfig, "setIPConfig")
        {
            m_DHCPenable = false;

            m_IpAddress = IpAddress;
            m_SubnetMask = SubnetMask;
            m_Gateway = Gateway;
        }

        public setIPConfig(bool DHCPenable)
            : base(CommandIdentifiers.setIPConfig, "setIPConfig")
        {
            m_DHCP_valueWasSpecified = true;
            m_DHCPenable = DHCPenable;
        }

        public setIPConfig(String IpAddress, String SubnetMask, String Gateway, bool DHCPenable)
            : base(CommandIdentifiers.setIPConfig, "setIPConfig")
        {
            m_DHCP_valueWasSpecified = true;
            m_DHCPenable = DHCPenable;

            m_IpAddress = IpAddress;
            m_SubnetMask = SubnetMask;
            m_Gateway = Gateway;
        }

        public override String ToXmlString()
        {
            StringBuilder _sb = new StringBuilder("<frame>\r");
            _sb.Append("\t<cmd>\r");
            _sb.Append("\t\t<id>" + value_id + "</id>\r");
            // The command element's name comes from XmlTagName, and the closing tag below uses the
            // same value, so the two always match.
            _sb.Append("\t\t<" + XmlTagName + ">\r");

            if (m_IpAddress != null)
            {
                _sb.Append("\t\t\t<iPAddress>" + SecurityElement.Escape(m_IpAddress) + "</iPAddress>\r");
            }
            if (m_SubnetMask != null)
            {
                _sb.Append("\t\t\t<subNetMask>" + SecurityElement.Escape(m_SubnetMask) + "</subNetMask>\r");
            }
            if (m_Gateway != null)
            {
                _sb.Append("\t\t\t<gateway>" + SecurityElement.Escape(m_Gateway) + "</gateway>\r");
            }
            if (m_DHCP_valueWasSpecified)
            {
                // bool.ToString writes True or False. For example, setIPConfig(false) yields a
                // body holding only <dHCPEnable>False</dHCPEnable>.
                _sb.Append("\t\t\t<dHCPEnable>" + m_DHCPenable.ToString() + "</dHCPEnable>\r");
            }

            _sb.Append("\t\t</" + XmlTagName + ">\r");
            _sb.Append("\t</cmd>\r");
            _sb.Append("</frame>\r");

            return _sb.ToString();
        }

        /// <summary>
        /// No return values are read. Any child element other than resultCode and the command
        /// element is only logged.
        /// </summary>
        public override void ResponseHandler(XmlReader reader)
        {
            bool bContinueLooping = true;
            bool bReturnValueDetected = false;
            bool bReturnResult = false;
            int iResultCode = 0;
            while (bContinueLooping)
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "frame")
                {
                    break;
                }

                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == "resultCode")
                    {
                        iResultCode = reader.ReadElementContentAsInt();
                        bReturnResult = true;

                        if (iResultCode != 0)
                        {
                            ErrorResponseHandler(RFIDReader, reader, CommandName, iResultCode, ToXmlString());
                            return;
                        }
                        continue;
                    }
                    else if (reader.Name == XmlTagName)
                    {
                        bReturnValueDetected = true;
                    }
                    else
                    {
                        Debugger.WriteDebugLine(CommandName + ":Unhandled xml element name=\"" + reader.Name + "\"");
                    }
                }
                bContinueLooping = reader.Read();
            }

            if (bReturnValueDetected)
            {
                // A reply without resultCode raises no completion and reports no error.
                if (bReturnResult && iResultCode == 0)
                {
                    RFIDReader.RaiseCommandComplete(new CommandCompleteEventArgs(this));
                }
            }

        }
    }
}
