/*
 * Builds a readTagIDs request for one source and turns each tag element of the reply into a
 * TagObject in Tags. ToXmlString writes the duration only when it is positive. ResponseHandler
 * resets Tags and fills a TagObject from tagID, utcTime, antennaName and rSSI, storing it on the
 * closing tag element. It raises the completion event only when the command's element and a zero
 * resultCode were both seen.
 */
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace com.milavo.lib.rfid.RF670R.Command
{
    /// <summary>
    /// <p>Read tag ID.</p>
    /// <p>readTagIDs.duration (optional milliseconds)</p>
    /// <p>readTagIDs.sourceName</p>
    /// <p>readTagIDs.tags[] List of TagObject.</p>
    /// </summary>
    public class readTagIDs : CommandObject
    {
        public readTagIDs(string sourceName, int duration)
            : base(CommandIdentifiers.readTagIDs, "readTagIDs")
        {
            m_sourceName = sourceName;
            m_duration = duration;
        }
        /// <summary>
        /// A duration of 0 means the duration element is left out of the request.
        /// </summary>
        public readTagIDs(string sourceName)
            : base(CommandIdentifiers.readTagIDs, "readTagIDs")
        {
            m_sourceName = sourceName;
            m_duration = 0;
        }


        public string value_sourceName
        {
            get { return m_sourceName; }
        }
        public int value_duration
        {
            get { return m_duration; }
        }


        public List<TagObject> Tags
        {
            get { return m_tags; }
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
                      "\t\t<readTagIDs>\r"
            );
            sb.Append("\t\t\t<sourceName>");
            sb.Append(m_sourceName);
            sb.Append("</sourceName>\r");
            // Zero or negative durations are omitted. For example, readTagIDs("x", 500) sends 500,
            // while readTagIDs("x", -1) sends no duration element.
            if (m_duration > 0)
            {
                sb.Append("\t\t\t<duration>");
                sb.Append(m_duration.ToString());
                sb.Append("</duration>\r");
            }
            sb.Append(
                      "\t\t</readTagIDs>\r" +
                      "\t</cmd>\r" +
                      "</frame>\r");
            return sb.ToString();
        }


        public override void ResponseHandler(XmlReader reader)
        {
            bool b_continue = true;
            bool b_thisCommandResponseFound = false;

            bool b_resultCodeFound = false;

            // Tags is replaced on each reply; tmpTag gathers fields until its closing element.
            m_tags = new List<TagObject>();
            TagObject tmpTag = new TagObject();

            int m_resultCode = 0;
            while (b_continue)
            {


                if (reader.NodeType == XmlNodeType.EndElement)
                {
                    if (reader.Name == "frame") // Whole frame found, end of response
                    {
                        break; // all done reading
                    }
                    else if (reader.Name == "tag")
                    {
                        // Each finished tag gets the readTagIDs event type, is logged and stored,
                        // and is then replaced with a new object; no source name is set on it
                        // here.
                        tmpTag.EventType = TagObject.EventTypes.readTagIDs;
                        m_tags.Add(tmpTag);
                        Debugger.WriteDebugLine(this.CommandName + " added tag:\r" + tmpTag.toXmlString());

                        tmpTag = new TagObject();
                    }
                }
                // This is a separate if rather than an else-if, but a node that was an end element
                // never matches here, so each node is handled once.
                if (reader.NodeType == XmlNodeType.Element)
                {

                    if (reader.Name == "resultCode")
                    {
                        // The element is consumed whole, so continue skips the Read at the bottom
                        // of the loop, which would skip the following node.
                        m_resultCode = reader.ReadElementContentAsInt();
                        b_resultCodeFound = true;
                        if (m_resultCode != 0)
                        {
                            // A nonzero code goes to the error path and returns; Tags keeps
                            // whatever was parsed before it.
                            ErrorResponseHandler(RFIDReader, reader, this.CommandName, m_resultCode, ToXmlString());
                            return;
                        }
                        continue;
                    }
                    else if (reader.Name == this.XmlTagName) // returnValue element
                    {
                        b_thisCommandResponseFound = true;
                    }
                    else if (reader.Name == "returnValue")
                    {
                        // No action required
                    }
                    else if (reader.Name == "tag")
                    {
                        // No action required
                    }
                    else if (reader.Name == "tagID")
                    {
                        tmpTag.tagID = reader.ReadElementContentAsString();
                        continue;
                    }
                    else if (reader.Name == "utcTime")
                    {
                        tmpTag.utcTime = reader.ReadElementContentAsString();
                        continue;
                    }
                    else if (reader.Name == "antennaName")
                    {
                        tmpTag.antennaName = reader.ReadElementContentAsString();
                        continue;
                    }
                    else if (reader.Name == "rSSI")
                    {
                        tmpTag.rSSI = reader.ReadElementContentAsString();
                        continue;
                    }
                    else
                    {
                        Debugger.WriteDebugLine(this.CommandName + ":Unhandled xml element name=\"" + reader.Name + "\"");
                    }
                }
                // Read returning false at the end of input ends the loop.
                b_continue = reader.Read();
            }
            // Completion requires both the command's element and a zero resultCode.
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


        private string m_sourceName;
        private int m_duration;

        /// <summary>
        /// Null before any reply is handled.
        /// </summary>
        private List<TagObject> m_tags = null;

    }

}
