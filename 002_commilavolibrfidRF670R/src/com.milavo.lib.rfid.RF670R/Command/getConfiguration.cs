/*
 * Builds the getConfiguration request frame and parses the reply into configuration data and a
 * configuration ID, both kept as strings. ResponseHandler scans the response until the closing
 * frame tag. It records each expected element and raises the command-complete event once a zero
 * resultCode, the response tag, configID and configData have all been found. A non-zero resultCode
 * is handed to ErrorResponseHandler, and parsing stops there.
 */
using System.Xml;

namespace com.milavo.lib.rfid.RF670R.Command {
    /// <summary>
    /// Command object overrides.
    /// </summary>
    public class getConfiguration : CommandObject {
        public getConfiguration() : base(CommandIdentifiers.getConfiguration, "getConfiguration") {}
        /// <summary>
        /// Both fields remain null until a response supplies them. configData is kept as raw
        /// element text.
        /// </summary>
        private string m_configData;
        private string m_configID;

        /// <summary>
        /// Panel's configuration data. 
        /// </summary>
        public string value_configData {
            get { return m_configData; }
        }

        /// <summary>
        ///　Panel's configuration ID. 
        /// </summary>
        public string value_configID {
            get { return m_configID; }
        }

        /// <summary>
        /// 実行コマンドのXML文字列を返す。
        /// </summary>
        /// <returns>実行コマンドのXML文字列を返す。</returns>
        public override string ToXmlString() {
            // The request carries no parameters, only the command id and an empty getConfiguration
            // element.
            System.Text.StringBuilder sb = new System.Text.StringBuilder("<frame>\r");
            sb.Append("\t<cmd>\r");
            sb.Append("\t\t<id>");
            sb.Append(value_id.ToString());
            sb.Append("</id>\r");
            sb.Append("\t\t<getConfiguration/>\r");
            sb.Append("\t</cmd>\r");
            sb.Append("</frame>\r");
            return sb.ToString();
        }

        /// <summary>
        /// レスポンスのXMLストリームを解析して返す。
        /// </summary>
        /// <param name="reader">レスポンスのXMLストリーム</param>
        public override void ResponseHandler(System.Xml.XmlReader reader) {
            bool bRead = true;
            bool bResTag = false;
            bool bResultCode = false;
            bool bConfigIDFound = false;
            bool bConfigDataFound = false;
            int iResultCode = 0;

            while (bRead) {
                #region 終了タグ処理
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "frame") {
                    break;
                } else if (reader.NodeType == XmlNodeType.Element) {
                    if (reader.Name == "resultCode") {
                        // Reading the element content leaves the reader past its end tag, so
                        // continue avoids an extra Read that would skip a node.
                        iResultCode = reader.ReadElementContentAsInt();
                        bResultCode = true;
                        if (iResultCode != 0) {
                            // Error path: the regenerated request text is passed along, and the
                            // method returns before the frame end is reached.
                            ErrorResponseHandler(RFIDReader, reader, CommandName, iResultCode, ToXmlString());
                            return;
                        }
                        continue;
                        #endregion
                    } else if (reader.Name == XmlTagName) {
                        // The response tag itself has no content to read, so parsing steps into
                        // its children with a normal Read. The empty returnValue branch below does
                        // the same.
                        bResTag = true;
                    } else if (reader.Name == "returnValue") {
                    } else if (reader.Name == "configID") {
                        bConfigIDFound = true;
                        m_configID = reader.ReadElementContentAsString();
                        continue;
                    } else if (reader.Name == "configData") {
                        bConfigDataFound = true;
                        // If configData contains child markup, ReadElementContentAsString throws
                        // an XmlException rather than returning text.
                        m_configData = reader.ReadElementContentAsString();
                        continue;
                    } else {
                        Debugger.WriteDebugLine(CommandName + ":Unhandled xml element name=\"" + reader.Name + "\"");
                    }
                }
                bRead = reader.Read();
            }
            // A reply that lacks either value ends the method without raising any event.
            if (bConfigIDFound && bConfigDataFound && bResTag && bResultCode && iResultCode == 0) {
                RFIDReader.RaiseCommandComplete(new CommandCompleteEventArgs(this));
            }
        }//end ResponseHandler
    }
}
