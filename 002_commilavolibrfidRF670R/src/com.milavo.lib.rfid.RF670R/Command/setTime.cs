using System;
using System.Xml;
using System.Text;

namespace com.milavo.lib.rfid.RF670R.Command
{
    /// <summary>
    /// Sends a timestamp string to the reader. The string itself is not validated anywhere in this
    /// class.
    /// </summary>
    public class setTime : CommandObject
    {
        private string m_utcTime = null;

        /// <summary>
        /// Supplies the current system time with its UTC offset, formatted according to ISO 8601 standard.
        /// </summary>
        public setTime()
            : base(CommandIdentifiers.setTime, "setTime")
        {
            // The format gives local time with milliseconds and the offset appended, e.g. a time
            // followed by "+02:00". This keeps the instant unambiguous without converting it.
            DateTime now = DateTime.Now;
            m_utcTime = now.ToString("yyyy-MM-ddTHH:mm:ss.fffzzz");
        }

        /// <summary>
        /// Sets the time on the host system.
        /// </summary>
        /// <param name="utcTime">UTC Time</param>
        public setTime(string utcTime)
            : base(CommandIdentifiers.setTime, "setTime")
        {
            // Stored as given; nothing checks that it follows ISO 8601.
            m_utcTime = utcTime;
        }

        #region Result Property Value Accessors
        /// <summary>
        /// Getter for request parameter utcTime
        /// </summary>
        /// <remarks>
        /// Must be in ISO 8601 Format.
        /// </remarks>
        public string value_utcTime
        {
            get { return m_utcTime; }
        }

        /// <summary>
        /// Getter for utcTime, code path used for converting the string utcTime to a DateTime Object safely
        /// </summary>
        public DateTime value_utcTimeAsDateTime
        {
            get
            {
                DateTime regTime;
                // A string that fails to parse yields DateTime.MinValue instead of an exception.
                // Parsing uses the current culture, and a string carrying an offset is converted
                // to local time.
                DateTime.TryParse(m_utcTime, out regTime);
                return regTime;
            }
        }
        #endregion

        public override string ToXmlString()
        {

            StringBuilder sb = new StringBuilder("<frame>\r" +
                     "\t<cmd>\r" +
                     "\t\t<id>");
            sb.Append(value_id.ToString());
            sb.Append("</id>\r" +
                     "\t\t<setTime>\r" +
                     "\t\t\t<utcTime>");
            // Inserted verbatim, so the string must already be valid element text. A null value
            // appends nothing and produces an empty utcTime element.
            sb.Append(m_utcTime);
            sb.Append("</utcTime>\r" +
                  "\t\t</setTime>\r" +
                  "\t</cmd>\r" +  //close out cmd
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
                // Only the closing frame ends the loop; all other end tags fall through to Read().
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "frame")
                {
                    //Finish the while when we exit the frame
                    break;
                }
                else if (reader.NodeType == XmlNodeType.Element)
                {
                    //Handle start element state change
                    if (reader.Name == "resultCode")
                    {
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
            }

            //Perform Error Checking for MandatoryResponse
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
