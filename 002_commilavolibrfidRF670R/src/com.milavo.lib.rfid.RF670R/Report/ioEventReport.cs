/*
 * Parses an I/O event report. ResponseHandler reads up to the closing frame and builds one
 * IoStatus per io element from its ioName, ioEvent and utcTime. If the ioEventReport element
 * appeared, it then raises a report event carrying a new ioEventReport that owns that list. The
 * parsing instance itself keeps IoStatuses null.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace com.milavo.lib.rfid.RF670R.Report
{
    public class ioEventReport : ReportObject
    {
        /// <summary>
        /// Set only through the private constructor, so it stays null in the instance that does the
        /// parsing.
        /// </summary>
        List<IoStatus> m_IoStatuses;

        public ioEventReport(RFID_ReaderInterface RFIDReaderInterface)
            : base(RFIDReaderInterface, ReportIdentifiers.ioEventReport, "ioEventReport", "ioer")
        {
        }

        private ioEventReport(RFID_ReaderInterface RFIDReaderInterface, List<IoStatus> ioStatuses)
            : base(RFIDReaderInterface, ReportIdentifiers.ioEventReport, "ioEventReport", "ioer")
        {
            m_IoStatuses = ioStatuses;
        }

        public List<IoStatus> IoStatuses
        {
            get { return m_IoStatuses; }
        }

        public override void ResponseHandler(int valueId, XmlReader reader)
        {
            bool readMore = true;
            bool foundReportElement = false;
            List<IoStatus> ioStatuses = new List<IoStatus>();
            // These hold the values of the current io element and are reset at each io start, so a
            // missing child stays null instead of carrying over the previous io's value.
            String ioName = null;
            String ioEvent = null;
            String utcTime = null;

            while (readMore)
            {
                if (reader.NodeType == XmlNodeType.EndElement)
                {
                    if (reader.Name == "frame")
                    {
                        break;
                    }
                    if (reader.Name == "io")
                    {
                        // For example, <io><ioName>X</ioName><ioEvent>Y</ioEvent></io> adds
                        // IoStatus(X, Y, null).
                        ioStatuses.Add(new IoStatus(ioName, ioEvent, utcTime));
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == XmlTagName)
                    {
                        foundReportElement = true;
                    }
                    else if (reader.Name == "io")
                    {
                        ioName = null;
                        ioEvent = null;
                        utcTime = null;
                    }
                    else if (reader.Name == "ioName")
                    {
                        ioName = reader.ReadElementContentAsString();
                        continue;
                    }
                    else if (reader.Name == "ioEvent")
                    {
                        ioEvent = reader.ReadElementContentAsString();
                        continue;
                    }
                    else if (reader.Name == "utcTime")
                    {
                        utcTime = reader.ReadElementContentAsString();
                        continue;
                    }
                    else
                    {
                        Debugger.WriteDebugLine(ReportName + ":Unhandled xml element name=\"" + reader.Name + "\"");
                    }
                }
                readMore = reader.Read();
            }

            if (foundReportElement)
            {
                // Each report gets a fresh object, so the parser's own state is untouched. A
                // report with no io elements still raises an event, with an empty list.
                RFIDReaderInterface.RaiseReportEvent(new ReportEventArgs(new ioEventReport(RFIDReaderInterface, ioStatuses)));
            }
        }
    }
}
