/*
 * Builds the getConfigVersion request frame and parses the device's reply into a configuration
 * type and a configuration ID. ToXmlString produces the frame that is sent. ResponseHandler walks
 * the response XML and stores the two values in fields, which value_configType and value_configID
 * expose. The command-complete event is raised on RFIDReader only after a zero resultCode, the
 * response tag and both values have all been seen. A non-zero resultCode goes to
 * ErrorResponseHandler instead.
 */
using System.Xml;

namespace com.milavo.lib.rfid.RF670R.Command {
    /// <summary>
    /// Command object overrides.
    /// </summary>
    public class getConfigVersion : CommandObject {
        public getConfigVersion() : base(CommandIdentifiers.getConfigVersion, "getConfigVersion") {}
        /// <summary>
        /// Both fields stay null until a parsed response contains the matching element.
        /// </summary>
        private string m_configType;
        private string m_configID;

        /// <summary>
        /// Panel's configuration type(USER area or Config. tag). 
        /// </summary>
        public string value_configType {
            get { return m_configType; }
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
            // Every line ends with a carriage return and nesting is shown with tabs; value_id is
            // the only part that changes between instances.
            System.Text.StringBuilder sb = new System.Text.StringBuilder("<frame>\r");
            sb.Append("\t<cmd>\r");
            sb.Append("\t\t<id>");
            sb.Append(value_id.ToString());
            sb.Append("</id>\r");
            sb.Append("\t\t<getConfigVersion/>\r");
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
            bool bConfigTypeFound = false;
            int iResultCode = 0;

            // The loop starts on whatever node the caller left the reader on. It stops at the
            // closing frame tag, or when Read returns false at the end of the stream.
            while (bRead) {
                #region 終了タグ処理
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "frame") {
                    break;
                } else if (reader.NodeType == XmlNodeType.Element) {
                    if (reader.Name == "resultCode") {
                        // ReadElementContentAsInt already moves the reader past the element's end
                        // tag. The continue below skips the Read at the bottom of the loop, which
                        // would otherwise step over the next node.
                        iResultCode = reader.ReadElementContentAsInt();
                        bResultCode = true;
                        if (iResultCode != 0) {
                            // The error path receives a freshly built request text. Returning here
                            // leaves the reader mid-frame, and no completion event is raised.
                            ErrorResponseHandler(RFIDReader, reader, CommandName, iResultCode, ToXmlString());
                            return;
                        }
                        continue;
                        #endregion
                    } else if (reader.Name == "returnValue") {
                        #region 必須タグ処理
                    } else if (reader.Name == XmlTagName) {
                        bResTag = true;
                    } else if (reader.Name == "configID") {
                        bConfigIDFound = true;
                        // As with resultCode, this read has already advanced the reader, so the
                        // loop continues without calling Read.
                        m_configID = reader.ReadElementContentAsString();
                        Debugger.WriteDebugLine(CommandName + ".returnValue.configID=" + m_configID);
                        continue;
                    } else if (reader.Name == "configType") {
                        bConfigTypeFound = true;
                        m_configType = reader.ReadElementContentAsString();
                        Debugger.WriteDebugLine(CommandName + ".returnValue.configType=" + m_configType);
                        continue;
                        #endregion
                    } else {
                        Debugger.WriteDebugLine(CommandName + ":Unhandled xml element name=\"" + reader.Name + "\"");
                    }
                }
                bRead = reader.Read();
            }
            // If any flag is missing, for example in a reply without configType, the method ends
            // silently with no event. A value read earlier stays in its field.
            if (bConfigIDFound && bConfigTypeFound && bResTag && bResultCode && iResultCode == 0) {
                RFIDReader.RaiseCommandComplete(new CommandCompleteEventArgs(this));
            }
        }//end ResponseHandler
    }
}
