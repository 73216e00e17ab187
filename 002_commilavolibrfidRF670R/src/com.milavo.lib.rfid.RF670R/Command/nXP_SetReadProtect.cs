/*
 * Builds an nXP_SetReadProtect request for a source, optionally narrowed to one tagID and carrying
 * a password, and parses the per-tag results of the reply into Tags. ToXmlString writes
 * sourceName, then tagID only when one was given, then password. ResponseHandler walks the reply
 * until the closing frame element. It gathers tagID, success, utcTime, antennaName and rSSI into a
 * TagObject, which is stored on each closing tag element. The completion event is raised only when
 * the command's element and a zero resultCode were both seen.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.Xml;

namespace com.milavo.lib.rfid.RF670R.Command
{
    /// <summary>
    /// <p>NXP specific memory write instruction, whole or partial EPC memory can be read protected.
    /// Note: NXP Send Block Erase command to clear the EPC memory after read is protected, you may need
    /// to call nXP_SetProtect command to set a new EPC number after this command
    /// executed.</p>
    /// <p>NXP chip: G2iL series </p>
    /// <p>nXP_SetReadProtect.tags[]</p>
    /// </summary>
    public class nXP_SetReadProtect : CommandObject
    {
        private string m_value_sourceName;
        private string m_value_tagID;
        private string m_value_password;

        /// <summary>
        /// Null until a reply is handled; each ResponseHandler call replaces it.
        /// </summary>
        private List<TagObject> m_tags = null;

        public nXP_SetReadProtect(string sourceName, string tagID, string password)
            : base(CommandIdentifiers.nXP_SetReadProtect, "nXP_SetReadProtect")
        {
            m_value_sourceName = sourceName;
            m_value_tagID = tagID;
            m_value_password = password;
        }
        /// <summary>
        /// Without a tagID the field stays null, so the request omits the tagID element.
        /// </summary>
        public nXP_SetReadProtect(string sourceName, string password)
            : base(CommandIdentifiers.nXP_SetReadProtect, "nXP_SetReadProtect")
        {
            m_value_sourceName = sourceName;
            m_value_password = password;
        }
        public string value_sourceName
        {
            get { return m_value_sourceName; }
        }
        public string value_tagID
        {
            get { return m_value_tagID; }
        }
        public string value_password
        {
            get { return m_value_password; }
        }


        public List<TagObject> Tags
        {
            get { return m_tags; }
        }

        public override string ToXmlString()
        {
            StringBuilder sb = new StringBuilder(
                "<frame>\r" +
                "\t<cmd>\r" +
                "\t\t<id>"
            );
            sb.Append(this.value_id.ToString());
            sb.Append("</id>\r" +
                      "\t\t<nXP_SetReadProtect>\r" +
                      "\t\t\t<sourceName>");
            sb.Append(this.m_value_sourceName);
            sb.Append("</sourceName>\r");
            // This null check is what separates the requests built by the two constructors.
            if (this.m_value_tagID != null)
            {
                sb.Append("\t\t\t<tagID>");
                sb.Append(this.m_value_tagID);
                sb.Append("</tagID>\r");
            }
            // The password is written as given; a null password leaves the element empty.
            sb.Append("\t\t\t<password>");
            sb.Append(this.m_value_password);
            sb.Append("</password>\r");
            sb.Append("\t\t</nXP_SetReadProtect>\r" +
                      "\t</cmd>\r" +
                      "</frame>\r");
            return sb.ToString();
        }

        public override void ResponseHandler(XmlReader reader)
        {
            bool b_continue = true;
            bool b_thisCommandResponseFound = false;

            bool b_resultCodeFound = false;

            int m_resultCode = 0;


            // A fresh list is made for each reply; tmpTag gathers child elements until its closing
            // tag element.
            m_tags = new List<TagObject>();
            TagObject tmpTag = new TagObject();

            while (b_continue)
            {
                
                if (reader.NodeType == XmlNodeType.EndElement)
                {
                    if (reader.Name == "frame") // Whole frame found, end of response
                    {
                        break; // all done reading
                    }
                    else if (reader.Name == "tag")
                    {
                        // The finished tag is stamped with this command's event type and source
                        // name, stored, and replaced so that fields do not carry over to the next
                        // tag.
                        tmpTag.EventType = TagObject.EventTypes.nXP_SetReadProtect;
                        tmpTag.sourceName = this.m_value_sourceName;
                        m_tags.Add(tmpTag); // only one tag expected in response.

                        tmpTag = new TagObject();
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element)
                {

                    if (reader.Name == "resultCode")
                    {
                        // The element is consumed whole, so the loop continues without calling
                        // Read, which would skip the next node.
                        m_resultCode = reader.ReadElementContentAsInt();
                        b_resultCodeFound = true;
                        if (m_resultCode != 0)
                        {
                            // A nonzero code goes to the error path and returns before any
                            // completion event.
                            ErrorResponseHandler(RFIDReader, reader, this.CommandName, m_resultCode, ToXmlString());
                            return;
                        }
                        continue;
                    }
                    else if (reader.Name == this.XmlTagName) // returnValue element
                    {
                        b_thisCommandResponseFound = true;
                    }
                    else if (reader.Name == "tag")
                    {
                        //No action, we are waiting for this tag to close.
                    }
                    else if (reader.Name == "returnValue")
                    {
                        //No action, we are waiting for this tag to close to close
                    }
                    else if (reader.Name == "tagID")
                    {
                        tmpTag.tagID = reader.ReadElementContentAsString();
                        continue;
                    }
                    else if (reader.Name == "success")
                    {
                        string strSuccess = reader.ReadElementContentAsString();
                        // Case-insensitive match against "True"; anything else, including an empty
                        // string, gives false.
                        tmpTag.success = (String.Compare(("True"), strSuccess, true) == 0) ? true : false;
                        continue;
                    }
                    else if (reader.Name == "utcTime")
                    {
                        tmpTag.utcTime = reader.ReadElementContentAsString();
                        continue;
                    }
                    else if (reader.Name == "antennaName")
                    {
                        tmpTag.antennaName = reader.ReadElementContentAsString();
                        continue;
                    }
                    else if (reader.Name == "rSSI")
                    {
                        tmpTag.rSSI = reader.ReadElementContentAsString();
                        continue;
                    }
                    else
                    {
                        Debugger.WriteDebugLine(this.CommandName + ":Unhandled xml element name=\"" + reader.Name + "\"");
                    }
                }
                // Read returning false at the end of input ends the loop even without a closing
                // frame element.
                b_continue = reader.Read();
            }
            // A reply missing the command's element or the resultCode raises no event and calls no
            // error path.
            if (b_thisCommandResponseFound)
            {
                if (b_resultCodeFound)
                {
                    if (m_resultCode == 0)
                    {
                        RFIDReader.RaiseCommandComplete(new CommandCompleteEventArgs(this));
                    }
                }
            }
        }
    }

}
