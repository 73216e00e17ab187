/*
 * Hands out command ids from a per-instance counter that starts at 1 and never returns 0.
 */
namespace com.milavo.lib.rfid.RF670R
{
    class RFID_ReaderBase
    {
        private int m_value_id = 0;

        public int GetNext_value_id()
        {
            m_value_id++;
            // If the counter ever lands on 0, it is advanced once more.
            if (m_value_id == 0)
            {
                m_value_id++;
            }
            return m_value_id;
        }
    }
}
