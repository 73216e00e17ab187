/*
 * Builds the greeting frame the host sends to the reader and reads the configuration id and type
 * from the reply. The constructors set the reader mode, reader type and supported versions. The
 * defaults are an unspecified mode, SIMATIC_RF670R and a single V1.0. ToXmlString escapes the text
 * values and adds readerMode only when one was given. ResponseHandler stores configID and
 * configType. It raises completion on RFIDReader when every expected element is present with a
 * zero resultCode, and calls ErrorResponseHandler for a non-zero code.
 */
using System;
using System.Security;
using System.Text;
using System.Xml;

namespace com.milavo.lib.rfid.RF670R.Command
{
    // hostGreetings
    public class hostGreetings : CommandObject
    {
        private String m_value_readerType = "SIMATIC_RF670R";
        private String[] m_value_versions = { "V1.0" };
        /// <summary>
        /// While this stays NotSpecified, no readerMode element is written into the request.
        /// </summary>
        private value_ReaderModeEnum m_value_ReaderMode = value_ReaderModeEnum.NotSpecified;

        private String m_configType = null;
        private String m_configID = null;

        public hostGreetings()
            : base(CommandIdentifiers.hostGreetings, "hostGreetings")
        {
        }

        public hostGreetings(value_ReaderModeEnum value_ReaderMode)
            : base(CommandIdentifiers.hostGreetings, "hostGreetings")
        {
            m_value_ReaderMode = value_ReaderMode;
        }


        public hostGreetings(value_ReaderModeEnum value_ReaderMode, String value_readerType)
            : base(CommandIdentifiers.hostGreetings, "hostGreetings")
        {
            m_value_ReaderMode = value_ReaderMode;
            m_value_readerType = value_readerType;
        }

        public hostGreetings(value_ReaderModeEnum value_ReaderMode, String value_readerType, String[] value_versions)
            : base(CommandIdentifiers.hostGreetings, "hostGreetings")
        {
            m_value_ReaderMode = value_ReaderMode;
            m_value_readerType = value_readerType;
            m_value_versions = value_versions;
        }

        public String value_configType
        {
            get { return m_configType; }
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
                        "\t\t<hostGreetings>\r" +
                            "\t\t\t<readerType>");
            // SecurityElement.Escape replaces XML-special characters such as < and & with
            // entities, so the value stays element text.
            _sb.Append(SecurityElement.Escape(m_value_readerType));
            _sb.Append("</readerType>\r");
            if (m_value_ReaderMode != value_ReaderModeEnum.NotSpecified)
            {
                // Enum.GetName writes the enum member's own name as the element text.
                _sb.Append("\t\t\t<readerMode>" + Enum.GetName(typeof(value_ReaderModeEnum), m_value_ReaderMode) + "</readerMode>\r");
            }
            _sb.Append("\t\t\t<supportedVersions>\r");

            // Each entry becomes its own escaped version element, in array order. For example, {
            // "V1.0", "V1.1" } gives two version elements.
            foreach (String item in m_value_versions)
            {
                _sb.Append("\t\t\t\t<version>" + SecurityElement.Escape(item) + "</version>\r");
            }

            _sb.Append("\t\t\t</supportedVersions>\r" +
                            "\t\t</hostGreetings>\r" +
                    "\t</cmd>\r" +
                    "</frame>\r");
            return _sb.ToString();
        }

        /// <summary>
        /// Walks the reply up to the closing frame tag. Branches that read element content continue
        /// without Read, because that read has already moved past the element.
        /// </summary>
        public override void ResponseHandler(XmlReader reader)
        {
            bool bContinueLooping = true;
            bool bReturnValueDetected = false;
            bool bReturnValueElementDetected = false;
            bool bVersionDetected = false;
            bool bConfigIDDetected = false;
            bool bConfigTypeDetected = false;

            bool bReturnResult = false;
            int iResultCode = 0;
            while (bContinueLooping)
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "frame")
                {
                    break;
                }
/*
<?xml version="1.0"?>
<frame>
	<rsp>
		<id>2</id>
		<hostGreetings>
			<returnValue>
				<version>V1.0</version>
				<configID>0</configID>
				<configType>dhcp</configType>
			</returnValue>
			<resultCode>0</resultCode>
		</hostGreetings>
	</rsp>
</frame>
*/
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == "resultCode")
                    {
                        iResultCode = reader.ReadElementContentAsInt();
                        bReturnResult = true;

                        // A non-zero code goes to ErrorResponseHandler with the rebuilt request
                        // text and ends parsing, so no completion is raised.
                        if (iResultCode != 0)
                        {
                            ErrorResponseHandler(RFIDReader, reader, CommandName, iResultCode, ToXmlString());
                            return;
                        }
                        continue;
                    }
                    else if (reader.Name == XmlTagName)
                    {
                        // Marks the command element named by XmlTagName. The returnValue element
                        // is tracked separately, and both must appear.
                        bReturnValueDetected = true;
                    }
                    else if (reader.Name == "returnValue")
                    {
                        bReturnValueElementDetected = true;
                    }
                    else if (reader.Name == "version")
                    {
                        // The reported version is logged but not stored. Only its presence counts
                        // toward completion.
                        bVersionDetected = true;
                        String version = reader.ReadElementContentAsString();
                        Debugger.WriteDebugLine(CommandName + ".returnValue.version=" + version);
                        continue;
                    }
                    else if (reader.Name == "configID")
                    {
                        bConfigIDDetected = true;
                        m_configID = reader.ReadElementContentAsString();
                        Debugger.WriteDebugLine(CommandName + ".returnValue.configID=" + m_configID);
                        continue;
                    }
                    else if (reader.Name == "configType")
                    {
                        bConfigTypeDetected = true;
                        m_configType = reader.ReadElementContentAsString();
                        Debugger.WriteDebugLine(CommandName + ".returnValue.configType=" + m_configType);
                        continue;
                    }
                    else
                    {
                        Debugger.WriteDebugLine(CommandName + ":Unhandled xml element name=\"" + reader.Name + "\"");
                    }
                }

                bContinueLooping = reader.Read();
            }

            // Completion needs configType, configID, the command element, returnValue, a version
            // and a zero resultCode. If any of these is missing, the call ends with neither an
            // event nor an error.
            if (bConfigTypeDetected)
            {
                if (bConfigIDDetected)
                {
                    if (bReturnValueDetected)
                    {
                        if (bReturnValueElementDetected)
                        {
                            if (bVersionDetected)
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
    }
}
