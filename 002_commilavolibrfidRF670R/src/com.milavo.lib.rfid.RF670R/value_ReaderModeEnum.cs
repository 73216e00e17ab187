/*
 * Reader modes, with NotSpecified as 0, so a default-initialized value is NotSpecified.
 */
namespace com.milavo.lib.rfid.RF670R
{
    public enum value_ReaderModeEnum
    {
        NotSpecified = 0,
        Default = 1,
        Stop = 2,
        Run = 3,
    }
}
