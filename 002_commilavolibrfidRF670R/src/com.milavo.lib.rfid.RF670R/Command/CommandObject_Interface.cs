/*
 * Contract for a reader command: it renders itself as XML or bytes, is prepared through
 * InitForSend with the reader, and parses its XML response.
 */
using System.Xml;

namespace com.milavo.lib.rfid.RF670R.Command
{
    public interface CommandObject_Interface
    {
        string ToXmlString();
        string CommandName { get; }
        int value_id { get; }
        byte[] ToByteArray();
        bool HandleResponse(int value_id, XmlReader reader);
        void InitForSend(RFID_ReaderInterface RFIDReaderInterface);
    }
}
