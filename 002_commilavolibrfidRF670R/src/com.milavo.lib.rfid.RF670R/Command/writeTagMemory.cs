/*
 * Reuses writeTagField under the writeTagMemory id and element name, serializing its WriteTagField
 * items into the fields XML at construction.
 */
using System;
using System.Collections.Generic;

namespace com.milavo.lib.rfid.RF670R.Command
{

    // writeTagMemory
    public class writeTagMemory : writeTagField
    {
        public writeTagMemory(String sourceName, String tagID, String password, List<WriteTagField> fields)
            : base(CommandIdentifiers.writeTagMemory, "writeTagMemory", sourceName, tagID, password, String.Concat(fields.ConvertAll(f => f.ToXmlString())))
        {
        }
    }
}
