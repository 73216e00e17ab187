/*
 * Represents a command that drives four output ports. The port states come either from a string or
 * from four IoStateCommands values and are kept in an array. ToXmlString turns that array back
 * into outValue text through CreateOutValueString each time it is called, so the frame reflects
 * the array's contents at that moment. ResponseHandler expects only a resultCode and the response
 * tag. A zero code with the tag present raises the command-complete event; a non-zero code goes to
 * ErrorResponseHandler.
 */
using System.Xml;

namespace com.milavo.lib.rfid.RF670R.Command {
    /// <summary>
    /// CommandObject stuff.
    /// </summary>
    public class setIO : CommandObject {
        /// <summary>
        /// Entries 0 to 3 correspond to Outport00 to Outport03.
        /// </summary>
        private IoStateCommands[] m_outValueArray;
        #region 属性
        /// <summary>
        /// コマンドの出力値をセット。
        /// </summary>
        /// <param name="outValue">1ポート毎：H(1)、L（0）で4つのポートに対して設定する。</param>
        public setIO(string outValue) : base(CommandIdentifiers.setIO, "setIO") {
            // The length of the array depends on the conversion helper. The four port properties
            // throw IndexOutOfRangeException if it holds fewer than four entries.
            m_outValueArray = CreateIoStatecommandsArrayFromString(outValue);
        }

        /// <summary>
        /// コマンドの出力値をセット。
        /// </summary>
        /// <param name="Outport00">Port00出力値(H:1, L:0)</param>
        /// <param name="Outport01">Port01出力値(H:1, L:0)</param>
        /// <param name="Outport02">Port02出力値(H:1, L:0)</param>
        /// <param name="Outport03">Port03出力値(H:1, L:0)</param>
        public setIO(IoStateCommands Outport00, IoStateCommands Outport01, IoStateCommands Outport02, IoStateCommands Outport03) : base(CommandIdentifiers.setIO, "setIO") {
            // Arguments are stored in port order, so the array always has exactly four entries
            // here.
            m_outValueArray = new IoStateCommands[] { Outport00, Outport01, Outport02, Outport03 };
        }

        /// <summary>
        /// コマンドの出力値を取得。
        /// </summary>
        public string value_outValue {
            get { return CreateOutValueString(m_outValueArray); }
        }

        /// <summary>
        /// 全ポートへの出力値を取得。
        /// </summary>
        public IoStateCommands[] value_outValues {
            // This returns the stored array itself rather than a copy. If a caller changes its
            // elements, later ToXmlString calls send the changed outValue.
            get { return m_outValueArray; }
        }

        public IoStateCommands Outport00 {
            get { return m_outValueArray[0]; }
        }
        public IoStateCommands Outport01 {
            get { return m_outValueArray[1]; }
        }
        public IoStateCommands Outport02 {
            get { return m_outValueArray[2]; }
        }
        public IoStateCommands Outport03 {
            get { return m_outValueArray[3]; }
        }
        #endregion
        /// <summary>
        /// 実行コマンドのXML文字列を返す。
        /// </summary>
        /// <returns>実行コマンドのXML文字列を返す。</returns>
        public override string ToXmlString() {
            System.Text.StringBuilder sb = new System.Text.StringBuilder("<frame>\r\t<cmd>\r\t\t<id>");
            sb.Append(value_id.ToString());
            // The outValue text is rebuilt from the array on every call, including the call made
            // when reporting an error.
            sb.Append("</id>\r\t\t<setIO>\r\t\t\t<outValue>");
            sb.Append(value_outValue);
            sb.Append("</outValue>\r\t\t</setIO>\r\t</cmd>\r</frame>\r");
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
            int iResultCode = 0;

            while (bRead) {
                #region 終了タグ処理
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "frame") {
                    break;
                } else if (reader.NodeType == XmlNodeType.Element) {
                    if (reader.Name == "resultCode") {
                        // Reading the content advances the reader past the end tag, hence the
                        // continue that skips the Read at the loop's end.
                        iResultCode = reader.ReadElementContentAsInt();
                        bResultCode = true;
                        if (iResultCode != 0) {
                            // On failure the method returns before reaching the closing frame tag,
                            // and no completion event is raised.
                            ErrorResponseHandler(RFIDReader, reader, CommandName, iResultCode, ToXmlString());
                            return;
                        }
                        continue;
                        #endregion
                    } else if (reader.Name == XmlTagName) {
                        bResTag = true;
                    } else {
                        // Any element other than resultCode and the response tag is only logged,
                        // and the scan moves on.
                        Debugger.WriteDebugLine(CommandName + ":Unhandled xml element name=\"" + reader.Name + "\"");
                    }
                }
                bRead = reader.Read();
            }
            // setIO has no return values to check, so success needs only the response tag and a
            // zero result code.
            if (bResTag && bResultCode && iResultCode == 0) {
                RFIDReader.RaiseCommandComplete(new CommandCompleteEventArgs(this));
            }
        }//end ResponseHandler
    }

}
