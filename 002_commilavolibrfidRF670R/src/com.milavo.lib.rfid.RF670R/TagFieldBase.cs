/*
 * Shared storage and read accessors for the tag field classes: memory bank, start address, data
 * length, field name and data. Subclasses set the protected internal fields directly or through
 * the protected string setters. The bank starts as undefined and can be shown as an enum name or
 * as its number.
 */
using System;

namespace com.milavo.lib.rfid.RF670R
{


    public class TagFieldBase
    {
        #region protected
        /// <summary>
        /// Both default to 0 until a constructor or string setter sets them.
        /// </summary>
        protected internal int m_value_startAddress;
        protected internal int m_value_dataLength;

        protected internal string m_value_fieldName;
        protected internal string m_value_data;


        public MemoryBankName value_bank
        {
            get { return m_value_bank; }
        }

        public string value_bankString
        {
            // Enum.GetName returns null when the stored number matches no MemoryBankName member.
            get { return Enum.GetName(typeof(MemoryBankName), m_value_bank); }
        }

        public int value_bankInt
        {
            get { return (int)m_value_bank; }
        }

        public int value_startAddress
        {
            get { return m_value_startAddress; }
        }

        public int value_dataLength
        {
            get { return m_value_dataLength; }
        }

        public string value_data
        {
            get { return m_value_data; }
        }

        public string value_fieldName
        {
            get { return m_value_fieldName; }
        }


        protected void SetStartAddressFromString(string address)
        {
            // Int32.Parse throws on empty, non-numeric or overflowing text, so the field keeps its
            // old value only in that failure case.
            m_value_startAddress = Int32.Parse(address);
        }

        protected void SetDataLengthFromString(string dataLength)
        {
            m_value_dataLength = Int32.Parse(dataLength);
        }

        /// <summary>
        /// Set bank using a string with validation from MemoryBankNames for errors.
        /// </summary>
        /// <param name="bankString">String representation of a legal MemoryBankNames.  May be a Name or an Int.</param>
        protected void SetBankFromString(string bankString)
        {
            bool parseSuccessfull = false;

            try
            {
                // Enum.Parse ignores case for names and also accepts numeric text, so "42" is
                // stored as that number even if no member has that value.
                m_value_bank = (MemoryBankName)Enum.Parse(typeof(MemoryBankName), bankString, true);
                parseSuccessfull = true;
            }
            catch (Exception)
            {
                //Enum Parsing will throw an exception on failure.
                //Catch and Quietly ignore it.  Handled by routine below...
            }

            if (parseSuccessfull)
            {
                //Success!
                return;
            }

            int memoryBankID;
            // Reached only when Enum.Parse threw, for example on an unknown name or null; TryParse
            // fails on both of those too.
            parseSuccessfull = Int32.TryParse(bankString, out memoryBankID);

            if (parseSuccessfull)
            {
                //success!
                m_value_bank = (MemoryBankName)memoryBankID;
                return;
            }

            // Fallback for text no parser accepted, such as "abc", "" or null, so a bad string
            // never leaves a stale bank behind.
            m_value_bank = MemoryBankName.undefined;
        }

        protected internal MemoryBankName m_value_bank = MemoryBankName.undefined;
        #endregion protected


    }

}
