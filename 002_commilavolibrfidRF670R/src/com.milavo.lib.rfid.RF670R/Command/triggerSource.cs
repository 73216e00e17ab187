/*
 * Command that triggers a named source in Single, Start or Stop mode and raises completion when
 * the reply carries the triggerSource element and a zero resultCode.
 */
using System;
using System.Xml;

namespace com.milavo.lib.rfid.RF670R.Command
{
	public class triggerSource : CommandObject
	{
		public enum TriggerModeEnum { Single, Start, Stop };
		/// <summary>
		/// Kept as the enum member's name, which is the text written into triggerMode;
		/// value_triggerMode parses it back.
		/// </summary>
		string m_value_triggerMode;
		string m_value_sourceName;
		public string value_SourceName { get { return m_value_sourceName; } }

		public string value_triggerModeString { get { return m_value_triggerMode; } }
		public TriggerModeEnum value_triggerMode { get { return (TriggerModeEnum)Enum.Parse(typeof(TriggerModeEnum), m_value_triggerMode); } }

		public triggerSource(string value_sourceName, TriggerModeEnum value_triggerMode)
			: base(CommandIdentifiers.triggerSource, "triggerSource")
		{
			m_value_triggerMode = Enum.GetName(typeof(TriggerModeEnum), value_triggerMode);
			m_value_sourceName = value_sourceName;
		}
		public override string ToXmlString()
		{
			string retString = "<frame>\r"
				+ "\t<cmd>\r"
				+ "\t\t<id>" + value_id.ToString() + "</id>\r"
				+ "\t\t<triggerSource>\r"
				+ "\t\t<sourceName>" + m_value_sourceName + "</sourceName>\r"
				+ "\t\t<triggerMode>" + m_value_triggerMode + "</triggerMode>\r"
				+ "\t\t</triggerSource>\r"
				+ "\t</cmd>\r"
				+ "</frame>\r";
			return retString;
		}

		public override void ResponseHandler(XmlReader reader)
		{
			bool bMoreData = true;
			bool bTriggerSourceElementfound = false;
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
							// which raises the error event; the method returns without completion.
							ErrorResponseHandler(RFIDReader, reader, CommandName, result, ToXmlString());
							return;
						}
					}
					else if (reader.Name == XmlTagName)
					{
						bTriggerSourceElementfound = true;
					}
					else
					{
						// Any element other than resultCode and triggerSource, returnValue
						// included, is logged as unhandled and then entered by the Read below.
						Debugger.WriteDebugLine(CommandName + ":Unhandled xml element name=\"" + reader.Name + "\"");
					}
				}
				bMoreData = reader.Read();
			}
			if (bTriggerSourceElementfound)
			{
				// A reply with no resultCode raises no event.
				if (bResultCodeelementfound && result == 0)
				{
					RFIDReader.RaiseCommandComplete(new CommandCompleteEventArgs(this));
				}
			}
		}
	}
}
