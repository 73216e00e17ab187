/*
 * Runs tag commands end to end against the device. It covers reading IDs, named fields and raw
 * memory, writing each of them, triggering a source, and the password rules of kill, lock and NXP
 * read protection. Tags are typed into the device first, and each Run returns the same command
 * object with its results filled in. The final steps send commands directly and take failures from
 * the Errors queue instead of going through Run.
 */
using System.Collections.Generic;
using com.milavo.lib.rfid.RF670R;
using com.milavo.lib.rfid.RF670R.Command;
using com.milavo.lib.rfid.RF670R.Report;
using com.milavo.lib.rfid.RF670R.Utility;
using Xunit;

namespace RF670R.Tests
{
    public class TagTests
    {
        [Fact]
        public void ReadWriteAndTriggerTheTagsOfASource()
        {
            using (ReaderSession session = new ReaderSession())
            {
                session.Run(new triggerSource("Readpoint_1", triggerSource.TriggerModeEnum.Stop));
                // The name value ends in a 00 byte, which HexStringToString cuts off when the
                // field is read back.
                session.Device.Type("tag E2001 antenna=Antenna02 rssi=55 name=48656C6C6F00");
                // This tag is on Readpoint_2, so reading Readpoint_1 below finds only E2001.
                session.Device.Type("tag E2002 source=Readpoint_2");

                TagObject tag = Assert.Single(session.Run(new readTagIDs("Readpoint_1")).Tags);
                Assert.Equal("E2001", tag.tagID);
                Assert.Equal("Antenna02", tag.antennaName);
                Assert.Equal("55", tag.rSSI);
                // Tags returned by readTagIDs carry EventType readTagIDs rather than a tag event
                // type.
                Assert.Equal(TagObject.EventTypes.readTagIDs, tag.EventType);

                readTagField read = session.Run(new readTagField("Readpoint_1", "E2001", new List<string> { "name" }));
                tag = Assert.Single(read.TagsRead);
                Assert.True(tag.success);
                TagField field = Assert.Single(tag.Fields);
                Assert.Equal("Hello", RFIDConverter.HexStringToString(field.value_data));
                Assert.Equal(MemoryBankName.USER_MEMORY, field.value_bank);

                writeTagField written = session.Run(new writeTagField("Readpoint_1", "E2001", null,
                    new List<WriteTagFieldName> { new WriteTagFieldName("name", RFIDConverter.StringToHexString("World", 12)) }));
                Assert.True(Assert.Single(written.Tags).success);
                field = Assert.Single(Assert.Single(session.Run(new readTagField("Readpoint_1", "E2001", new List<string> { "name" })).TagsRead).Fields);
                Assert.Equal("World", RFIDConverter.HexStringToString(field.value_data));

                // Writes three bytes at address 4. The read below takes 5 bytes from address 3,
                // covering 3 to 7: 00 at 3, the written 0A0B0C at 4 to 6, then 00 at 7. The TID
                // read of one byte at 4 gives 00.
                session.Run(new writeTagMemory("Readpoint_1", "E2001", null,
                    new List<WriteTagField> { new WriteTagField(MemoryBankName.USER_MEMORY, 4, 3, "0A0B0C") }));
                readTagMemory memory = session.Run(new readTagMemory("Readpoint_1", "E2001", null,
                    new List<ReadTagField> { new ReadTagField(MemoryBankName.USER_MEMORY, 3, 5), new ReadTagField(MemoryBankName.TID, 4, 1) }));
                Assert.Equal(new string[] { "USER_MEMORY 3 5 000A0B0C00", "TID 4 1 00" }, Assert.Single(memory.TagsRead).Fields.ConvertAll(f =>
                    f.value_bankString + " " + f.value_startAddress + " " + f.value_dataLength + " " + f.value_data));

                // After writeTagID the tag is listed only under its new ID, E2009.
                session.Run(new writeTagID("Readpoint_1", "E2001", "E2009"));
                Assert.Equal("E2009", Assert.Single(session.Run(new readTagIDs("Readpoint_1")).Tags).tagID);

                // A single trigger makes the device report what Readpoint_2 holds as a
                // tagEventReport, which NextReport awaits without typing anything.
                session.Run(new triggerSource("Readpoint_2", triggerSource.TriggerModeEnum.Single));
                TagObjectSource source = Assert.Single(session.NextReport<tagEventReport>().Sources);
                Assert.Equal("Readpoint_2", source.sourceName);
                Assert.Equal("E2002", Assert.Single(source.Tags).tagID);
            }
        }

        [Fact]
        public void TagSecurityNeedsTheTagPasswordAndAMistypedTagIsAnError()
        {
            using (ReaderSession session = new ReaderSession())
            {
                // AA02 gets no password token, and the calls below that pass 00000000 for it
                // succeed.
                session.Device.Type("tag AA01 password=12345678 name=41");
                session.Device.Type("tag AA02 name=42");

                // A kill with the wrong password still completes through Run, with success false
                // instead of an error.
                Assert.False(Assert.Single(session.Run(new killTag("Readpoint_1", "AA01", "00000000")).TagsKilled).success);
                lockTagBank locked = session.Run(new lockTagBank("Readpoint_1", "AA01", "12345678", lockTagBank.EpcMemoryLockOptions.WriteWithPassword));
                Assert.True(Assert.Single(locked.Tags).success);

                // Read protection makes the next field read return success false and null Fields,
                // not a command error.
                Assert.True(Assert.Single(session.Run(new nXP_SetReadProtect("Readpoint_1", "AA02", "00000000")).Tags).success);
                TagObject hidden = Assert.Single(session.Run(new readTagField("Readpoint_1", "AA02", new List<string> { "name" })).TagsRead);
                Assert.False(hidden.success);
                Assert.Null(hidden.Fields);
                // Reset returns one result per tag on the source. With 00000000 one fails and one
                // succeeds, and the next read shows AA02 readable again.
                List<TagObject> reset = session.Run(new nXP_ResetReadProtect("Readpoint_1", "00000000")).Tags;
                Assert.Equal(new bool[] { false, true }, reset.ConvertAll(t => t.success));
                Assert.True(Assert.Single(session.Run(new readTagField("Readpoint_1", "AA02", new List<string> { "name" })).TagsRead).success);

                // With the right password the kill succeeds, and AA01 no longer appears in
                // readTagIDs.
                Assert.True(Assert.Single(session.Run(new killTag("Readpoint_1", "AA01", "12345678")).TagsKilled).success);
                Assert.Equal("AA02", Assert.Single(session.Run(new readTagIDs("Readpoint_1")).Tags).tagID);

                // This ID ends in a lower-case l rather than 1, so no tag matches. The failure is
                // taken from the Errors queue, with ErrorResultCode 3 and the bad ID in the cause.
                session.Reader.SendCommand(new killTag("Readpoint_1", "AA0l", "12345678"));
                CommandErrorEventArgs error;
                Assert.True(session.Errors.TryTake(out error, ReaderSession.Timeout));
                Assert.Equal("TagNotFound", error.CommandErrorObject.ErrorName);
                Assert.Contains("AA0l", error.CommandErrorObject.ErrorCause);
                Assert.Equal(3, error.CommandErrorObject.ErrorResultCode);

                // Reading 2 bytes from address 63 of user memory goes past the end of the bank,
                // which gives MemoryOverrun.
                session.Reader.SendCommand(new readTagMemory("Readpoint_1", "AA02", null,
                    new List<ReadTagField> { new ReadTagField(MemoryBankName.USER_MEMORY, 63, 2) }));
                Assert.True(session.Errors.TryTake(out error, ReaderSession.Timeout));
                Assert.Equal("MemoryOverrun", error.CommandErrorObject.ErrorName);
            }
        }
    }
}
