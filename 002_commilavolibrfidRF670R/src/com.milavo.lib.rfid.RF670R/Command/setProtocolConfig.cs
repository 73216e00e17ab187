/*
 * Command that sends six protocol settings to the reader in one setProtocolConfig frame. It raises
 * completion when the reply carries the setProtocolConfig element and a zero resultCode. Every
 * setting is always written; there are no optional elements.
 */
using System.Globalization;
using System.Text;
using System.Xml;

namespace com.milavo.lib.rfid.RF670R.Command
{
	public class setProtocolConfig : CommandObject
	{
		int m_initialQ;
		int m_profile;
		/// <summary>
		/// Must not be null when ToXmlString runs, since IntArrayToString loops over it.
		/// </summary>
		int[] m_channels;
		int m_retry;
		int m_idLength;
		float m_writeBoost;
		public setProtocolConfig(
			int value_initialQ
			, int value_profile
			, int[] value_channels
			, int value_retry
			, int value_idLength
			, float value_writeBoost
		)
			: base(CommandIdentifiers.setProtocolConfig, "setProtocolConfig")
		{
			m_initialQ=value_initialQ;
			m_profile=value_profile;
			m_channels=value_channels;
			m_retry=value_retry;
			m_idLength=value_idLength;
			m_writeBoost=value_writeBoost;
		}

		public int value_initialQ { get { return m_initialQ; } }
		public int value_profile { get { return m_profile; } }
		public int[] value_channels { get { return m_channels; } }
		/// <summary>
		/// {11, 13, 15} becomes "11,13,15".
		/// </summary>
		public string value_channelListString { get { return IntArrayToString(m_channels); } }
		public int value_retry { get { return m_retry; } }
		public int value_idLength { get { return m_idLength; } }
		public float value_writeBoost { get { return m_writeBoost; } }
		/// <summary>
		/// en-US fixes '.' as the decimal separator whatever the thread's culture. "#0.00" keeps a
		/// leading zero and two decimals, so 0.5 gives "0.50" and 2.5 gives "2.50".
		/// </summary>
		public string value_writeBoostString { get { return m_writeBoost.ToString("#0.00", CultureInfo.CreateSpecificCulture("en-US")); } }
		public override string ToXmlString()
		{
			StringBuilder retString = new StringBuilder("<frame>\r\t<cmd>\r\t\t<id>");
			retString.Append(value_id.ToString());
			retString.Append("</id>\r\t\t<setProtocolConfig>\r\t\t\t<initialQ>");
			retString.Append(m_initialQ.ToString());
			retString.Append("</initialQ>\r\t\t\t<profile>");
			retString.Append(m_profile.ToString());
			retString.Append("</profile>\r\t\t\t<channels>");
			retString.Append(value_channelListString);
			retString.Append("</channels>\r\t\t\t<retry>");
			retString.Append(m_retry.ToString());
			retString.Append("</retry>\r\t\t\t<idLength>");
			retString.Append(m_idLength.ToString());
			retString.Append("</idLength>\r\t\t\t<writeBoost>");
			retString.Append(value_writeBoostString);
			retString.Append("</writeBoost>\r");
			retString.Append("\t\t</setProtocolConfig>\r\t</cmd>\r</frame>\r");
			return retString.ToString();
		}

		public override void ResponseHandler(XmlReader reader)
		{
			bool bMoreData = true;
			bool bsetProtocolConfigelementfound = false;
			bool bResultCodeelementfound = false;
			int result = 0;
			while (bMoreData)
			{
				if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "frame")
				{
					break;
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
							// A non-zero code passes the rest of the frame to the error handler,
							// which raises the error event instead of completion.
							ErrorResponseHandler(RFIDReader, reader, CommandName, result, ToXmlString());
							return;
						}
					}
					else if (reader.Name == "returnValue") { }
					else if (reader.Name == XmlTagName)
					{
						bsetProtocolConfigelementfound = true;
					}
					else
					{
						// Reached for elements other than resultCode, returnValue and the
						// command's own element. These are logged, then entered by the Read below.
						Debugger.WriteDebugLine(CommandName + ":Unhandled xml element name=\"" + reader.Name + "\"");
					}
				}
				bMoreData = reader.Read();
			}
			if (bsetProtocolConfigelementfound)
			{
				// Both the element and a zero code are needed; a reply lacking either raises no
				// event.
				if (bResultCodeelementfound && result == 0)
				{
					RFIDReader.RaiseCommandComplete(new CommandCompleteEventArgs(this));
				}
			}
		}
	}
}
