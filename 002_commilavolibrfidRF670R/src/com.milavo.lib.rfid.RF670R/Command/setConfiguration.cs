/*
 * Sends configuration text to the reader inside a CDATA section and reads back the configuration
 * id the reader reports. ToXmlString inserts the text unchanged. ResponseHandler stores configID
 * and raises completion on RFIDReader once the command element, returnValue and configID have all
 * appeared with a zero resultCode. A non-zero code goes to ErrorResponseHandler instead.
 */
using System;
using System.Text;
using System.Xml;

namespace com.milavo.lib.rfid.RF670R.Command
{
    // setConfiguration
    public class setConfiguration : CommandObject
    {
        private String m_configData = null;
        private String m_configID = null;

        public setConfiguration(String configData)
            : base(CommandIdentifiers.setConfiguration, "setConfiguration")
        {
            m_configData = configData;
        }

        public String value_configData
        {
            get { return m_configData; }
        }

        public String value_configID
        {
            get { return m_configID; }
        }

        public override String ToXmlString()
        {
            StringBuilder _sb = new StringBuilder("<frame>\r" +
                                                "\t<cmd>\r" +
                                                    "\t\t<id>");
            _sb.Append(value_id);
            _sb.Append("</id>\r" +
                        "\t\t<setConfiguration>\r" +
                            "\t\t\t<configData>\r" +
                                "\t\t\t\t<![CDATA["
                                );
            // The data is not escaped, because CDATA keeps it literal. The four tabs before ]]>
            // lie inside the section, so they become part of the text sent after the data.
            _sb.Append(m_configData);
            _sb.Append("\t\t\t\t]]>\r" +
                            "\t\t\t</configData>\r" +
                        "\t\t</setConfiguration>\r" +
                    "\t</cmd>\r" +
                    "</frame>\r");
            return _sb.ToString();
        }

        public override void ResponseHandler(XmlReader reader)
        {
            bool bContinueLooping = true;
            bool bReturnValueDetected = false;
            bool bConfigIDDetected = false;
            bool bReturnValueElementDetected = false;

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
                    else if (reader.Name == "returnValue")
                    {
                        bReturnValueElementDetected = true;
                    }
                    else if (reader.Name == "configID")
                    {
                        bConfigIDDetected = true;
                        // The id is stored as text. The read moves past the element, so the loop
                        // continues without Read.
                        m_configID = reader.ReadElementContentAsString();
                        continue;
                    }
                    else
                    {
                        Debugger.WriteDebugLine(CommandName + ":Unhandled xml element name=\"" + reader.Name + "\"");
                    }
                }
                bContinueLooping = reader.Read();
            }

            // If configID or returnValue is missing, the call ends with neither completion nor an
            // error.
            if (bReturnValueDetected)
            {
                if (bConfigIDDetected)
                {
                    if (bReturnValueElementDetected)
                    {
                        if (bReturnResult)
                        {
                            if (iResultCode == 0)
                            {
                                RFIDReader.RaiseCommandComplete(new CommandCompleteEventArgs(this));
                            }
                        }
                    }
                }
            }

        }
    }
}
