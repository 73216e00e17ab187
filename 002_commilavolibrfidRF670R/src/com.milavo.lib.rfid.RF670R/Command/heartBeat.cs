/*
 * Sends an empty heartBeat command to the reader. When the reply carries this command's element
 * and a zero resultCode, it raises the command-complete event; the reply has no payload to store.
 */
using System.Xml;
using com.milavo.lib.rfid.RF670R;

namespace com.milavo.lib.rfid.RF670R.Command
{
    /// <summary>
    /// May be used externally to keep the RFID reader alive.
    /// </summary>
    public class heartBeat : CommandObject
    {

        public heartBeat()
            : base(CommandIdentifiers.heartBeat, "heartBeat")
        {
        }

        public override string ToXmlString()
        {
            // The request is a fixed frame whose only variable part is the command id.
            string r = "<frame>\r" +
                "\t<cmd>\r" +
                "\t\t<id>" + this.value_id.ToString() + "</id>\r" +
                "\t\t<heartBeat />\r" +
                "\t</cmd>\r" +
                "</frame>\r";
            return r;
        }

        public override void ResponseHandler(XmlReader reader)
        {
            bool b_continue = true;
            bool b_thisCommandResponseFound = false;

            bool b_resultCodeFound = false;

            int m_resultCode = 0;
            while (b_continue)
            {
                if (reader.NodeType == XmlNodeType.EndElement)
                {
                    if (reader.Name == "frame") // Whole frame found, end of response
                    {
                        break; // all done reading
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element)
                {

                    if (reader.Name == "resultCode")
                    {
                        // The element is consumed whole, so the loop continues without calling
                        // Read, which would otherwise skip the following node.
                        m_resultCode = reader.ReadElementContentAsInt();
                        b_resultCodeFound = true;
                        if (m_resultCode != 0)
                        {
                            // A nonzero code goes to the error path and returns, so no completion
                            // event follows.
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
                // Unhandled elements fall through to here; Read returning false at the end of
                // input also ends the loop.
                b_continue = reader.Read();
            }
            // A reply without a resultCode, or without the command's element, raises nothing and
            // calls no error path.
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
    }
}
