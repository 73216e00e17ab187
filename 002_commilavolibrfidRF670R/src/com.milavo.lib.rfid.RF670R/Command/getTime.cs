/*
 * Asks the reader for its clock. ToXmlString builds a frame holding the command id and an empty
 * getTime element. ResponseHandler walks the reply node by node up to the closing frame and keeps
 * the utcTime text. A nonzero resultCode is handed to ErrorResponseHandler and parsing stops
 * there. Command-complete is raised only when the reply held the getTime element, a zero
 * resultCode and a utcTime.
 */
using System.Xml;

namespace com.milavo.lib.rfid.RF670R.Command {
    /// <summary>
    /// Command object overrides.
    /// </summary>
    public class getTime : CommandObject {
        public getTime() : base(CommandIdentifiers.getTime, "getTime") {}
        /// <summary>
        /// Null until a reply with utcTime has been parsed; the reader's text is stored without
        /// parsing it into a DateTime.
        /// </summary>
        private string m_utcTime;

        /// <summary>
        /// Reader's time, formatted according to ISO 8601 standard.
        /// </summary>
        public string value_utcTime {
            get { return m_utcTime; }
        }

        /// <summary>
        /// 実行コマンドのXML文字列を返す。
        /// </summary>
        /// <returns>実行コマンドのXML文字列を返す。</returns>
        public override string ToXmlString() {
            // For id 7 this gives the lines <frame>, <cmd>, <id>7</id>, <getTime/>, </cmd> and
            // </frame>, indented with tabs and each ended by a bare \r.
            System.Text.StringBuilder sb = new System.Text.StringBuilder("<frame>\r");
            sb.Append("\t<cmd>\r");
            sb.Append("\t\t<id>");
            sb.Append(value_id.ToString());
            sb.Append("</id>\r");
            sb.Append("\t\t<getTime/>\r");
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
            bool bUtcTimeFound = false;
            int iResultCode = 0;

            // Branches that call ReadElementContent... have already moved the reader past their
            // element, so they use continue and skip the Read below; reading again would step over
            // the node that follows.
            while (bRead) {
                #region 終了タグ処理
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "frame") {
                    break;
                } else if (reader.NodeType == XmlNodeType.Element) {
                    if (reader.Name == "resultCode") {
                        iResultCode = reader.ReadElementContentAsInt();
                        bResultCode = true;
                        if (iResultCode != 0) {
                            // The reader, now just past resultCode, goes to ErrorResponseHandler
                            // together with the request XML, and no command-complete is raised.
                            ErrorResponseHandler(RFIDReader, reader, CommandName, iResultCode, ToXmlString());
                            return;
                        }
                        continue;
                        #endregion
                    } else if (reader.Name == "returnValue") {
                        #region 必須タグ処理
                    } else if (reader.Name == XmlTagName) {
                        bResTag = true;
                    } else if (reader.Name == "utcTime") {
                        bUtcTimeFound = true;
                        m_utcTime = reader.ReadElementContentAsString();
                        Debugger.WriteDebugLine(CommandName + ".returnValue.utcTime=" + m_utcTime);
                        continue;
                        #endregion
                    } else {
                        Debugger.WriteDebugLine(CommandName + ":Unhandled xml element name=\"" + reader.Name + "\"");
                    }
                }
                bRead = reader.Read();
            }
            // A reply that ends without utcTime or without the getTime element produces neither
            // command-complete nor an error call.
            if (bUtcTimeFound && bResTag && bResultCode && iResultCode == 0) {
                RFIDReader.RaiseCommandComplete(new CommandCompleteEventArgs(this));
            }
        }//end ResponseHandler
    }
}
