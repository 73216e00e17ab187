/*
 * Converts between plain text and hexadecimal text, one character for every two hex digits.
 * Decoding stops at the first zero byte. Encoding writes uppercase hex digits, stops before it
 * would exceed the requested length, and pads the rest with '0'.
 */
using System;
using System.Text;

namespace com.milavo.lib.rfid.RF670R.Utility
{
    public class RFIDConverter
    {
        public static string HexStringToString(string hexString)
        {
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < hexString.Length; i += 2)
            {
                string hs = hexString.Substring(i, 2);
                uint decval = Convert.ToUInt32(hs, 16);
                // A 00 pair ends the text, so "41420043" decodes only to "AB"; the string must
                // have an even length or Substring throws on the last digit.
                if (decval == 0)
                {
                    break;
                }
                sb.Append(Convert.ToChar(decval));
            }

            return sb.ToString();
        }

        public static string StringToHexString(string stringToEncode, int HexStringLength)
        {
            StringBuilder sb = new StringBuilder();

            foreach (char utfChar in stringToEncode)
            {
                // Checks the room for two more digits first; "ABC" with length 4 gives "4142" and
                // drops "C".
                if (sb.Length + 2 > HexStringLength)
                {
                    break;
                }
                sb.AppendFormat("{0:X2}", (int)utfChar);
            }

            String stringToPad = sb.ToString();
            // Pads short output with '0', so "AB" with length 8 becomes "41420000".
            stringToPad = stringToPad.PadRight(HexStringLength, '0');

            return stringToPad;
        }
    }
}
