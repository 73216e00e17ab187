/*
 * Requested I/O states; besides Off and On, DoNotChange adds a third value that IoStates lacks.
 */
namespace com.milavo.lib.rfid.RF670R
{
    public enum IoStateCommands
    {
        Off = 0,
        On = 1,
        DoNotChange = 2
    };
}
