/*
 * Builds the request that stops the reader and handles its reply the same way startReader does.
 * ToXmlString frames the command id with an empty stopReader element. ResponseHandler reads until
 * the frame closes and raises completion only for a zero resultCode with the XmlTagName element
 * present. A non-zero code goes to ErrorResponseHandler and parsing stops there.
 */
using System.Xml;
namespace com.milavo.lib.rfid.RF670R.Command
{
    /// <summary>
    /// Has no access modifier, so it is internal to the assembly.
    /// </summary>
    class stopReader : CommandObject
    {
        public stopReader()
            : base(CommandIdentifiers.stopReader, "stopReader")
        {

        }

        public override string ToXmlString()
        {
            // With id 4 the request is "<frame>\r\t<cmd>\r\t\t<id>4</id>\r\t\t<stopReader
            // />\r\t</cmd>\r</frame>\r".
            string retVal = "<frame>\r" +
                  "\t<cmd>\r" +
                  "\t\t<id>" + value_id.ToString() + "</id>\r" +
                  "\t\t<stopReader />\r" +
                  "\t</cmd>\r" +
                  "</frame>\r";

            return retVal;
        }

        public override void ResponseHandler(System.Xml.XmlReader reader) //Handle Incoming XmlReader from CommandObject Response
        {
            bool readMore = true; //loop while true

            bool foundCommandId = false;
            bool foundResultCode = false;
            int resMatchControl = 0;

            while (readMore)
            {
                if (reader.NodeType == XmlNodeType.EndElement)
                {
                    if (reader.Name == "frame")
                    {
                        //Finish the while when we exit the frame
                        break;
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element)
                {

                    if (reader.Name == "resultCode")
                    {
                        // Reading the element content advances past its end tag, hence the
                        // continue instead of falling through to Read.
                        resMatchControl = reader.ReadElementContentAsInt();
                        foundResultCode = true;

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
                    else
                    {
                        Debugger.WriteDebugLine(CommandName + ":Unhandled xml element name=\"" + reader.Name + "\"");
                    }
                }
                readMore = reader.Read();
            } //End readMore

            // A reply lacking the command element or resultCode produces no event of any kind.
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
