/*
 * Base for reader commands, each of which writes itself as an XML frame and parses the reader's
 * reply. InitForSend binds a command to a reader and draws the value_id that ToXmlString puts in
 * the frame's id element. HandleResponse runs the subclass's ResponseHandler only for a reply
 * carrying that id. The handler then raises completion on the reader, or an error event through
 * the inherited error handler.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace com.milavo.lib.rfid.RF670R.Command
{
	public abstract class CommandObject : CommandErrorHandler, CommandObject_Interface
	{
		CommandIdentifiers m_CommandIdentifier;
		public CommandIdentifiers CommandIdentifier { get { return m_CommandIdentifier; } }
		protected int m_value_id;
		public int value_id { get { return m_value_id; } }
		RFID_ReaderInterface m_RFID_Reader;
		internal RFID_ReaderInterface RFIDReader { get { return m_RFID_Reader; } }
		DebuggerInterface m_debugger;
		protected DebuggerInterface Debugger { get { return m_debugger; } }
		string m_xmlTagName;
		public string XmlTagName { get { return m_xmlTagName; } }
		/// <summary>
		/// Null if the identifier is not a defined member of CommandIdentifiers.
		/// </summary>
		public string CommandName { get { return Enum.GetName(typeof(CommandIdentifiers), m_CommandIdentifier); } }

		public CommandObject(CommandIdentifiers commandIdentifier, string xmlTagName)
		{
			m_value_id = 0;// To make it explicit we set it to zero although zero is the same as not initialized at compile
			m_CommandIdentifier = commandIdentifier;
			m_xmlTagName = xmlTagName;
		}

		public abstract string ToXmlString();
		/// <summary>
		/// Encoding.ASCII turns any non-ASCII character in the frame into '?'.
		/// </summary>
		public byte[] ToByteArray()
		{
			return System.Text.Encoding.ASCII.GetBytes(ToXmlString());
		}

		/// <summary>
		/// Front insertion reverses the order, so index 0 is the rightmost character: "100" gives
		/// [Off, Off, On]. Only '1' is On.
		/// </summary>
		protected static IoStates[] CreateIoStatesArrayFromString(string ioStateString)
		{
			List<IoStates> resultList = new List<IoStates>();
			char[] resultArray = ioStateString.ToCharArray();
			foreach (char item in resultArray)
			{
				switch (item)
				{
					case '1':
						resultList.Insert(0, IoStates.On);
						break;
					default:
						resultList.Insert(0, IoStates.Off);
						break;
				}
			}

			return resultList.ToArray();
		}

		/// <summary>
		/// The order is reversed in the same way, but '0' is Off and any other character is
		/// DoNotChange: "1X0" gives [Off, DoNotChange, On].
		/// </summary>
		protected static IoStateCommands[] CreateIoStatecommandsArrayFromString(string ioStateString)
		{
			List<IoStateCommands> resultList = new List<IoStateCommands>();
			char[] resultArray = ioStateString.ToCharArray();
			foreach (char item in resultArray)
			{
				switch (item)
				{
					case '1':
						resultList.Insert(0, IoStateCommands.On);
						break;
					case '0':
						resultList.Insert(0, IoStateCommands.Off);
						break;
					default:
						resultList.Insert(0, IoStateCommands.DoNotChange);
						break;
				}
			}

			return resultList.ToArray();
		}

		/// <summary>
		/// Each state is cast by its numeric value, and front insertion restores string order:
		/// [Off, Off, On] gives "100".
		/// </summary>
		protected static string CreateOutValueString(IoStates[] IoStateArray)
		{
			StringBuilder ioState = new StringBuilder();
			foreach (IoStates item in IoStateArray)
			{
				ioState.Insert(0, IoStateToString((IoStateCommands)item));
			}
			return ioState.ToString();
		}
		protected static string CreateOutValueString(IoStateCommands[] IoStateArray)
		{
			StringBuilder ioState = new StringBuilder();
			foreach (IoStateCommands item in IoStateArray)
			{
				ioState.Insert(0, IoStateToString(item));
			}
			return ioState.ToString();
		}
		protected static string IoStateToString(IoStateCommands state)
		{
			switch (state)
			{
				case IoStateCommands.On:
					return "1";
				case IoStateCommands.Off:
					return "0";
				default:
					return "X";
			}
		}
		protected string IntArrayToString(int[] intArray)
		{
			StringBuilder retString = new StringBuilder();
			foreach (int item in intArray)
			{
				retString.Append(item.ToString());
				retString.Append(",");
			}
			// Trim drops the trailing comma: {1, 5, 9} gives "1,5,9", and an empty array gives an
			// empty string.
			return retString.ToString().Trim(',');
		}

		/// <summary>
		/// Needed before sending and before a reply can match. It supplies the id that ToXmlString
		/// writes and the reader and debugger that the response handlers use.
		/// </summary>
		public void InitForSend(RFID_ReaderInterface RFIDReaderInterface)
		{
			m_RFID_Reader = RFIDReaderInterface;
			m_debugger = m_RFID_Reader.Debugger;
			m_value_id = RFIDReaderInterface.GetNext_value_id();
			m_RFID_Reader.Debugger.WriteDebugLine(CommandName + " created value_id = " + m_value_id.ToString());
		}

		public abstract void ResponseHandler(XmlReader reader);
		/// <summary>
		/// On a mismatch the reader is left untouched. On a match the subclass reads on to the end
		/// of the frame.
		/// </summary>
		public bool HandleResponse(int value_id, XmlReader reader)
		{
			if (value_id == m_value_id)
			{
				m_RFID_Reader.Debugger.WriteDebugLine(this.CommandName + " in ResponseHandler for value_id=" + value_id.ToString());
				ResponseHandler(reader);
				return true;
			}
			return false;
		}
	}
}
