/*
 * Parses an alarm report frame into an error number, error text, UTC time and a map of other named
 * values, then raises a report event with the result. The public constructor makes a parser with
 * no values. ResponseHandler builds and publishes a separate AlarmReport through the private
 * constructor, so the parser's own properties stay empty.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace com.milavo.lib.rfid.RF670R.Report
{
	public class AlarmReport : ReportObject
	{
		string m_ErrorText;
		string m_ErrorNumber;
		string m_utcTime;
		Dictionary<string, string> m_param_xy;
		public AlarmReport(RFID_ReaderInterface RFIDReaderInterface)
			: base(RFIDReaderInterface, ReportIdentifiers.Alarm, "alarm", "error")
		{
			m_param_xy = new Dictionary<string, string>();
		}
		private AlarmReport(
			RFID_ReaderInterface RFIDReaderInterface, string ErrorNumber, string ErrorText, string utcTime, Dictionary<string, string> param_xy)
			: base(RFIDReaderInterface, ReportIdentifiers.Alarm, "alarm", "error")
		{
			m_ErrorText = ErrorText;
			m_ErrorNumber = ErrorNumber;
			m_utcTime = utcTime;
			m_param_xy = param_xy;
		}
		public string value_errorNumber { get { return m_ErrorNumber; } }
		/// <summary>
		/// int.Parse throws when the number is null or not numeric.
		/// </summary>
		public int value_errorNumberAsInt { get { return int.Parse(m_ErrorNumber); } }
		public string value_errorText { get { return m_ErrorText; } }
		public string value_utcTime { get { return m_utcTime; } }
		public DateTime value_utcTimeAsDateTime
		{
			get
			{
				DateTime retVar;
				// On a parse failure TryParse leaves DateTime.MinValue, which is returned.
				DateTime.TryParse(m_utcTime, null, System.Globalization.DateTimeStyles.AdjustToUniversal, out retVar);
				return retVar;
			}
		}
		public Dictionary<string, string> value_param_xy { get { return m_param_xy; } }
		public override void ResponseHandler(int value_id, XmlReader reader)
		{
			bool bMoreData = true;
			bool bAlaremReportelementfound = false;
			string ErrorText = null;
			string ErrorNumber = null;
			string utcTime = null;
			Dictionary<string, string> param = null;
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
					// XmlTagName is "error", the element HandleResponse matched on; the parameter
					// map is created here.
					if (reader.Name == XmlTagName)
					{
						bAlaremReportelementfound = true;
						param = new Dictionary<string, string>();
					}
					else if (reader.Name == "error") { }
					else if (reader.Name == "errorNumber")
					{
						ErrorNumber = reader.ReadElementContentAsString();
						// continue skips Read because ReadElementContentAsString has already moved
						// the reader on.
						continue;
					}
					else if (reader.Name == "errorText")
					{
						ErrorText = reader.ReadElementContentAsString();
						continue;
					}
					else if (reader.Name == "utcTime")
					{
						utcTime = reader.ReadElementContentAsString();
						continue;
					}
					else
					{
						// Every other element becomes a map entry by name: <axis>3</axis> adds key
						// "axis" with value "3". A repeated name makes Dictionary.Add throw.
						string name = reader.Name;
						string value = reader.ReadElementContentAsString();
						param.Add(name, value);
						continue;
					}
				}
				bMoreData = reader.Read();
			}
			// Without the error element, nothing is raised.
			if (bAlaremReportelementfound)
			{
				RFIDReaderInterface.RaiseReportEvent(new ReportEventArgs(new AlarmReport(RFIDReaderInterface, ErrorNumber, ErrorText, utcTime, param)));
			}
		}
	}
}
