/*
 * Command that sends a hostGoodbye frame, optionally carrying a reader mode, and raises completion
 * when the reply holds the hostGoodbye element and a zero resultCode.
 */
using System;
using System.Xml;

namespace com.milavo.lib.rfid.RF670R.Command
{
	public class hostGoodbye : CommandObject
	{
		value_ReaderModeEnum m_value_ReaderMode;
		public hostGoodbye()
			: base(CommandIdentifiers.hostGoodbye, "hostGoodbye")
		{}
			public hostGoodbye(value_ReaderModeEnum value_ReaderMode)
				: base(CommandIdentifiers.hostGoodbye, "hostGoodbye")
		{
			m_value_ReaderMode=value_ReaderMode;
		}

		public override string ToXmlString()
		{
			string retString = "<frame>\r"
				+ "\t<cmd>\r"
				+ "\t\t<id>" + value_id.ToString() + "</id>\r"
				+ "\t\t<hostGoodbye>\r";
			// The element is emitted only for a specified mode, with the enum member's name as its
			// text.
			if (m_value_ReaderMode != value_ReaderModeEnum.NotSpecified)
			{
				retString += "\t\t<readerMode>" + Enum.GetName(typeof(value_ReaderModeEnum), m_value_ReaderMode) + "</readerMode>\r";
			}
			retString += "\t\t</hostGoodbye>\r"
				 + "\t</cmd>\r"
				 + "</frame>\r";
			return retString;
		}

		public override void ResponseHandler(XmlReader reader)
		{
			bool bMoreData = true;
			bool bHostGoodbyeelementfound = false;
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
						// ReadElementContentAsInt has already moved past the element, so continue
						// skips the Read that would otherwise skip the next node.
						if (result == 0) { continue; }
						else
						{
							// A non-zero code hands the rest of the frame to the error handler,
							// which raises the error event; no completion follows.
							ErrorResponseHandler(RFIDReader, reader, CommandName, result, ToXmlString());
							return;
						}
					}
					else if (reader.Name == XmlTagName)
					{
						bHostGoodbyeelementfound = true;
					}
					else
					{
						Debugger.WriteDebugLine(CommandName + ":Unhandled xml element name=\"" + reader.Name + "\"");
					}
				}
				bMoreData = reader.Read();
			}
			if (bHostGoodbyeelementfound)
			{
				// Without a resultCode element, no event is raised at all.
				if (bResultCodeelementfound && result == 0)
				{
					RFIDReader.RaiseCommandComplete(new CommandCompleteEventArgs(this));
				}
			}
		}
	}
}
