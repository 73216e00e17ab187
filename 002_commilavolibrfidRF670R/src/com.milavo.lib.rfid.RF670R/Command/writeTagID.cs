/*
 * Command that writes a new ID to a tag through a named source, optionally only to a given tag ID,
 * with an ID length and with a password. ToXmlString always writes sourceName and newID and adds
 * the optional elements only when they are set. ResponseHandler raises completion when the reply
 * carries the writeTagID element and a zero resultCode.
 */
using System.Text;
using System.Xml;

namespace com.milavo.lib.rfid.RF670R.Command
{
	public class writeTagID : CommandObject
	{
		string m_value_sourceName;
		string m_value_tagID;
		string m_value_newID;
		/// <summary>
		/// 0 means unset: the shorter constructors leave it at 0, and ToXmlString then omits
		/// idLength.
		/// </summary>
		int m_value_idLength;
		string m_value_password;

		public string value_SourceName { get { return m_value_sourceName; } }
		public string value_tagID { get { return m_value_tagID; } }
		public string value_newID { get { return m_value_newID; } }
		/// <summary>
		/// Gives "0" when no length was given, although the frame omits the element in that case.
		/// </summary>
		public string value_idLengthString { get { return m_value_idLength.ToString(); } }
		public int value_idLength { get { return m_value_idLength; } }
		public string value_password { get { return m_value_password; } }

		/// <summary>
		/// Without a tag ID, the frame carries no tagID element.
		/// </summary>
		public writeTagID(string value_sourceName, string newID)
			: base(CommandIdentifiers.writeTagID, "writeTagID")
		{
			m_value_sourceName = value_sourceName;
			m_value_newID = newID;
		}
		public writeTagID(string value_sourceName, string tagID, string newID)
			: base(CommandIdentifiers.writeTagID, "writeTagID")
		{
			m_value_sourceName = value_sourceName;
			m_value_tagID = tagID;
			m_value_newID = newID;
		}
		public writeTagID(string value_sourceName, string tagID, string newID, int idLength)
			: base(CommandIdentifiers.writeTagID, "writeTagID")
		{
			m_value_sourceName = value_sourceName;
			m_value_tagID = tagID;
			m_value_newID = newID;
			m_value_idLength = idLength;
		}
		public writeTagID(string value_sourceName, string tagID, string newID, int idLength, string password)
			: base(CommandIdentifiers.writeTagID, "writeTagID")
		{
			m_value_sourceName = value_sourceName;
			m_value_tagID = tagID;
			m_value_newID = newID;
			m_value_idLength = idLength;
			m_value_password = password;
		}

		public override string ToXmlString()
		{
			StringBuilder retString = new StringBuilder("<frame>\r\t<cmd>\r\t\t<id>");
			retString.Append(value_id.ToString());
			retString.Append("</id>\r\t\t<writeTagID>\r\t\t\t<sourceName>");
			retString.Append(m_value_sourceName);
			retString.Append("</sourceName>\r");
			// Null leaves tagID out; an empty string still writes an empty element.
			if (m_value_tagID != null)
			{
				retString.Append("\t\t\t<tagID>");
				retString.Append(m_value_tagID);
				retString.Append("</tagID>\r");
			}
			retString.Append("\t\t\t<newID>");
			retString.Append(m_value_newID);
			retString.Append("</newID>\r");
			// Any non-zero value, negative ones included, is written; 0 is left out.
			if (m_value_idLength != 0)
			{
				retString.Append("\t\t\t<idLength>");
				retString.Append(m_value_idLength.ToString());
				retString.Append("</idLength>\r");
			}
			// The password goes into the frame as given; null omits it.
			if (m_value_password != null)
			{
				retString.Append("\t\t\t<password>");
				retString.Append(m_value_password);
				retString.Append("</password>\r");
			}
			retString.Append("\t\t</writeTagID>\r\t</cmd>\r</frame>\r");
			return retString.ToString();
		}
		public override void ResponseHandler(XmlReader reader)
		{
			bool bMoreData = true;
			bool bWriteTagIDElementfound = false;
			bool bResultCodeelementfound = false;
			int result = 0;
			while (bMoreData)
			{
				if (reader.NodeType == XmlNodeType.EndElement)
				{
					if (reader.Name == "frame")
					{
						break;
					}
				}
				else if (reader.NodeType == XmlNodeType.Element)
				{
					if (reader.Name == "resultCode")
					{
						result = reader.ReadElementContentAsInt();
						bResultCodeelementfound = true;
						// continue skips Read because ReadElementContentAsInt has already left the
						// reader on the next node.
						if (result == 0) { continue; }
						else
						{
							// A non-zero code hands the rest of the frame to the error handler,
							// which raises the error event in place of completion.
							ErrorResponseHandler(RFIDReader, reader, this.CommandName, result, ToXmlString());
							return;
						}
					}
					else if (reader.Name == XmlTagName)
					{
						bWriteTagIDElementfound = true;
					}
					else
					{
						Debugger.WriteDebugLine(this.CommandName + ":Unhandled xml element name=\"" + reader.Name + "\"");
					}
				}
				bMoreData = reader.Read();
			}
			if (bWriteTagIDElementfound)
			{
				// The writeTagID element and a zero resultCode must both be seen for completion.
				if (bResultCodeelementfound && result == 0)
				{
					RFIDReader.RaiseCommandComplete(new CommandCompleteEventArgs(this));
				}
			}
		}
	}
}
