/*
 * Holds one I/O status report: the name, the raw state text and the time string, plus a state and
 * a parsed time derived from them.
 */
using System;

namespace com.milavo.lib.rfid.RF670R.Report
{
    public class IoStatus
    {
        String m_IoName;
        String m_IoStateString;
        IoStates m_IoState;
        String m_utcTime;

        public IoStatus(String ioName, String ioState, String utcTime)
        {
            m_IoName = ioName;
            m_IoStateString = ioState;
            // The compare ignores case, so High or HIGH sets On. Any other text leaves the field
            // at the enum's default value.
            if (String.Compare("High", ioState, true) == 0)
            {
                m_IoState = IoStates.On;
            }
            m_utcTime = utcTime;
        }

        public String ioName
        {
            get { return m_IoName; }
        }

        public String ioStateString
        {
            get { return m_IoStateString; }
        }

        public IoStates ioState
        {
            get { return m_IoState; }
        }

        public String utcTime
        {
            get { return m_utcTime; }
        }

        public DateTime utcTimeAsDateTime
        {
            get
            {
                DateTime _dt = new DateTime();
                // Parses with the current culture and converts the result to UTC. If parsing
                // fails, TryParse sets DateTime.MinValue, and that is returned.
                DateTime.TryParse(m_utcTime, null, System.Globalization.DateTimeStyles.AdjustToUniversal, out _dt);
                return _dt;
            }
        }
    }
}
