/*
 * Memory-bank field descriptions that serialize to tagField XML fragments, plus TagField, which
 * parsed reports fill from strings. ReadTagField names a bank, start address and length to read.
 * WriteTagField adds the data to write. WriteTagFieldName addresses a field by name instead of by
 * location. All share storage in TagFieldBase, and each ToXmlString writes only the elements its
 * kind needs.
 */
using System;
using System.Text;

namespace com.milavo.lib.rfid.RF670R
{
    /// <summary>
    /// The constructor sets the protected base fields directly, so data and fieldName stay null.
    /// </summary>
    public class ReadTagField : TagFieldBase
    {
        public ReadTagField(MemoryBankName bank, int startAddress, int dataLength)
        {
            m_value_bank = bank;
            m_value_startAddress = startAddress;
            m_value_dataLength = dataLength;
        }

        public string ToXmlString()
        {
            StringBuilder sb = new StringBuilder("\t\t\t<tagField>\r" +
                  "\t\t\t\t<bank>");
            // The bank is written as its numeric enum value, so a bank whose value is 3 gives
            // "<bank>3</bank>".
            sb.Append(((int)m_value_bank).ToString());
            sb.Append("</bank>\r" +
                  "\t\t\t\t<startAddress>");
            sb.Append(m_value_startAddress.ToString());
            sb.Append("</startAddress>\r" +
                  "\t\t\t\t<dataLength>");
            sb.Append(m_value_dataLength.ToString());
            sb.Append("</dataLength>\r" +
                  "\t\t\t</tagField>\r");

            return sb.ToString();

        }
    }

    /// <summary>
    /// Like ReadTagField but also carries the data text, which is inserted into the XML exactly as
    /// given.
    /// </summary>
    public class WriteTagField : TagFieldBase
    {
        public WriteTagField(MemoryBankName bank, int startAddress, int dataLength, string data)
        {
            m_value_bank = bank;
            m_value_startAddress = startAddress;
            m_value_dataLength = dataLength;
            m_value_data = data;
        }

        public string ToXmlString()
        {
            StringBuilder sb = new StringBuilder("\t\t\t<tagField>\r" +
                  "\t\t\t\t<bank>");
            // Uses the base accessors for the same numbers ReadTagField reads from fields, so both
            // classes emit the bank numerically.
            sb.Append(value_bankInt.ToString());
            sb.Append("</bank>\r" +
                  "\t\t\t\t<startAddress>");
            sb.Append(value_startAddress.ToString());
            sb.Append("</startAddress>\r" +
                  "\t\t\t\t<dataLength>");
            sb.Append(value_dataLength.ToString());
            sb.Append("</dataLength>\r" +
                    "\t\t\t\t<data>");
            sb.Append(m_value_data);
            sb.Append("</data>\r" +
                  "\t\t\t</tagField>\r");

            return sb.ToString();

        }
    }

    /// <summary>
    /// Addresses a field only by name and data; bank, address and length are left at their defaults
    /// and not written.
    /// </summary>
    public class WriteTagFieldName : TagFieldBase
    {
        public WriteTagFieldName(String fieldName, String data)
        {
            m_value_fieldName = fieldName;
            m_value_data = data;
        }

        public string ToXmlString()
        {
            StringBuilder sb = new StringBuilder("\t\t\t<tagField>\r" +
                  "\t\t\t\t<fieldName>");
            sb.Append(m_value_fieldName);
            sb.Append("</fieldName>\r" +
                    "\t\t\t\t<data>");
            sb.Append(m_value_data);
            sb.Append("</data>\r" +
                  "\t\t\t</tagField>\r");

            return sb.ToString();

        }
    }

    /// <summary>
    /// Filled element by element from a tag event report through its string setters, then kept in a
    /// tag's Fields list.
    /// </summary>
    public class TagField : TagFieldBase
    {
        #region public

        public TagField()
        {
        }



        #region Setter Getter Methods

        public string value_fieldName
        {
            get { return m_value_fieldName; }
            set { m_value_fieldName = value; }
        }

        /// <summary>
        /// Get bank name from MemoryBankNames
        /// </summary>
        public string value_bankString
        {
            get { return base.value_bankString; }
            // Accepts a bank name in any letter case or a number; text that neither parses leaves
            // the bank undefined.
            set { SetBankFromString(value); }
        }

        /// <summary>
        /// Start address as a string
        /// </summary>
        public string value_startAddressString
        {
            get { return m_value_startAddress.ToString(); }
            // Int32.Parse throws on non-numeric or out-of-range text, and that exception ends the
            // report parsing that called it.
            set { SetStartAddressFromString(value); }
        }

        /// <summary>
        /// Data length as a string
        /// </summary>
        public string value_dataLengthString
        {
            get { return m_value_dataLength.ToString(); }
            set { SetDataLengthFromString(value); }
        }

        public string value_data
        {
            get { return m_value_data; }
            set { m_value_data = value; }
        }

        public string ToXmlString()
        {
            StringBuilder sb = new StringBuilder("\t\t\t\t<tagField>\r");
            sb.Append("\t\t\t\t\t<fieldName>" + value_fieldName + "</fieldName>\r");
            // Unlike the request field classes, this writes the bank by enum name and one tab
            // deeper, with every element present even when empty.
            sb.Append("\t\t\t\t\t<bank>" + value_bankString + "</bank>\r");
            sb.Append("\t\t\t\t\t<startAddress>" + value_startAddressString + "</startAddress>\r");
            sb.Append("\t\t\t\t\t<dataLength>" + value_dataLengthString + "</dataLength>\r");
            sb.Append("\t\t\t\t\t<data>" + value_data + "</data>\r");
            sb.Append("\t\t\t\t</tagField>\r");

            return sb.ToString();



        }
        #endregion Setter Getter Methods
        #endregion public


    }
}
