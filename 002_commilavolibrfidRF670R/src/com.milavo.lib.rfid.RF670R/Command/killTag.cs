/*
 * Sends a kill request for tags on a named source, optionally limited to one tag id, and collects
 * a TagObject for each tag the reply reports. The request carries the escaped source name,
 * optional tag id and password. ResponseHandler fills one TagObject from the children of each tag
 * element. At that element's closing tag it stamps the object with the kill event type and the
 * source name and appends it to TagsKilled. A zero resultCode with the command element present
 * raises completion on RFIDReader, and then every collected tag is logged.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Text;
using System.Xml;

namespace com.milavo.lib.rfid.RF670R.Command
{

    // killTag
    public class killTag : CommandObject
    {
        private String m_value_sourceName;
        private String m_value_tagID;
        private String m_value_password;

        /// <summary>
        /// Created in each constructor and appended to by ResponseHandler. Nothing in the code
        /// clears it, so handling a second response adds to the same list.
        /// </summary>
        private List<TagObject> m_tagsKilled;

        public killTag(String sourceName, String password)
            : base(CommandIdentifiers.killTag, "killTag")
        {
            m_value_sourceName = sourceName;
            m_value_password = password;
            m_tagsKilled = new List<TagObject>();
        }

        public killTag(String sourceName, String tagID, String password)
            : base(CommandIdentifiers.killTag, "killTag")
        {
            m_value_sourceName = sourceName;
            m_value_tagID = tagID;
            m_value_password = password;
            m_tagsKilled = new List<TagObject>();
        }

        public String value_sourceName
        {
            get { return m_value_sourceName; }
        }

        public String value_tagID
        {
            get { return m_value_tagID; }
        }

        public String value_password
        {
            get { return m_value_password; }
        }

        public List<TagObject> TagsKilled
        {
            get { return m_tagsKilled; }
        }

        public override String ToXmlString()
        {
            StringBuilder _sb = new StringBuilder("<frame>\r" +
                                                "\t<cmd>\r" +
                                                    "\t\t<id>");
            _sb.Append(value_id);
            _sb.Append("</id>\r" +
                        "\t\t<killTag>\r" +
                            "\t\t\t<sourceName>"
                            );
            _sb.Append(SecurityElement.Escape(m_value_sourceName));
            _sb.Append("</sourceName>\r");
            // The tagID element is written only when the three-argument constructor received a
            // non-null id. Otherwise the request names only the source and password.
            if (m_value_tagID != null)
            {
            _sb.Append(
                        "\t\t\t<tagID>"
                        );
            _sb.Append(SecurityElement.Escape(m_value_tagID));
            _sb.Append("</tagID>\r");
            }
            _sb.Append(
                        "\t\t\t<password>");
            _sb.Append(SecurityElement.Escape(m_value_password));
            _sb.Append("</password>\r");

            _sb.Append(
                        "\t\t</killTag>\r" +
                    "\t</cmd>\r" +
                    "</frame>\r");
            return _sb.ToString();
        }

        public override void ResponseHandler(XmlReader reader)
        {/*
<frame>
	<rsp>
		<id>2</id>
		<killTag>
			<returnValue>
				<tag>
					<tagID>[User-defined access password, 0x80bf type user memory]</tagID>
					<success>True</success>
					<utcTime>2001-12-17T09:30:47.0Z</utcTime>
					<antennaName>ID2_1</antennaName>
					<rSSI>35</rSSI>
				</tag>
			</returnValue>
			<resultCode>0</resultCode>
		</killTag>
	</rsp>
</frame>
         */
            bool bContinueLooping = true;
            bool bReturnValueDetected = false;

            bool bReturnResult = false;
            int iResultCode = 0;
            // Collects the fields of the tag being read. It is replaced by a fresh object each
            // time a tag element closes.
            TagObject tag = new TagObject();
            while (bContinueLooping)
            {
                if (reader.NodeType == XmlNodeType.EndElement)
                {
                    if (reader.Name == "frame")
                    {
                        break;
                    }
                    // At the closing tag the current tag is complete. It gets the event type and
                    // the constructor's source name, is stored, and a new object takes its place
                    // for the next tag.
                    if (reader.Name == "tag")
                    {
                        tag.EventType = TagObject.EventTypes.killTag;
                        tag.sourceName = m_value_sourceName;
                        m_tagsKilled.Add(tag);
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
                        // Tag fields are kept as the raw strings from the reply. Each read moves
                        // past its element, so the loop continues without Read.
                        tag.tagID = reader.ReadElementContentAsString();
                        continue;
                    }
                    else if (reader.Name == "success")
                    {
                        // The compare ignores case, so True or TRUE gives true and any other text
                        // gives false.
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

            // Tag elements are not required. A reply with the command element and a resultCode of
            // 0 but no tags still completes, leaving TagsKilled empty.
            if (bReturnValueDetected)
            {
                if (bReturnResult)
                {
                    if (iResultCode == 0)
                    {
                        RFIDReader.RaiseCommandComplete(new CommandCompleteEventArgs(this));
                        Debugger.WriteDebugLine("Tags killed ...");
                        foreach (TagObject t in m_tagsKilled)
                        {
                            Debugger.WriteDebugLine(t.toXmlString());
                        }
                    }
                }
            }

        }
    }
}
