/*
 * Sends antenna settings. ToXmlString writes one antenna element per AntennaConfiguration, always
 * with its name, and with power, cableLoss, gain and rSSIThreshold only where the matching Has
 * flag is set. ResponseHandler scans the reply up to the closing frame and hands a nonzero
 * resultCode to ErrorResponseHandler. It raises command-complete only after it has seen both the
 * setAntennaConfig element and a zero resultCode. The reply carries no values to keep.
 */
using System.Xml;
using System.Collections.Generic;
using System.Text;
namespace com.milavo.lib.rfid.RF670R.Command
{
    public class setAntennaConfig : CommandObject
    {
        private List<AntennaConfiguration> m_AntennaConfigurations;

        /// <summary>
        /// Sets, for each antenna, only the values whose Has... flag is set.
        /// </summary>
        /// <param name="antennas">Antenna configurations</param>
        public setAntennaConfig(List<AntennaConfiguration> antennas)
            : base(CommandIdentifiers.setAntennaConfig, "setAntennaConfig")
        {
            // The list is kept by reference and read on every ToXmlString call, so changes made to
            // it before sending show up in the request; a null list throws there.
            m_AntennaConfigurations = antennas;
        }

        public override string ToXmlString()
        {
            StringBuilder sb = new StringBuilder("<frame>\r" +
                  "\t<cmd>\r" +
                  "\t\t<id>");
            sb.Append(value_id.ToString());
            sb.Append("</id>\r" +
                  "\t\t<setAntennaConfig>\r");
            // For example, an antenna named A1 with only HasPower set and power 300 gives an
            // antenna element holding <antennaName>A1</antennaName> and <power>300</power>, with
            // no other children.
            foreach (AntennaConfiguration ac in m_AntennaConfigurations)
            {
                sb.Append("\t\t\t<antenna>\r" +
                      "\t\t\t\t<antennaName>");
                sb.Append(ac.value_antennaName);
                sb.Append("</antennaName>\r");
                if (ac.HasPower)
                {
                    sb.Append("\t\t\t\t<power>");
                    // Power and rSSIThreshold are formatted with ToString, while cableLoss and
                    // gain are taken as they are from their String properties.
                    sb.Append(ac.value_power.ToString());
                    sb.Append("</power>\r");
                }
                if (ac.HasCableLoss)
                {
                    sb.Append("\t\t\t\t<cableLoss>");
                    sb.Append(ac.value_cableLossString);
                    sb.Append("</cableLoss>\r");
                }
                if (ac.HasGain)
                {
                    sb.Append("\t\t\t\t<gain>");
                    sb.Append(ac.value_gainString);
                    sb.Append("</gain>\r");
                }
                if (ac.HasRssiThreshold)
                {
                    sb.Append("\t\t\t\t<rSSIThreshold>");
                    sb.Append(ac.value_rSSIThreshold.ToString());
                    sb.Append("</rSSIThreshold>\r");
                }
                sb.Append("\t\t\t</antenna>\r");
            }
            sb.Append("\t\t</setAntennaConfig>\r" +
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

            while (readMore)
            {
                // Every element other than resultCode and setAntennaConfig, the returnValue
                // wrapper included, is only logged as unhandled and then stepped over.
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "frame")
                {
                    //Finish the while when we exit the frame
                    break;
                }
                else if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == "resultCode")
                    {
                        resMatchControl = reader.ReadElementContentAsInt();
                        foundResultCode = true;

                        if (resMatchControl != 0)
                        {
                            ErrorResponseHandler(base.RFIDReader, reader, this.CommandName, resMatchControl, this.ToXmlString());
                            return;
                        }
                        // ReadElementContentAsInt has already moved past resultCode, so the loop
                        // goes on without another Read.
                        continue;
                    }
                    else if (reader.Name == XmlTagName)
                    {
                        foundCommandId = true;
                    }
                    else
                    {
                        Debugger.WriteDebugLine(CommandName + ":Unhandled xml element name=\"" + reader.Name + "\"");
                    }
                }
                readMore = reader.Read();
            } //End readMore

            // If either element is missing, the handler ends with no command-complete and no error
            // call.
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
