/*
 * Types tag, lose, rssi and alarm lines at the device and checks how each parsed report exposes
 * them. The first test checks tag event fields and how event text maps to EventTypes; a name it
 * doesn't know gives None. The second test checks that RSSI and alarm reports reach their events
 * with their fields.
 */
using System;
using com.milavo.lib.rfid.RF670R;
using com.milavo.lib.rfid.RF670R.Report;
using Xunit;

namespace RF670R.Tests
{
    public class ReportTests
    {
        [Fact]
        public void TagEventsSetTheirEventTypeAndCarryTheirFields()
        {
            using (ReaderSession session = new ReaderSession())
            {
                // With no source= token the tag is reported under Readpoint_1, and that source
                // name is also copied onto each tag.
                TagObjectSource source = Assert.Single(session.Report<tagEventReport>("tag E1 antenna=Antenna03 rssi=61 batch=4C6F7431").Sources);
                Assert.Equal("Readpoint_1", source.sourceName);
                TagObject tag = Assert.Single(source.Tags);
                Assert.Equal("E1", tag.tagID);
                Assert.Equal("Readpoint_1", tag.sourceName);
                Assert.Equal(TagObject.EventTypes.Observed, tag.EventType);
                Assert.Equal("Antenna03", tag.antennaName);
                Assert.Equal("61", tag.rSSI);
                TagField field = Assert.Single(tag.Fields);
                Assert.Equal("batch", field.value_fieldName);
                Assert.Equal("4C6F7431", field.value_data);
                // value_dataLength counts bytes, so eight hex digits give 4.
                Assert.Equal(4, field.value_dataLength);

                tag = session.Report<tagEventReport>("lose E1").Sources[0].Tags[0];
                Assert.Equal("Lost", tag.eventTypeString);
                Assert.Equal(TagObject.EventTypes.Lost, tag.EventType);
                // Lower-case "exported" still maps to Exported, so the match ignores case.
                tag = session.Report<tagEventReport>("tag E1 event=exported").Sources[0].Tags[0];
                Assert.Equal(TagObject.EventTypes.Exported, tag.EventType);
                tag = session.Report<tagEventReport>("tag E1 event=Flying").Sources[0].Tags[0];
                Assert.Equal(TagObject.EventTypes.None, tag.EventType);
            }
        }

        [Fact]
        public void RssiAndAlarmReportsReachTheirEvents()
        {
            using (ReaderSession session = new ReaderSession())
            {
                // The tag line is typed without awaiting its report, so the rssi line refers to a
                // tag the device knows. Its source and antenna come from that tag, and the unread
                // tagEventReport is skipped by NextReport.
                session.Device.Type("tag E5 antenna=Antenna01");
                TagObject tag = Assert.Single(session.Report<rssiEventReport>("rssi E5 72").Tags);
                Assert.Equal("E5", tag.tagID);
                Assert.Equal("72", tag.rSSI);
                Assert.Equal("Readpoint_1", tag.sourceName);
                Assert.Equal("Antenna01", tag.antennaName);

                // The key=value tokens after the number go into value_param_xy, and the rest of
                // the line becomes value_errorText.
                AlarmReport alarm = session.Report<AlarmReport>("alarm 17 antenna=2 cable=open Antenna cable broken");
                Assert.Equal(17, alarm.value_errorNumberAsInt);
                Assert.Equal("Antenna cable broken", alarm.value_errorText);
                Assert.Equal("2", alarm.value_param_xy["antenna"]);
                Assert.Equal("open", alarm.value_param_xy["cable"]);
                // The UTC time is only checked to be within a minute of now.
                Assert.InRange(alarm.value_utcTimeAsDateTime, DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow.AddMinutes(1));
            }
        }
    }
}
