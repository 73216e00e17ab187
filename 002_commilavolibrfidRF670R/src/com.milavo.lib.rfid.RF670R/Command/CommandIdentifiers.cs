namespace com.milavo.lib.rfid.RF670R.Command
{
    // The id for the XML element for the command that follows.
    public enum CommandIdentifiers
    {
        /** An uninitialized identifier */
        unidentified = 0,

        /** An identifier for the getAntennaConfig command */
        getAntennaConfig = 1,

        /** An identifier for the getConfiguration command */
        getConfiguration = 2,

        /** An identifier for the getConfigVersion command */
        getConfigVersion = 3,

        /** An identifier for the getIO command */
        getIO = 4,

        /** An identifier for the getProtocolConfig command */
        getProtocolConfig = 5,

        /** An identifier for the getReaderStatus command */
        getReaderStatus = 6,

        /** An identifier for the getTime command */
        getTime = 7,

        /** An identifier for the heartBeat command */
        heartBeat = 8,

        /** An identifier for the hostGoodbye command */
        hostGoodbye = 9,

        /** An identifier for the hostGreetings command */
        hostGreetings = 10,

        /** An identifier for the killTag command */
        killTag = 11,

        /** An identifier for the lockTagBank command */
        lockTagBank = 12,

        /** An identifier for the nXP_ResetReadProtect command */
        nXP_ResetReadProtect = 13,

        /** An identifier for the nXP_SetReadProtect command */
        nXP_SetReadProtect = 14,

        /** An identifier for the readTagField command */
        readTagField = 15,

        /** An identifier for the readTagIDs command */
        readTagIDs = 16,

        /** An identifier for the readTagMemory command */
        readTagMemory = 17,

        /** An identifier for the resetReader command */
        resetReader = 18,

        /** An identifier for the setAntennaConfig command */
        setAntennaConfig = 19,

        /** An identifier for the setConfiguration command */
        setConfiguration = 20,

        /** An identifier for the setIO command */
        setIO = 21,

        /** An identifier for the setIPConfig command */
        setIPConfig = 22,

        /** An identifier for the setProtocolConfig command */
        setProtocolConfig = 23,

        /** An identifier for the setTime command */
        setTime = 24,

        /** An identifier for the startReader command */
        startReader = 25,

        /** An identifier for the stopReader command */
        stopReader = 26,

        /** An identifier for the triggerSource command */
        triggerSource = 27,

        /** An identifier for the writeTagField command */
        writeTagField = 28,

        /** An identifier for the writeTagID command */
        writeTagID = 29,

        /** An identifier for the writeTagMemory command */
        writeTagMemory = 30,
    }
}
