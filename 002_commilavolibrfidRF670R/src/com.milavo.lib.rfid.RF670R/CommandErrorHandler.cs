/*
 * Shared base of commands and reports that records a reader error and raises it as an error event
 * carrying the failing object itself.
 */
using System.Xml;

namespace com.milavo.lib.rfid.RF670R 
{
	public class CommandErrorHandler
	{
		string m_ErrorName;
		public string ErrorName { get { return m_ErrorName; } }
		string m_ErrorCause;
		public string ErrorCause { get { return m_ErrorCause; } }

		string m_ErrorSourceObjectName;
		public string ErrorSourceObjectName { get { return m_ErrorSourceObjectName; } }
		string m_ErrorSourceXmlString;
		public string ErrorSourceXmlString { get { return m_ErrorSourceXmlString; } }
		int m_ErrorResultCode;
		public int ErrorResultCode { get { return m_ErrorResultCode; } }

		/// <summary>
		/// Called with the reader just past a non-zero resultCode. It records the code, source name
		/// and sent XML, then reads to the end of the frame, taking name and cause and logging both
		/// as errors. If the frame lacks a name or cause, that field keeps its earlier value, which
		/// is null unless a previous error set it.
		/// </summary>
		protected void ErrorResponseHandler(RFID_ReaderInterface xmlCommObject, XmlReader reader, string ObjectName, int resultCode, string SourceXmlString)
	    {
			DebuggerInterface debugger = xmlCommObject.Debugger;
			m_ErrorSourceObjectName = ObjectName;
			m_ErrorSourceXmlString = SourceXmlString;
			m_ErrorResultCode = resultCode;
			bool bMoreData = true;
			while (bMoreData)
			{
				if (reader.NodeType == XmlNodeType.EndElement && reader.Name=="frame")
				{
					break;
				}
				else if (reader.NodeType == XmlNodeType.Element)
				{
					if (reader.Name == "error") { }
					else if (reader.Name == "name")
					{
						m_ErrorName = reader.ReadElementContentAsString();
						debugger.WriteDebugError("name: " + m_ErrorName);
						continue;
					}
					else if (reader.Name == "cause")
					{
						m_ErrorCause = reader.ReadElementContentAsString();
						debugger.WriteDebugError("cause: " + m_ErrorCause);
						continue;
					}
					else
					{
						debugger.WriteDebugLine(ObjectName + "::error:Unhandled xml element name=\"" + reader.Name + "\"");
					}
				}
				bMoreData = reader.Read();
			}
			xmlCommObject.RaiseCommandErrorEvent(new CommandErrorEventArgs(this));
		}
	}
}
