/*
 * Sends a reset-read-protect request for a source with a password and gathers the tags reported in
 * the reply. The request holds only the escaped source name and password. Each call to
 * ResponseHandler creates a new tag list. It builds a TagObject from each tag element's children
 * and stores it when the tag closes, stamped with the reset event type and the source name.
 * Completion is raised on RFIDReader when the command element was seen and resultCode is zero. A
 * non-zero code goes to ErrorResponseHandler instead.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Text;
using System.Xml;

namespace com.milavo.lib.rfid.RF670R.Command
{
    // nXP_ResetReadProtect
    public class nXP_ResetReadProtect : CommandObject
    {
        private String m_value_sourceName;
        private String m_value_password;

        /// <summary>
        /// The constructor does not create this list, so Tags returns null until ResponseHandler
        /// has run.
        /// </summary>
        private List<TagObject> m_tags;

        public nXP_ResetReadProtect(String sourceName, String password)
            : base(CommandIdentifiers.nXP_ResetReadProtect, "nXP_ResetReadProtect")
        {
            m_value_sourceName = sourceName;
            m_value_password = password;
        }

        public String value_sourceName
        {
            get { return m_value_sourceName; }
        }

        public String value_password
        {
            get { return m_value_password; }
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
                        "\t\t<nXP_ResetReadProtect>\r" +
                            "\t\t\t<sourceName>");
            _sb.Append(SecurityElement.Escape(m_value_sourceName));
            _sb.Append("</sourceName>\r");
            _sb.Append(
                        "\t\t\t<password>");
            _sb.Append(SecurityElement.Escape(m_value_password));
            _sb.Append("</password>\r");

            _sb.Append(
                        "\t\t</nXP_ResetReadProtect>\r" +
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
            // A new list is made per response, so Tags reflects only the latest reply.
            m_tags = new List<TagObject>();
            TagObject tag = new TagObject();
            while (bContinueLooping)
            {
                if (reader.NodeType == XmlNodeType.EndElement)
                {
                    if (reader.Name == "frame")
                    {
                        break;
                    }
                    // A closing tag element ends one tag. It is given the event type and source
                    // name, stored, and replaced by a new TagObject for the next tag.
                    if (reader.Name == "tag")
                    {
                        tag.EventType = TagObject.EventTypes.nXP_ResetReadProtect;
                        tag.sourceName = this.m_value_sourceName;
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

                        // A non-zero code stops parsing and goes to ErrorResponseHandler with the
                        // rebuilt request. Tags then holds only the tags that closed before
                        // resultCode was read.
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
                        // The compare ignores case, so True in any casing gives true and any other
                        // text gives false.
                        tag.success = (String.Compare("True", reader.ReadElementContentAsString(), true) == 0 ? true : false);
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

            // With no tag elements, completion is still raised and Tags is an empty list.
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
