/*
 * Discards every debug line, error, sent message and received message, because each of its four
 * write methods has an empty body.
 */
namespace com.milavo.lib.rfid.RF670R
{
    /// <summary>
    /// The default DebuggerInterface, it writes nothing
    /// </summary>
    public class NullDebugger : DebuggerInterface
    {
        public void WriteDebugLine(string text)
        {
        }

        public void WriteDebugError(string text)
        {
        }

        public void WriteDebugSent(string text)
        {
        }

        public void WriteDebugRecv(string text)
        {
        }
    }
}
