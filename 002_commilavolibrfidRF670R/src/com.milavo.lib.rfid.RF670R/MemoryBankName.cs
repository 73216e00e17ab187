/*
 * Tag memory bank names numbered 0 to 3, with undefined as -1.
 */
namespace com.milavo.lib.rfid.RF670R
{
    public enum MemoryBankName
    {
        undefined = -1,
        Reserved = 0,
        EPC = 1,
        TID = 2,
        USER_MEMORY = 3,
    }
}
