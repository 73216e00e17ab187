/*
 * Turns an incoming tag event report into a tree of sources, each holding tags that may hold tag
 * fields. A handler instance built with the public constructor parses each frame into fresh
 * objects. It then raises a report event carrying a new tagEventReport built with the parsed
 * sources. The handler's own Sources stays null. Children are committed to their parents only when
 * their end tags appear.
 */
using System.Xml;
using System.Collections.Generic;

namespace com.milavo.lib.rfid.RF670R.Report
{
    public class tagEventReport : ReportObject
    {
        /// <summary>
        /// Set only through the private constructor; the instance that parses incoming frames
        /// leaves it null.
        /// </summary>
        private List<TagObjectSource> m_sources;

        /// <summary>
        /// Used to create the parser instance that receives report frames; it has no sources of its
        /// own.
        /// </summary>
        public tagEventReport(RFID_ReaderInterface RFIDReaderInterface)
            : base(RFIDReaderInterface, ReportIdentifiers.tagEventReport, "tagEventReport", "ter")
        {

        }

        /// <summary>
        /// Creates the read-only result instance that carries one frame's sources to listeners.
        /// </summary>
        private tagEventReport(RFID_ReaderInterface RFIDReaderInterface, List<TagObjectSource> sources)
            : base(RFIDReaderInterface, ReportIdentifiers.tagEventReport, "tagEventReport", "ter")
        {
            m_sources = sources;
        }

        public List<TagObjectSource> Sources
        {
            get { return m_sources; }
        }

        public override void ResponseHandler(int valueId, XmlReader reader) //Handle Incoming XmlReader from CommandObject Response
        {
            bool readMore = true; //loop while true

            bool foundCommandId = false;
            List<TagObjectSource> newSources = new List<TagObjectSource>(0);
            // Working objects that are filled while reading and replaced by fresh ones once their
            // end tag commits them to the parent.
            TagObjectSource newSource = new TagObjectSource();
            TagObject newTag = new TagObject();
            TagField newField = new TagField();



            while (readMore)
            {
                if (reader.NodeType == XmlNodeType.EndElement)
                {
                    if (reader.Name == "frame")
                    {
                        //Finish the while when we exit the frame
                        break;
                    }
                    // Closing source appends the finished source; a report with no source elements
                    // raises an event with an empty list.
                    if (reader.Name == "source")
                    {
                        //Add the source group to the sources structure when it's complete
                        newSources.Add(newSource);
                        //reset the source element
                        newSource = new TagObjectSource();
                    }
                    else if (reader.Name == "tag")
                    {
                        // Copies the source name onto the tag, so sourceName must precede the
                        // tag's end tag to be carried; the tag is then added to that source's
                        // Tags.
                        newTag.sourceName = newSource.sourceName;
                        newSource.Tags.Add(newTag);
                        newTag = new TagObject();
                    }
                    else if (reader.Name == "tagField")
                    {
                        // Fields is created on the first tagField, so a tag without fields keeps a
                        // null Fields list.
                        if (newTag.Fields == null)
                        {
                            newTag.Fields = new List<TagField>();
                        }
                        newTag.Fields.Add(newField);
                        newField = new TagField();
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element)
                {
                    // Seeing this element is the only condition for raising the report; unlike
                    // commands, no resultCode is checked.
                    if (reader.Name == XmlTagName)
                    {
                        foundCommandId = true;
                    }
                    else if (reader.Name == "source")
                    {
                        //Do nothing as the next tag is always "sourceName"
                    }
                    else if (reader.Name == "sourceName")
                    {
                        // Value elements are read whole, so each branch continues to avoid a Read
                        // that would skip the next node.
                        newSource.sourceName = reader.ReadElementContentAsString();
                        continue;
                    }
                    else if (reader.Name == "tag")
                    {
                        //Do nothing as the next tag is always "tagID"
                    }
                    else if (reader.Name == "tagID")
                    {
                        newTag.tagID = reader.ReadElementContentAsString();
                        continue;
                    }
                    else if (reader.Name == "event")
                    {
                        newTag.eventTypeString = reader.ReadElementContentAsString();
                        continue;
                    }
                    else if (reader.Name == "utcTime")
                    {
                        newTag.utcTime = reader.ReadElementContentAsString();
                        continue;
                    }
                    else if (reader.Name == "antennaName")
                    {
                        newTag.antennaName = reader.ReadElementContentAsString();
                        continue;
                    }
                    else if (reader.Name == "rSSI")
                    {
                        newTag.rSSI = reader.ReadElementContentAsString();
                        continue;
                    }
                    else if (reader.Name == "tagField")
                    {
                        //Do nothing as the next tag is always "fieldName"
                    }
                    else if (reader.Name == "fieldName")
                    {
                        newField.value_fieldName = reader.ReadElementContentAsString();
                        continue;
                    }
                    else if (reader.Name == "bank")
                    {
                        newField.value_bankString = reader.ReadElementContentAsString();
                        continue;
                    }
                    else if (reader.Name == "startAddress")
                    {
                        newField.value_startAddressString = reader.ReadElementContentAsString();
                        continue;
                    }
                    else if (reader.Name == "dataLength")
                    {
                        newField.value_dataLengthString = reader.ReadElementContentAsString();
                        continue;
                    }
                    else if (reader.Name == "data")
                    {
                        newField.value_data = reader.ReadElementContentAsString();
                        continue;
                    }
                    else
                    {
                        Debugger.WriteDebugLine(ReportName + ":Unhandled xml element name=\"" + reader.Name + "\"");
                    }
                }
                readMore = reader.Read();
            } //End readMore

            //Perform Error Checking for MandatoryResponse
            if (foundCommandId)
            {
                // Raised for every frame that contained the XmlTagName element, even when no
                // sources were parsed.
                RFIDReaderInterface.RaiseReportEvent(new ReportEventArgs(new tagEventReport(RFIDReaderInterface, newSources)));
            } //end check foundCommandId
        }
    }
}
