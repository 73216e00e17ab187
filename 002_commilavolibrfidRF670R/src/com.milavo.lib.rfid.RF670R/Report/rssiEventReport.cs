/*
 * Parses an RSSI event report into TagObjects, one per tag element, taking sourceName, tagID,
 * utcTime, antennaName and rSSI from each. ResponseHandler reads up to the closing frame. If the
 * rssiEventReport element appeared, it raises a report event with a new rssiEventReport that owns
 * the list. The parsing instance's Tags stays null.
 */
using System.Xml;
using System.Collections.Generic;

namespace com.milavo.lib.rfid.RF670R.Report
{
    public class rssiEventReport : ReportObject
    {
        /// <summary>
        /// Set only through the private constructor.
        /// </summary>
        private List<TagObject> m_tags;

        public rssiEventReport(RFID_ReaderInterface RFIDReaderInterface)
            : base(RFIDReaderInterface, ReportIdentifiers.rssiEventReport, "rssiEventReport", "rssier")
        {

        }

        private rssiEventReport(RFID_ReaderInterface RFIDReaderInterface, List<TagObject> tags)
            : base(RFIDReaderInterface, ReportIdentifiers.rssiEventReport, "rssiEventReport", "rssier")
        {
            m_tags = tags;
        }

        public List<TagObject> Tags
        {
            get { return m_tags; }
        }

        public override void ResponseHandler(int valueId, XmlReader reader) //Handle Incoming XmlReader from CommandObject Response
        {
            bool readMore = true; //loop while true

            bool foundCommandId = false;
            List<TagObject> newTags = new List<TagObject>();
            // Unlike the command handlers, this takes sourceName from the reply itself rather than
            // from a request.
            TagObject newTag = new TagObject();

            while (readMore)
            {
                if (reader.NodeType == XmlNodeType.EndElement)
                {
                    if (reader.Name == "frame")
                    {
                        //Finish the while when we exit the frame
                        break;
                    }
                    if (reader.Name == "tag")
                    {
                        // A tag element with no known children still adds a TagObject whose
                        // strings are null and whose EventType is None.
                        newTags.Add(newTag);
                        newTag = new TagObject();
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == XmlTagName)
                    {
                        foundCommandId = true;
                    }
                    else if (reader.Name == "tag")
                    {
                        //Do nothing as the next tag is always "sourceName"
                    }
                    else if (reader.Name == "sourceName")
                    {
                        newTag.sourceName = reader.ReadElementContentAsString();
                        continue;
                    }
                    else if (reader.Name == "tagID")
                    {
                        newTag.tagID = reader.ReadElementContentAsString();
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
                    else
                    {
                        // After logging, the loop passes over the element's text node, because
                        // only Element and EndElement nodes are acted on.
                        Debugger.WriteDebugLine(ReportName + ":Unhandled xml element name=\"" + reader.Name + "\"");
                    }
                }
                readMore = reader.Read();
            } //End readMore

            if (foundCommandId)
            {
                // With no tag elements the event still fires, carrying an empty list.
                RFIDReaderInterface.RaiseReportEvent(new ReportEventArgs(new rssiEventReport(RFIDReaderInterface, newTags)));
            } //end check foundCommandId
        }
    }
}
