namespace com.milavo.lib.rfid.RF670R.Report
{
    /// <summary>
    /// 0 is kept for unidentified, so a default value never names a real report.
    /// </summary>
    public enum ReportIdentifiers
    {
        /** An uninitialized identifier */
        unidentified = 0,
        /** An identifier for the alarm event report */
        Alarm = 1,
        /** An identifier for the ioEventReport */
        ioEventReport = 2,
        /** An identifier for the rssiEventReport */
        rssiEventReport = 3,
        /** An identifier for the tagEventReport */
        tagEventReport = 4,
    }
}
