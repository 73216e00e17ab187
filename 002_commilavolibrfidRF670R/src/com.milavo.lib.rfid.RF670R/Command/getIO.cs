/*
 * Builds the request that asks the reader for its general-purpose input and output states, and
 * parses the reply into two IoStates arrays. ToXmlString produces a frame holding only the command
 * id and an empty getIO element. ResponseHandler is then given an XmlReader over the reply and
 * walks it node by node until the closing frame element. On the way it fills m_inValueArray and
 * m_outValueArray from the inValue and outValue texts. The port properties read those arrays, so
 * they hold data only after a reply has been handled.
 */
using System.Text;
using System.Xml;
using com.milavo.lib.rfid.RF670R;

namespace com.milavo.lib.rfid.RF670R.Command
{
    /// <summary>
    /// <p>Query current status of general purpose inputs and general purpose outputs</p>
    /// <p>getIO.inValue (RF670: High = Active)</p>
    /// <p>getIO.outValue: Response: 0: Low, 1: High. Command: 1 = Blink, 2 = High, 3 = Low</p>
    /// <p>getIO.inValues[]</p>
    /// <p>getIO.Inport00</p>
    /// <p>getIO.Inport01</p>
    /// <p>getIO.Inport02</p>
    /// <p>getIO.Inport03</p>
    /// <p>getIO.outValues[]</p>
    /// <p>getIO.Outport00</p>
    /// <p>getIO.Outport01</p>
    /// <p>getIO.Outport02</p>
    /// <p>getIO.Outport03</p>
    /// </summary>
    public class getIO : CommandObject
    {
        /// <summary>
        /// Both arrays stay null until ResponseHandler parses a reply, and each reply replaces them
        /// wholesale rather than updating them.
        /// </summary>
        private IoStates[] m_outValueArray = null;
        private IoStates[] m_inValueArray = null;

        public getIO()
            : base(CommandIdentifiers.getIO, "getIO")
        {
        }

        public string value_inValue
        {
            get { return CreateOutValueString(m_inValueArray); }
        }
        public IoStates[] value_inValues
        {
            get { return m_inValueArray; }
        }
        /// <summary>
        /// Fixed indexes 0 to 3 into the parsed input array. Before any reply the array is null and
        /// this throws NullReferenceException; a parsed array shorter than the index throws
        /// IndexOutOfRangeException.
        /// </summary>
        public IoStates Inport00
        {
            get { return m_inValueArray[0]; }
        }
        public IoStates Inport01
        {
            get { return m_inValueArray[1]; }
        }
        public IoStates Inport02
        {
            get { return m_inValueArray[2]; }
        }
        public IoStates Inport03
        {
            get { return m_inValueArray[3]; }
        }

        public string value_outValue
        {
            get { return CreateOutValueString(m_outValueArray); }
        }
        public IoStates[] value_outValues
        {
            get { return m_outValueArray; }
        }
        /// <summary>
        /// Same indexing rule as the input ports, applied to the parsed output array.
        /// </summary>
        public IoStates Outport00
        {
            get { return m_outValueArray[0]; }
        }
        public IoStates Outport01
        {
            get { return m_outValueArray[1]; }
        }
        public IoStates Outport02
        {
            get { return m_outValueArray[2]; }
        }
        public IoStates Outport03
        {
            get { return m_outValueArray[3]; }
        }

        public override string ToXmlString()
        {
            StringBuilder sb = new StringBuilder(
                "<frame>\r" +
                "\t<cmd>\r" +
                "\t\t<id>"
            );
            sb.Append(this.value_id.ToString());
            sb.Append("</id>\r" +
                      "\t\t<getIO/>\r" +
                      "\t</cmd>\r" +
                      "</frame>\r");
            return sb.ToString();
        }

        public override void ResponseHandler(XmlReader reader)
        {
            // These flags record which parts of the reply were seen; the completion check after
            // the loop needs all of them.
            bool b_continue = true;
            bool b_thisCommandResponseFound = false;

            bool b_resultCodeFound = false;
            bool b_inValueFound = false;
            bool b_outValueFound = false;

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
                        // ReadElementContentAsInt consumes the whole element and leaves the reader
                        // on the next node. That is why this branch continues instead of falling
                        // through to reader.Read(), which would skip that node.
                        m_resultCode = reader.ReadElementContentAsInt();
                        b_resultCodeFound = true;
                        if (m_resultCode != 0)
                        {
                            // A nonzero code hands the reply to the error path and returns at
                            // once, so no completion event is raised for this command.
                            ErrorResponseHandler(RFIDReader, reader, this.CommandName, m_resultCode, ToXmlString());
                            return;
                        }
                        continue;
                    }
                    else if (reader.Name == this.XmlTagName) // returnValue element
                    {
                        b_thisCommandResponseFound = true;
                    }
                    else if (reader.Name == "inValue")
                    {
                        b_inValueFound = true;
                        // The text is parsed by the shared CreateIoStatesArrayFromString helper,
                        // and the debug line then renders the stored array back to a string.
                        string strInValue = reader.ReadElementContentAsString();
                        m_inValueArray = CreateIoStatesArrayFromString(strInValue);

                        Debugger.WriteDebugLine(this.CommandName + ".returnValue.inValue=" + this.value_inValue);
                        continue;
                    }
                    else if (reader.Name == "outValue")
                    {
                        b_outValueFound = true;
                        string strOutValue = reader.ReadElementContentAsString();
                        m_outValueArray = CreateIoStatesArrayFromString(strOutValue);

                        Debugger.WriteDebugLine(this.CommandName + ".returnValue.outValue=" + this.value_outValue);
                        continue;
                    }
                    else
                    {
                        Debugger.WriteDebugLine(this.CommandName + ":Unhandled xml element name=\"" + reader.Name + "\"");
                    }
                }
                // Read returns false at the end of input, which ends the loop even if no closing
                // frame element arrived.
                b_continue = reader.Read();
            }
            // Completion is raised only when inValue, outValue, the command's own element and a
            // zero resultCode all appeared. A reply missing any of them ends with no event and no
            // error call.
            if (b_inValueFound)
            {
                if (b_outValueFound)
                {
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
    }
}
