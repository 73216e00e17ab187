/*
 * Event data that hands a parsed report to listeners. ReportName reads through to the wrapped
 * report, so it throws if the report is null.
 */
using System;

namespace com.milavo.lib.rfid.RF670R.Report
{
    public class ReportEventArgs : EventArgs
    {
        private ReportObject m_reportObject;

        public ReportEventArgs(ReportObject reportObject)
        {
            m_reportObject = reportObject;
        }

        public ReportObject ReportObject
        {
            get
            {
                return m_reportObject;
            }
        }


        public string ReportName
        {
            get
            {
                return m_reportObject.ReportName;
            }
        }

    }

}
