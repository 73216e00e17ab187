/*
 * Builds a resetReader request with an optional resetType element. It raises the command-complete
 * event when the reply carries this command's element and a zero resultCode. The parameterless
 * constructor marks the type as unspecified, so the request has no resetType. The enum constructor
 * leaves that flag false, so the chosen type's name is always sent, Default included.
 */
using System;
using System.Text;
using System.Xml;

namespace com.milavo.lib.rfid.RF670R.Command
{
    /// <summary>
    /// <p>Reset the machine and basic software.</p>
    /// <p>resetReader.value_resetTypeString (optional)</p>
    /// </summary>
    public class resetReader : CommandObject
    {
        private enumResetType m_resetType;
        /// <summary>
        /// True only after the parameterless constructor; the enum constructor leaves it at its
        /// default of false.
        /// </summary>
        private bool m_ResetTypeNotSpecified;


        public resetReader()
            : base(CommandIdentifiers.resetReader, "resetReader")
        {
            m_ResetTypeNotSpecified = true;
            m_resetType = enumResetType.Default;
        }
        public resetReader(enumResetType resetType)
            : base(CommandIdentifiers.resetReader, "resetReader")
        {
            m_resetType = resetType;
        }
        public enumResetType value_resetType
        {
            get { return m_resetType; }
        }
        /// <summary>
        /// Enum.GetName gives the member name, so Reboot becomes "Reboot". A value outside the enum
        /// gives null, which StringBuilder appends as nothing.
        /// </summary>
        public string value_resetTypeString
        {
            get { return Enum.GetName(typeof(enumResetType), m_resetType); }
        }


        public override string ToXmlString()
        {
            StringBuilder sb = new StringBuilder(
               "<frame>\r" +
               "\t<cmd>\r" +
               "\t\t<id>");
            sb.Append(this.value_id.ToString());
            sb.Append("</id>\r" +
                  "\t\t<resetReader>\r");
            // For example, new resetReader() sends an empty resetReader element, while new
            // resetReader(enumResetType.Default) sends a resetType element holding "Default".
            if (!m_ResetTypeNotSpecified)
            {
                sb.Append("\t\t\t<resetType>");
                sb.Append(this.value_resetTypeString);
                sb.Append("</resetType>\r ");
            }
            sb.Append("\t\t</resetReader>\r" +
                      "\t</cmd>\r" +
                      "</frame>\r");
            return sb.ToString();
        }

        public override void ResponseHandler(XmlReader reader)
        {
            bool b_continue = true;
            bool b_thisCommandResponseFound = false;

            bool b_resultCodeFound = false;

            int m_resultCode = 0;
            while (b_continue)
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "frame") // Whole frame found, end of response
                {
                    break; // all done reading
                }
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == "resultCode")
                    {
                        // The element is consumed whole, so the loop continues without calling
                        // Read.
                        m_resultCode = reader.ReadElementContentAsInt();
                        b_resultCodeFound = true;
                        if (m_resultCode != 0)
                        {
                            // A nonzero code goes to the error path and returns, so no completion
                            // event is raised.
                            ErrorResponseHandler(RFIDReader, reader, this.CommandName, m_resultCode, ToXmlString());
                            return;
                        }
                        continue;
                    }
                    else if (reader.Name == this.XmlTagName) // returnValue element
                    {
                        b_thisCommandResponseFound = true;
                    }
                    else
                    {
                        Debugger.WriteDebugLine(this.CommandName + ":Unhandled xml element name=\"" + reader.Name + "\"");
                    }
                }
                b_continue = reader.Read();
            }
            // A reply missing the command's element or the resultCode raises nothing.
            if (b_thisCommandResponseFound)
            {
                if (b_resultCodeFound)
                {
                    if (m_resultCode == 0)
                    {
                        RFIDReader.RaiseCommandComplete(new CommandCompleteEventArgs(this));
                    }
                }
            }
        }

        /// <summary>
        /// Only the member name goes into the request, so renaming a member changes the text sent
        /// to the reader.
        /// </summary>
        public enum enumResetType
        {
            Default,
            Reboot,
            Defcfg
        }
    }
}
