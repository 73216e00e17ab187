/*
 * Holds a named source and its list of tags. It renders them as a source element containing
 * sourceName, followed by each tag's own XML in list order.
 */
using System.Collections.Generic;

namespace com.milavo.lib.rfid.RF670R {
	public class TagObjectSource {
		public TagObjectSource() {
			m_value_sourceName = null;
			m_tags = new List<TagObject>();
		}

		private string m_value_sourceName;

		private List<TagObject> m_tags;

		public System.Collections.Generic.List<TagObject> Tags {
			get { return m_tags; }
		}

		public string sourceName {
			get { return m_value_sourceName; }
			set { m_value_sourceName = value; }
		}

		public string toXmlString() {
			System.Text.StringBuilder sb = new System.Text.StringBuilder("\t\t<source>\r");
			// sourceName starts as null, and a null concatenates as empty text, which gives an
			// empty sourceName element.
			sb.Append("\t\t\t<sourceName>" + sourceName + "</sourceName>\r");
			foreach (TagObject tag in Tags) {
				sb.Append(tag.toXmlString());
			}
			sb.Append("\t\t</source>\r");
			return sb.ToString();
		}
	}
}
