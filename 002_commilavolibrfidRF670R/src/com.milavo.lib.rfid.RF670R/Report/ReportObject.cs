/*
 * Base for reader reports. HandleResponse picks a report by the name of the current XML element
 * rather than by id, records the frame's id and hands the reader to the subclass's
 * ResponseHandler.
 */
using System.Xml;

namespace com.milavo.lib.rfid.RF670R.Report
{
	public abstract class ReportObject : CommandErrorHandler, ReportObjectInterface
	{
		int m_value_id;
		ReportIdentifiers m_ReportIdentifier;
		RFID_ReaderInterface m_RFIDReaderInterface;
		DebuggerInterface m_debugger;
		protected DebuggerInterface Debugger { get { return m_debugger; } }
		string m_xmlTagName;
		public string XmlTagName { get { return m_xmlTagName; } }
		protected string m_reportName;
		public string ReportName { get { return m_reportName ; } }
		public ReportIdentifiers ReportIdentifier { get { return m_ReportIdentifier; } }
		internal RFID_ReaderInterface RFIDReaderInterface { get { return m_RFIDReaderInterface; } }

		public ReportObject(
			RFID_ReaderInterface RFIDReaderInterface
			, ReportIdentifiers reportIdentifier
			, string reportName
			, string xmlTagName
		)
		{
			m_RFIDReaderInterface = RFIDReaderInterface;
			m_ReportIdentifier = reportIdentifier;
			m_reportName = reportName;
			m_xmlTagName = xmlTagName;
			// The debugger may be null, so each debug write in this class is guarded.
			m_debugger = m_RFIDReaderInterface.Debugger;
			if(m_debugger != null)
			{
				m_debugger.WriteDebugLine(ReportName + " created");
			}
		}
		/// <summary>
		/// 0 until HandleResponse matches a report.
		/// </summary>
		public int value_id { get { return m_value_id; } }

		public abstract void ResponseHandler(int value_id, XmlReader reader);
		public bool HandleResponse(int valueId, XmlReader reader)
		{
			// The reader must be on the report's element; on a mismatch nothing is read and false
			// is returned.
			if (reader.Name == XmlTagName)
			{
				m_value_id = valueId;
				if (m_debugger != null)
				{
					m_debugger.WriteDebugLine(ReportName + " in ResponseHandler for tag=<" + this.XmlTagName + ">");
				}
				ResponseHandler(valueId, reader);
				return true;
			}
			return false;
		}
	}
}
