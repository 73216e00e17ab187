/*
 * Drives one connected session through the reader's configuration commands and checks that each
 * value set comes back from the matching get command. Float values come back as strings with two
 * decimals. A second antenna configuration only changes the fields it sets. The test also sets the
 * reader's clock and checks that both the time query and a tag read carry the new time.
 */
using System.Collections.Generic;
using com.milavo.lib.rfid.RF670R;
using com.milavo.lib.rfid.RF670R.Command;
using Xunit;

namespace RF670R.Tests
{
    public class ConfigurationTests
    {
        [Fact]
        public void ConfigurationProtocolAntennaIpAndTimeReachTheReader()
        {
            using (ReaderSession session = new ReaderSession())
            {
                // Setting a configuration moves the config ID from 0, the value in the greeting,
                // to 1.
                Assert.Equal("1", session.Run(new setConfiguration("<config><mode>fast</mode></config>")).value_configID);
                getConfiguration configuration = session.Run(new getConfiguration());
                Assert.Equal("<config><mode>fast</mode></config>", configuration.value_configData);
                Assert.Equal("1", configuration.value_configID);
                getConfigVersion version = session.Run(new getConfigVersion());
                Assert.Equal("1", version.value_configID);
                Assert.Equal("USER", version.value_configType);

                session.Run(new setProtocolConfig(5, 1, new int[] { 1, 2, 3 }, 2, 8, 1.5f));
                getProtocolConfig protocol = session.Run(new getProtocolConfig());
                Assert.Equal(5, protocol.value_initialQ);
                Assert.Equal(1, protocol.value_profile);
                Assert.Equal("1,2,3", protocol.value_channelListString);
                Assert.Equal(2, protocol.value_retry);
                Assert.Equal(8, protocol.value_idLength);
                // The 1.5f write boost given to setProtocolConfig is reported as "1.50".
                Assert.Equal("1.50", protocol.value_writeBoostString);

                session.Device.Type("antenna Antenna02 300 1.5 6.25 -70");
                AntennaConfiguration antenna = Assert.Single(session.Run(new getAntennaConfig()).AntennaConfigurations);
                Assert.Equal("Antenna02", antenna.value_antennaName);
                Assert.Equal(300, antenna.value_power);
                Assert.Equal("1.50", antenna.value_cableLossString);
                Assert.Equal("6.25", antenna.value_gainString);
                Assert.Equal(-70, antenna.value_rSSIThreshold);
                Assert.True(antenna.HasPower && antenna.HasCableLoss && antenna.HasGain && antenna.HasRssiThreshold);

                // Only the name and power are set here; the check below shows that Antenna02 keeps
                // its earlier cable loss, gain and threshold, while Antenna03 is added with all
                // its values.
                AntennaConfiguration power = new AntennaConfiguration("Antenna02");
                power.value_power = 250;
                session.Run(new setAntennaConfig(new List<AntennaConfiguration> { power, new AntennaConfiguration("Antenna03", 200, 2.5f, 4f, -60) }));
                List<AntennaConfiguration> antennas = session.Run(new getAntennaConfig()).AntennaConfigurations;
                Assert.Equal(new string[] { "Antenna02:250/1.50/6.25/-70", "Antenna03:200/2.50/4.00/-60" }, antennas.ConvertAll(a =>
                    a.value_antennaName + ":" + a.value_power + "/" + a.value_cableLossString + "/" + a.value_gainString + "/" + a.value_rSSIThreshold));

                // The reply to setIPConfig is not inspected.
                session.Run(new setIPConfig(true));

                session.Run(new setTime("2030-01-02T03:04:05.000+00:00"));
                // Only the prefix up to the tens digit of the seconds is compared, so a reading
                // taken up to about four seconds after 03:04:05 still matches.
                Assert.StartsWith("2030-01-02T03:04:0", session.Run(new getTime()).value_utcTime);
                session.Device.Type("tag E200");
                TagObject tag = Assert.Single(session.Run(new readTagIDs("Readpoint_1")).Tags);
                // A tag read after setTime is stamped with the reader's new clock, not the host's.
                Assert.StartsWith("2030-01-02T03:04:0", tag.utcTime);
            }
        }
    }
}
