/*
 * Checks that StringToHexString pads "AB" with zero bytes to 8 hex digits, and that
 * HexStringToString stops at the first 00 byte, so "410042" gives "A".
 */
using com.milavo.lib.rfid.RF670R.Utility;
using Xunit;

namespace RF670R.Tests
{
    public class RFIDConverterTests
    {
        [Fact]
        public void HexTextRoundTripPadsAndStopsAtZeroByte()
        {
            string hex = RFIDConverter.StringToHexString("AB", 8);

            Assert.Equal("41420000", hex);
            Assert.Equal("AB", RFIDConverter.HexStringToString(hex));
            Assert.Equal("A", RFIDConverter.HexStringToString("410042"));
        }
    }
}
