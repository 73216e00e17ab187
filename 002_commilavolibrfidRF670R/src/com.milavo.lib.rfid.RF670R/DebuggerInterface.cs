/*
 * Debug output sink, with separate methods for plain lines, errors, sent text and received text.
 */
namespace com.milavo.lib.rfid.RF670R
{
    public interface DebuggerInterface
    {
        void WriteDebugLine(string text);
        void WriteDebugError(string text);
        void WriteDebugSent(string text);
        void WriteDebugRecv(string text);
    }
}
