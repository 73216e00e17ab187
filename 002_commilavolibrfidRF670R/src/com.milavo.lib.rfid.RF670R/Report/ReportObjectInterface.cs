/*
 * Report contract: a ReportName plus HandleResponse, with the same signature that command objects
 * use.
 */
using System.Xml;

namespace com.milavo.lib.rfid.RF670R.Report
{
    public interface ReportObjectInterface
    {
        string ReportName { get; }
        bool HandleResponse(int value_id, XmlReader reader);
    }
}
