/*
 * Services a reader gives to command and report objects: a debugger, the current and next
 * value_id, and raising error, completion and report events.
 */
using com.milavo.lib.rfid.RF670R.Report;
using com.milavo.lib.rfid.RF670R.Command;

namespace com.milavo.lib.rfid.RF670R
{
    public interface RFID_ReaderInterface
    {

        DebuggerInterface Debugger { get; }
        int value_id { get; }
        int GetNext_value_id();

        void RaiseCommandErrorEvent(CommandErrorEventArgs args);
        void RaiseCommandComplete(CommandCompleteEventArgs args);
        void RaiseReportEvent(ReportEventArgs args);
    }
}
