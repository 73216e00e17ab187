/*
 * Asks the reader for its antenna settings and parses the reply into one AntennaConfiguration per
 * antenna element. ToXmlString builds the request frame around the command id. ResponseHandler
 * walks the reply frame, fills the current AntennaConfiguration from its child elements, and
 * stores it in the list when the antenna element closes. Only after the frame closes, with the
 * XmlTagName element seen and a zero resultCode, does it raise completion. A non-zero code goes to
 * ErrorResponseHandler instead.
 */
using System.Xml;
using System.Collections.Generic;
using System.Text;
namespace com.milavo.lib.rfid.RF670R.Command
{
    public class getAntennaConfig : CommandObject
    {
        /// <summary>
        /// Null until the first response is handled, then replaced by a fresh list on every
        /// ResponseHandler call, so it holds only the latest reply.
        /// </summary>
        private List<AntennaConfiguration> m_AntennaConfigurations;

        public getAntennaConfig()
            : base(CommandIdentifiers.getAntennaConfig, "getAntennaConfig")
        {

        }

        public List<AntennaConfiguration> AntennaConfigurations
        {
            get { return m_AntennaConfigurations; }
        }

        public override string ToXmlString()
        {
            // Lines are separated by bare carriage returns with tab indents; with id 7 the frame
            // reads
            // "<frame>\r\t<cmd>\r\t\t<id>7</id>\r\t\t<getAntennaConfig/>\r\t</cmd>\r</frame>\r".
            StringBuilder sb = new StringBuilder("<frame>\r" +
                  "\t<cmd>\r" +
                  "\t\t<id>");
            sb.Append(value_id.ToString());
            sb.Append("</id>\r" +
                  "\t\t<getAntennaConfig/>\r" +
                  "\t</cmd>\r" +
                  "</frame>\r");
            return sb.ToString();
        }

        public override void ResponseHandler(XmlReader reader) //Handle Incoming XmlReader from CommandObject Response
        {
            bool readMore = true; //loop while true

            bool foundCommandId = false;
            bool foundResultCode = false;
            int resMatchControl = 0;

            // Starts a new list per reply so antennas from an earlier response never carry over.
            m_AntennaConfigurations = new List<AntennaConfiguration>();
            AntennaConfiguration ac = new AntennaConfiguration();

            while (readMore)
            {
                if (reader.NodeType == XmlNodeType.EndElement)
                {
                    if (reader.Name == "frame")
                    {
                        //Finish the while when we exit the frame
                        break;
                    }
                    // The antenna end tag is the only point where a configuration is committed;
                    // values read after the last closing antenna are dropped.
                    if (reader.Name == "antenna")
                    {
                        //Add the finished antenna to the list
                        m_AntennaConfigurations.Add(ac);
                        //reset the AntennaConfiguration object
                        ac = new AntennaConfiguration();
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element)
                {

                    if (reader.Name == "resultCode")
                    {
                        // ReadElementContentAsInt consumes the whole element and leaves the reader
                        // on the next node, which is why this branch continues instead of calling
                        // Read again.
                        resMatchControl = reader.ReadElementContentAsInt();
                        foundResultCode = true;

                        // Any non-zero code ends handling here, so no antennas are reported and
                        // completion is not raised.
                        if (resMatchControl != 0)
                        {
                            ErrorResponseHandler(base.RFIDReader, reader, this.CommandName, resMatchControl, this.ToXmlString());
                            return;
                        }
                        continue;
                    }
                    else if (reader.Name == XmlTagName)
                    {
                        foundCommandId = true;
                    }
                    else if (reader.Name == "returnValue")
                    {
                        //Do nothing as the next tag is always "antenna"
                    }
                    else if (reader.Name == "antenna")
                    {
                        //Do nothing as the next tag is always "antennaName"
                    }
                    else if (reader.Name == "antennaName")
                    {
                        // Each value element is read in full and the loop continues without Read,
                        // because the reader already sits on the following node; an extra Read
                        // would skip it.
                        ac.value_antennaName = reader.ReadElementContentAsString();
                        continue;
                    }
                    else if (reader.Name == "power")
                    {
                        ac.value_power = reader.ReadElementContentAsInt();
                        continue;
                    }
                    else if (reader.Name == "cableLoss")
                    {
                        ac.value_cableLoss = reader.ReadElementContentAsFloat();
                        continue;
                    }
                    else if (reader.Name == "gain")
                    {
                        ac.value_gain = reader.ReadElementContentAsFloat();
                        continue;
                    }
                    else if (reader.Name == "rSSIThreshold")
                    {
                        ac.value_rSSIThreshold = reader.ReadElementContentAsInt();
                        continue;
                    }
                    else
                    {
                        Debugger.WriteDebugLine(CommandName + ":Unhandled xml element name=\"" + reader.Name + "\"");
                    }
                }
                readMore = reader.Read();
            } //End readMore

            // All three checks must pass; a reply missing the command element or resultCode ends
            // silently with no event.
            if (foundCommandId)
            {
                if (foundResultCode)
                {
                    if (resMatchControl == 0)
                    {
                        //Success
                        RFIDReader.RaiseCommandComplete(new CommandCompleteEventArgs(this));
                    }
                }
            }
        }
    }
}
