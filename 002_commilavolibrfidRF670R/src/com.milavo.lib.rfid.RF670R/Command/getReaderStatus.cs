/*
 * Builds the request frame for the reader-status query and parses the reader's reply into status
 * fields. ToXmlString produces a cmd frame holding only value_id and an empty getReaderStatus
 * element. ResponseHandler walks an XmlReader over the rsp frame and stores readerType,
 * readerMode, mLFB, the hardware and firmware versions and each subversion in private fields,
 * which read-only properties expose. A non-zero resultCode is passed to ErrorResponseHandler and
 * parsing stops there. Otherwise completion is raised on RFIDReader only when every expected
 * element has been seen.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace com.milavo.lib.rfid.RF670R.Command
{
    // getReaderStatus
    public class getReaderStatus : CommandObject
    {
        /*
        <frame>
	        <rsp>
		        <id>2</id>
		        <getReaderStatus>
			        <returnValue>
				        <readerType>SIMATIC_RF670R</readerType>
				        <readerMode>READER_ON_PDI</readerMode>
				        <mLFB>6GT2831-6BC20</mLFB>
				        <hWVersion>1.0</hWVersion>
				        <fWVersion>0.24</fWVersion>
				        <subVersions>
					        <version>V0.65</version>
					        <version>V0.11</version>
					        <version>V0.06</version>
					        <version>V0.42</version>
					        <version>V0.01</version>
				        </subVersions>
			        </returnValue>
			        <resultCode>0</resultCode>
		        </getReaderStatus>
	        </rsp>
        </frame>
         */
        private string m_readerType = null;
        private string m_readerMode = null;
        private string m_mLFB = null;
        private string m_hWVersion = null;
        private string m_fWVersion = null;
        /// <summary>
        /// Filled by ResponseHandler with one entry per version element, in reply order. It is
        /// created empty in the constructor, so value_subVersions returns an empty list rather than
        /// null before any reply.
        /// </summary>
        private List<String> m_subVersions = null;

        public getReaderStatus()
            : base(CommandIdentifiers.getReaderStatus, "getReaderStatus")
        {
            m_subVersions = new List<string>();
        }

        public String value_readerType
        {
            get { return m_readerType; }
        }

        public String value_readerMode
        {
            get { return m_readerMode; }
        }

        public String value_mLFB
        {
            get { return m_mLFB; }
        }

        public String value_hWVersion
        {
            get { return m_hWVersion; }
        }

        public String value_fWVersion
        {
            get { return m_fWVersion; }
        }

        public List<String> value_subVersions
        {
            get { return m_subVersions; }
        }

        // value_subVersionsString- a String formatted list of the subVersions.
        // Each SubVersion in the list is seperated by a comma.
        // It does not have a leading comma, nor a trailing comma.
        public String value_subVersionsString
        {
            get {
                // A comma is appended after every entry and then commas are trimmed from both
                // ends. For V0.65 and V0.11 the builder holds "V0.65,V0.11," and "V0.65,V0.11" is
                // returned. With no entries the result is an empty string.
                StringBuilder _sb = new StringBuilder();
                foreach (String s in m_subVersions)
                {
                    _sb.Append(s);
                    _sb.Append(",");
                }
                return _sb.ToString().Trim(new Char[] { ',' });
            }
        }

        public override String ToXmlString()
        {
            // The frame is fixed apart from the id. Lines are indented with tabs and end in a
            // carriage return alone.
            StringBuilder _sb = new StringBuilder("<frame>\r" +
                                                "\t<cmd>\r" +
                                                    "\t\t<id>");
            _sb.Append(value_id);
            _sb.Append("</id>\r" +
                        "\t\t<getReaderStatus/>\r" +
                    "\t</cmd>\r" +
                    "</frame>\r");
            return _sb.ToString();
        }

        /// <summary>
        /// Consumes the reader from its current node up to the closing frame tag. Each
        /// ReadElementContent call already moves the reader past the element it reads, so those
        /// branches continue the loop without calling Read, which would otherwise skip the
        /// following node. Container elements and unknown names fall through to Read.
        /// </summary>
        public override void ResponseHandler(XmlReader reader)
        {
            bool bContinueLooping = true;
            bool bReturnValueDetected = false;

            bool bReturnResult = false;
            int iResultCode = 0;

            // There is one flag per expected element. All of them, plus the command element and a
            // zero resultCode, must be set before completion is raised.
            bool bReaderTypeDetected        = false;
            bool bReaderModeDetected        = false;
            bool bmLFBDetected              = false;
            bool bHWVersionDetected         = false;
            bool bFWVersionDetected         = false;
            bool bSubVersionDetected        = false;
            bool bVersionDetected           = false;

            while (bContinueLooping)
            {
                // The closing frame tag ends this response, so the loop stops without reading
                // further.
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "frame")
                {
                    break;
                }

                if (reader.NodeType == XmlNodeType.Element)
                {
                        if (reader.Name == "resultCode")
                        {
                                // ReadElementContentAsInt throws if the element text is not an
                                // integer.
                                iResultCode = reader.ReadElementContentAsInt();
                            bReturnResult = true;

                            // A non-zero code goes to ErrorResponseHandler together with the
                            // rebuilt request text, and the method returns at once. No completion
                            // is raised, and the elements after resultCode are left unread.
                            if (iResultCode != 0)
                            {
                                ErrorResponseHandler(RFIDReader, reader, CommandName, iResultCode, ToXmlString());
                                return;
                            }
                            continue;
                        }
                        else if (reader.Name == "returnValue")
                        {
                        }
                        else if (reader.Name == XmlTagName)
                        {
                            // The element whose name equals XmlTagName only marks that the reply
                            // belongs to this command. Its children are handled as the loop
                            // reaches them.
                            bReturnValueDetected = true;
                        } 
                        else if (reader.Name == "readerType")
                        {
                            bReaderTypeDetected = true;
                            m_readerType = reader.ReadElementContentAsString();
                            Debugger.WriteDebugLine(CommandName + ".returnValue.readerType=" + m_readerType);
                            continue;
                        }
                        else if (reader.Name == "readerMode")
                        {
                            bReaderModeDetected = true;
                            m_readerMode = reader.ReadElementContentAsString();
                            Debugger.WriteDebugLine(CommandName + ".returnValue.readerMode=" + m_readerMode);
                            continue;
                        }
                        else if (reader.Name == "mLFB")
                        {
                            bmLFBDetected = true;
                            m_mLFB = reader.ReadElementContentAsString();
                            Debugger.WriteDebugLine(CommandName + ".returnValue.mLFB=" + m_mLFB);
                            continue;
                        }
                        else if (reader.Name == "hWVersion")
                        {
                            bHWVersionDetected = true;
                            m_hWVersion = reader.ReadElementContentAsString();
                            Debugger.WriteDebugLine(CommandName + ".returnValue.hWVersion=" + m_hWVersion);
                            continue;
                        }
                        else if (reader.Name == "fWVersion")
                        {
                            bFWVersionDetected = true;
                            m_fWVersion = reader.ReadElementContentAsString();
                            Debugger.WriteDebugLine(CommandName + ".returnValue.fWVersion=" + m_fWVersion);
                            continue;
                        }
                        else if (reader.Name == "subVersions")
                        {
                            // subVersions only contains the version elements, which the next
                            // branch reads.
                            bSubVersionDetected = true;
                        }
                        else if (reader.Name == "version")
                        {
                            bVersionDetected = true;
                            String version = reader.ReadElementContentAsString();
                            Debugger.WriteDebugLine(CommandName + ".returnValue.version=" + version);
                            // Each version is appended, so two version elements give two list
                            // entries in arrival order.
                            m_subVersions.Add(version);
                            continue;
                        }
                        else
                        {
                            // Unknown elements are only logged, and parsing carries on with the
                            // next node.
                            Debugger.WriteDebugLine(CommandName + ":Unhandled xml element name=\"" + reader.Name + "\"");
                        }
                }
                // Read returns false at the end of input, which also ends the loop.
                bContinueLooping = reader.Read();
            }

            // If any expected element is missing, the method ends with neither a completion event
            // nor an error. For example, a reply without subVersions ends silently.
            if (bReaderTypeDetected)
            {
                if (bReaderModeDetected)
                {
                    if (bmLFBDetected)
                    {
                        if (bFWVersionDetected)
                        {
                            if (bHWVersionDetected)
                            {
                                if (bSubVersionDetected)
                                {
                                    if (bVersionDetected)
                                    {
                                        if (bReturnValueDetected)
                                        {
                                            if (bReturnResult)
                                            {
                                                if (iResultCode == 0)
                                                {
                                                    RFIDReader.RaiseCommandComplete(new CommandCompleteEventArgs(this));
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

        }
    }
}
