/*
 * Requests the reader's air-protocol settings and keeps the six reply values (initialQ, profile,
 * channels, retry, idLength, writeBoost) for callers. ToXmlString builds the request frame.
 * ResponseHandler reads the reply and records which values it found. It raises completion only if
 * all six were present, the XmlTagName element was seen and resultCode was zero. A non-zero
 * resultCode is passed to ErrorResponseHandler and stops parsing at once. The value_ accessors
 * return whatever the last handled reply stored.
 */
using System;
using System.Xml;
using System.Globalization;
using System.Linq;
using System.Text;


namespace com.milavo.lib.rfid.RF670R.Command
{
    public class getProtocolConfig : CommandObject
    {

        //		Response XML
        private int m_initialQ;
        private int m_profile;
        /// <summary>
        /// Null until a reply containing a channels element has been parsed.
        /// </summary>
        private int[] m_channels;
        private int m_retry;
        private int m_idLength;
        private float m_writeBoost;


        public getProtocolConfig()
            : base(CommandIdentifiers.getProtocolConfig, "getProtocolConfig")
        {

        }

        /// <summary>
        /// Getter for response parameter initialQ
        /// </summary>
        public int value_initialQ
        {
            get { return m_initialQ; }
        }

        /// <summary>
        /// Getter for response parameter profile
        /// </summary>
        public int value_profile
        {
            get { return m_profile; }
        }

        /// <summary>
        /// Getter for response parameter channels
        /// </summary>
        public int[] value_channels
        {
            get { return m_channels; }
        }

        /// <summary>
        /// Returns the channel array rendered by the base IntArrayToString helper, for display or
        /// resending.
        /// </summary>
        public string value_channelListString
        {
            get { return IntArrayToString(m_channels); }
        }

        /// <summary>
        /// Getter for response parameter retry
        /// </summary>
        public int value_retry
        {
            get { return m_retry; }
        }

        /// <summary>
        /// Getter for response parameter idlength
        /// </summary>
        public int value_idLength
        {
            get { return m_idLength; }
        }

        /// <summary>
        /// Getter for response parameter writeBoost
        /// </summary>
        public float value_writeBoost
        {
            get { return m_writeBoost; }
        }

        public string value_writeBoostString
        {
            // Fixed en-US culture and "#0.00" keep a dot decimal separator and two decimals on any
            // machine; 2 becomes "2.00" and 0.5 becomes "0.50".
            get { return m_writeBoost.ToString("#0.00", CultureInfo.CreateSpecificCulture("en-US")); }
        }

        public override string ToXmlString()
        {
            // Same frame layout as the other commands: carriage-return separated lines, tab
            // indents and the command id inside the id element.
            StringBuilder sb = new StringBuilder("<frame>\r" +
                  "\t<cmd>\r" +
                  "\t\t<id>");
            sb.Append(value_id.ToString());
            sb.Append("</id>\r" +
                  "\t\t<getProtocolConfig/>\r" +
                  "\t</cmd>\r" +
                  "</frame>\r");
            return sb.ToString();
        }

        public override void ResponseHandler(XmlReader reader) //Handle Incoming XmlReader from CommandObject Response
        {
            bool readMore = true; //loop while true

            bool foundCommandId = false;
            bool foundResultCode = false;

            // One flag per mandatory reply value; the success check further down needs every one
            // of them set.
            bool foundResponseInitialQ = false;
            bool foundResponseProfile = false;
            bool foundResponseChannels = false;
            bool foundResponseRetry = false;
            bool foundResponseIdLength = false;
            bool foundResponseWriteBoost = false;

            // Stays 0 if no resultCode arrives, but success also requires foundResultCode, so a
            // missing code cannot pass as success.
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
                        // The element is consumed entirely, so the loop continues without Read; a
                        // non-integer value makes ReadElementContentAsInt throw out of the
                        // handler.
                        resMatchControl = reader.ReadElementContentAsInt();
                        foundResultCode = true;

                        if (resMatchControl != 0)
                        {
                            ErrorResponseHandler(base.RFIDReader, reader, this.CommandName, resMatchControl, this.ToXmlString());
                            return;
                        }
                        // Skips the Read at the bottom because the reader already rests on the
                        // node after resultCode.
                        continue;
                    }
                    else if (reader.Name == "returnValue")
                    {
                        //Just part of the structures here
                    }
                    else if (reader.Name == XmlTagName)
                    {
                        foundCommandId = true;
                    }
                    else if (reader.Name == "initialQ")
                    {
                        foundResponseInitialQ = true;
                        m_initialQ = reader.ReadElementContentAsInt();
                        Debugger.WriteDebugLine(CommandName + ".returnValue.initialQ=" + m_initialQ.ToString());
                        continue;
                    }
                    else if (reader.Name == "profile")
                    {
                        foundResponseProfile = true;
                        m_profile = reader.ReadElementContentAsInt();
                        Debugger.WriteDebugLine(CommandName + ".returnValue.profile=" + m_profile.ToString());
                        continue;
                    }
                    else if (reader.Name == "channels")
                    {
                        foundResponseChannels = true;
                        string tmpStr = reader.ReadElementContentAsString();
                        // Splits the comma list and converts each piece, so "1,5,9" becomes [1, 5,
                        // 9]; an empty element gives one empty piece, which Convert.ToInt32
                        // rejects with a FormatException.
                        m_channels = (from n in tmpStr.Split(',') select Convert.ToInt32(n)).ToArray();
                        Debugger.WriteDebugLine(CommandName + ".returnValue.channels=" + tmpStr);
                        continue;
                    }
                    else if (reader.Name == "retry")
                    {
                        foundResponseRetry = true;
                        m_retry = reader.ReadElementContentAsInt();
                        Debugger.WriteDebugLine(CommandName + ".returnValue.hWVersion=" + m_retry.ToString());
                        continue;
                    }
                    else if (reader.Name == "idLength")
                    {
                        foundResponseIdLength = true;
                        m_idLength = reader.ReadElementContentAsInt();
                        Debugger.WriteDebugLine(CommandName + ".returnValue.idLength=" + m_idLength);
                        continue;
                    }
                    else if (reader.Name == "writeBoost")
                    {
                        foundResponseWriteBoost = true;
                        m_writeBoost = reader.ReadElementContentAsFloat();
                        Debugger.WriteDebugLine(CommandName + ".returnValue.writeBoost=" + m_writeBoost);
                        continue;
                    }
                    else
                    {
                        Debugger.WriteDebugLine(CommandName + ":Unhandled xml element name=\"" + reader.Name + "\"");
                    }
                }
                readMore = reader.Read();
            } //End readMore

            //Perform Error Checking for MandatoryResponse
            if (foundResponseInitialQ)
            {
                if (foundResponseProfile)
                {
                    if (foundResponseChannels)
                    {
                        if (foundResponseRetry)
                        {
                            if (foundResponseIdLength)
                            {
                                if (foundResponseWriteBoost)
                                {
                                    if (foundCommandId)
                                    {
                                        if (foundResultCode)
                                        {
                                            // Reached only when all six values, the command
                                            // element and a resultCode were present; values that
                                            // did arrive are still stored in the fields even when
                                            // this point is never reached.
                                            if (resMatchControl == 0)
                                            {


                                                //Success
                                                RFIDReader.RaiseCommandComplete(new CommandCompleteEventArgs(this));
                                            }
                                        }
                                    }
                                }
                            }//end check foundResponseIdLength

                        }//end check foundRetry

                    }//end check foundResponseChannels

                }//end check foundResponseProfile

            }//end check foundResponseInitialQ
        }
    }
}
