/*
 * Holds one tag as the reader reports it. Id, source, time, antenna and signal strength are kept
 * as strings, the event name is mapped onto EventTypes, and TagFields are an optional list.
 * Parsers fill it through the setters, and toXmlString writes it back as a tag element followed by
 * its fields.
 */
using System;
using System.Collections.Generic;

namespace com.milavo.lib.rfid.RF670R {
	public class TagObject {
		public enum EventTypes {
			/// <summary>
			/// None is the default and also the result for any event name that matches no member.
			/// </summary>
			None = 0,
			Observed,
			Lost,
			Exported,
			Announced,
			StateChanged,
			Error,
			AccessError,
			NXPEASAlarm,
			Authentication,
			TagStateChanged,
			PasswordKeyChanged,
			BufferOverflow,
			readTagIDs,
			readTagField,
			killTag,
			lockTagBank,
			nXP_SetReadProtect,
			nXP_ResetReadProtect
		}

		public TagObject() {
			m_value_eventType = EventTypes.None;
			m_fields = null;
		}

		private string m_value_tagID;
		private string m_value_sourceName;
		private string m_value_utcTime;
		private string m_value_antennaName;
		private string m_value_rSSI;
		private string m_value_eventTypeString;
		private EventTypes m_value_eventType;
		private bool m_value_success;
		private List<TagField> m_fields;

		public string tagID {
			get { return m_value_tagID; }
			set { m_value_tagID = value; }
		}

		public string sourceName {
			get { return m_value_sourceName; }
			set { m_value_sourceName = value; }
		}

		public string utcTime {
			get { return m_value_utcTime; }
			set { m_value_utcTime = value; }
		}

		public DateTime value_utcTimeAsDateTime {
			get {
				DateTime retVar;
				// If the text is null or cannot be parsed, retVar is left at DateTime.MinValue.
				// Parsing uses the current culture, and AdjustToUniversal shifts an offset time to
				// UTC, so "10:00:00+02:00" becomes 08:00.
				DateTime.TryParse(m_value_utcTime, null, System.Globalization.DateTimeStyles.AdjustToUniversal, out retVar);
				return retVar;
			}
		}

		public string antennaName {
			get { return m_value_antennaName; }
			set { m_value_antennaName = value; }
		}

		public string rSSI {
			get { return m_value_rSSI; }
			set { m_value_rSSI = value; }
		}

		public bool success {
			get { return m_value_success; }
			set { m_value_success = value; }
		}

		/// <summary>
		/// The event name as the reader sent it, also sets EventType (None for an unknown name)
		/// </summary>
		public string eventTypeString {
			get { return m_value_eventTypeString; }
			set {
				m_value_eventTypeString = value;
				m_value_eventType = EventTypes.None;
				// The name is matched against every member ignoring case, so "observed" gives
				// Observed, while "lost " with a trailing space or a null value leaves None.
				foreach (string name in Enum.GetNames(typeof(EventTypes))) {
					if (String.Compare(name, value, true) == 0) {
						m_value_eventType = (EventTypes)Enum.Parse(typeof(EventTypes), name);
					}
				}
			}
		}

		public EventTypes EventType {
			get { return m_value_eventType; }
			set { m_value_eventType = value; }
		}

		public List<TagField> Fields {
			get { return m_fields; }
			set { m_fields = value; }
		}

		public string toXmlString() {
			System.Text.StringBuilder sb = new System.Text.StringBuilder("\t\t\t<tag>\r");
			// Null values give empty elements, for example <rSSI></rSSI>.
			sb.Append("\t\t\t\t<tagID>" + tagID + "</tagID>\r");
			sb.Append("\t\t\t\t<event>" + eventTypeString + "</event>\r");
			sb.Append("\t\t\t\t<utcTime>" + utcTime + "</utcTime>\r");
			sb.Append("\t\t\t\t<antennaName>" + antennaName + "</antennaName>\r");
			sb.Append("\t\t\t\t<rSSI>" + rSSI + "</rSSI>\r");
			if (Fields != null) {
				foreach (TagField field in Fields) {
					sb.Append(field.ToXmlString());
				}
			}
			sb.Append("\t\t\t</tag>\r");
			return sb.ToString();
		}
	}
}
