/*
 * Writes fields to tags and is the base of writeTagMemory. The public constructor turns each
 * WriteTagFieldName into XML at once. The protected one takes a command id, an element name and
 * ready-made fields XML, so one ToXmlString and one ResponseHandler serve both commands. The
 * request wraps sourceName, an optional tagID and password, and the fields in an element named by
 * XmlTagName. ResponseHandler builds a TagObject per reply tag, gives it the request's sourceName
 * and adds it to Tags. Command-complete needs a zero resultCode and the command's own element.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace com.milavo.lib.rfid.RF670R.Command
{

    // writeTagField
    public class writeTagField : CommandObject
    {
        private String m_value_sourceName;
        private String m_value_tagID;
        private String m_value_password;
        /// <summary>
        /// Serialized once, in the constructor, so changing the field objects afterwards does not
        /// change the request.
        /// </summary>
        private String m_fieldsXml;

        private List<TagObject> m_tags;

        /// <summary>
        /// A null fields list throws NullReferenceException here; an empty list gives an empty
        /// string and a request with no fields.
        /// </summary>
        public writeTagField(String sourceName, String tagID, String password, List<WriteTagFieldName> fields)
            : this(CommandIdentifiers.writeTagField, "writeTagField", sourceName, tagID, password, String.Concat(fields.ConvertAll(f => f.ToXmlString())))
        {
        }

        /// <summary>
        /// For writeTagMemory, whose request and reply differ only in its fields
        /// </summary>
        protected writeTagField(CommandIdentifiers commandIdentifier, String xmlTagName, String sourceName, String tagID, String password, String fieldsXml)
            : base(commandIdentifier, xmlTagName)
        {
            m_value_sourceName = sourceName;
            m_value_tagID = tagID;
            m_value_password = password;
            m_fieldsXml = fieldsXml;
            m_tags = new List<TagObject>();
        }

        public List<TagObject> Tags
        {
            get { return m_tags; }
        }

        public override String ToXmlString()
        {
            StringBuilder _sb = new StringBuilder("<frame>\r" +
                                                "\t<cmd>\r" +
                                                    "\t\t<id>");
            _sb.Append(value_id);
            _sb.Append("</id>\r" +
                        "\t\t<" + XmlTagName + ">\r" +
                            "\t\t\t<sourceName>"
                            );
            // tagID and password are left out when null, but sourceName is always written, as an
            // empty element when it is null.
            _sb.Append(m_value_sourceName);
            _sb.Append("</sourceName>\r");
            if (m_value_tagID != null)
            {
                _sb.Append("\t\t\t<tagID>");
                _sb.Append(m_value_tagID);
                _sb.Append("</tagID>\r");
            }
            if (m_value_password != null)
            {
                _sb.Append("\t\t\t<password>");
                _sb.Append(m_value_password);
                _sb.Append("</password>\r");
            }
            _sb.Append(m_fieldsXml);
            _sb.Append(
                        "\t\t</" + XmlTagName + ">\r" +
                    "\t</cmd>\r" +
                    "</frame>\r");
            return _sb.ToString();
        }

        public override void ResponseHandler(XmlReader reader)
        {
            bool bContinueLooping = true;
            bool bReturnValueDetected = false;

            bool bReturnResult = false;
            int iResultCode = 0;
            // Filled by the child elements and swapped for a new object on each </tag>.
            TagObject tag = new TagObject();
            while (bContinueLooping)
            {
                if (reader.NodeType == XmlNodeType.EndElement)
                {
                    if (reader.Name == "frame")
                    {
                        break;
                    }
                    if (reader.Name == "tag")
                    {
                        // sourceName is not parsed from the reply; a sourceName element there
                        // would only be logged as unhandled.
                        tag.sourceName = m_value_sourceName;
                        m_tags.Add(tag);
                        tag = new TagObject();
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == "resultCode")
                    {
                        iResultCode = reader.ReadElementContentAsInt();
                        bReturnResult = true;

                        if (iResultCode != 0)
                        {
                            ErrorResponseHandler(RFIDReader, reader, CommandName, iResultCode, ToXmlString());
                            return;
                        }
                        continue;
                    }
                    else if (reader.Name == XmlTagName)
                    {
                        bReturnValueDetected = true;
                    }
                    else if (reader.Name == "tag")
                    {
                    }
                    else if (reader.Name == "returnValue")
                    {
                    }
                    else if (reader.Name == "tagID")
                    {
                        tag.tagID = reader.ReadElementContentAsString();
                        continue;
                    }
                    else if (reader.Name == "success")
                    {
                        // The compare ignores case: "True" or "true" gives true, and any other
                        // text gives false.
                        tag.success = (String.Compare("True", reader.ReadElementContentAsString(), true) == 0);
                        continue;
                    }
                    else if (reader.Name == "utcTime")
                    {
                        tag.utcTime = reader.ReadElementContentAsString();
                        continue;
                    }
                    else if (reader.Name == "antennaName")
                    {
                        tag.antennaName = reader.ReadElementContentAsString();
                        continue;
                    }
                    else if (reader.Name == "rSSI")
                    {
                        tag.rSSI = reader.ReadElementContentAsString();
                        continue;
                    }
                    else
                    {
                        Debugger.WriteDebugLine(CommandName + ":Unhandled xml element name=\"" + reader.Name + "\"");
                    }

                }
                bContinueLooping = reader.Read();
            }

            // A missing resultCode or a missing command element ends the handler without any
            // event, so a caller waiting for completion hears nothing.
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
