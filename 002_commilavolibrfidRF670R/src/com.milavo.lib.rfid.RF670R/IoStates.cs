/*
 * Two-valued I/O state, Off as 0 and On as 1, matching the first two IoStateCommands values.
 */
namespace com.milavo.lib.rfid.RF670R
{
    public enum IoStates
    {
        Off = 0,
        On = 1,
    }
}
