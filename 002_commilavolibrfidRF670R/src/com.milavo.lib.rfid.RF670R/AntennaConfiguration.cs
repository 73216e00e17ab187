using System.Globalization;

namespace com.milavo.lib.rfid.RF670R
{
    /// <summary>
    /// Antenna config is used by commands setConfig and getConfig when working with antennas.
    /// </summary>
    public class AntennaConfiguration
    {
        /// <summary>
        /// When created by calling getConfig command...
        /// HasPower CableLoss Gain RssiThreshold will all be true, and you may use the 
        /// corresponding value properties.
        /// </summary>
        /// <param name="value_antennaName"></param>
        /// <param name="value_power"></param>
        /// <param name="value_cableLoss"></param>
        /// <param name="value_gain"></param>
        /// <param name="value_rSSIThreshold"></param>
        public AntennaConfiguration(string value_antennaName, int value_power, float value_cableLoss, float value_gain, int value_rSSIThreshold)
        {
            m_antennaName = value_antennaName;
            m_power = value_power;
            m_cableLoss = value_cableLoss;
            m_gain = value_gain;
            m_rSSIThreshold = value_rSSIThreshold;

            m_hasPower = true;
            m_hasCableLoss = true;
            m_hasGain = true;
            m_hasRssiThreshold = true;
        }
        /// <summary>
        /// When used as an input value to the commands setConfig and getConfig, 
        /// HasPower CableLoss Gain RssiThreshold will all be false, and you must use the 
        /// value properties value_power value_cableLoss value_gain value_rSSIThreshold
        /// to set their values. 
        /// </summary>
        /// <param name="value_antennaName"></param>
        public AntennaConfiguration(string value_antennaName)
        {
            // Only the name is set here, so all Has flags stay false until the matching value
            // property is assigned.
            m_antennaName = value_antennaName;
        }

        public AntennaConfiguration() { }

        public string value_antennaName { get { return m_antennaName; } set { m_antennaName = value; } }
        /// <summary>
        /// Each setter also raises its Has flag, so an explicit zero can be told apart from a value
        /// that was never set. Once raised, a flag never goes back to false.
        /// </summary>
        public int value_power { get { return m_power; } set { m_power = value; m_hasPower = true; } }
        public float value_cableLoss { get { return m_cableLoss; } set { m_cableLoss = value; m_hasCableLoss = true; } }
        /// <summary>
        /// The en-US culture forces '.' as the decimal separator whatever the thread culture is.
        /// "#0.00" keeps the leading zero and two decimals, so 0.5 gives "0.50" and 2 gives "2.00".
        /// </summary>
        public string value_cableLossString { get { return m_cableLoss.ToString("#0.00", CultureInfo.CreateSpecificCulture("en-US")); } }
        public float value_gain { get { return m_gain; } set { m_gain = value; m_hasGain = true; } }
        public string value_gainString { get { return m_gain.ToString("#0.00", CultureInfo.CreateSpecificCulture("en-US")); } }
        public int value_rSSIThreshold { get { return m_rSSIThreshold; } set { m_rSSIThreshold = value; m_hasRssiThreshold = true; } }

        public bool HasPower { get { return m_hasPower; } }
        public bool HasCableLoss { get { return m_hasCableLoss; } }
        public bool HasGain { get { return m_hasGain; } }
        public bool HasRssiThreshold { get { return m_hasRssiThreshold; } }

        private string m_antennaName;
        private int m_power;
        private float m_cableLoss;
        private float m_gain;
        private int m_rSSIThreshold;

        /// <summary>
        /// These flags start false, so a configuration built with only a name reports no values as
        /// present.
        /// </summary>
        private bool m_hasPower = false;
        private bool m_hasCableLoss = false;
        private bool m_hasGain = false;
        private bool m_hasRssiThreshold = false;

    }

}
