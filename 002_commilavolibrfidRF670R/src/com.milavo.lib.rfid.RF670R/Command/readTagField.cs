/*
 * Command that asks a read source to read named fields from tags, optionally for one tag ID and
 * with a password, and collects the replies as TagObject entries. ToXmlString writes one
 * tagField/fieldName pair per requested name. ResponseHandler fills a current TagObject and
 * TagField from leaf elements. It appends the field to the tag when its tagField closes and the
 * tag to TagsRead when its tag closes. For a zero resultCode it then raises completion and logs
 * the request, with the password masked, and every tag read.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace com.milavo.lib.rfid.RF670R.Command
{
	public class readTagField : CommandObject
	{
		string m_value_sourceName;
		string m_value_tagID;
		string m_value_password;
		List<string> m_readTagFieldNames;
		/// <summary>
		/// Filled by ResponseHandler and not cleared there, so a second reply appends to the tags
		/// already held.
		/// </summary>
		List<TagObject> m_tagsRead;

		public readTagField(string sourceName, List<string> fieldNames)
			: base(CommandIdentifiers.readTagField, "readTagField")
		{
			m_value_sourceName = sourceName;
			m_readTagFieldNames = fieldNames;
			m_tagsRead = new List<TagObject>();
		}

		public readTagField(string sourceName, string tagID, List<string> fieldNames)
			: base(CommandIdentifiers.readTagField, "readTagField")
		{
			m_value_sourceName = sourceName;
			m_value_tagID = tagID;
			m_readTagFieldNames = fieldNames;
			m_tagsRead = new List<TagObject>();
		}

		public readTagField(string sourceName, string tagID, string password, List<string> fieldNames)
			: base(CommandIdentifiers.readTagField, "readTagField")
		{
			m_value_sourceName = sourceName;
			m_value_tagID = tagID;
			m_value_password = password;
			m_readTagFieldNames = fieldNames;
			m_tagsRead = new List<TagObject>();
		}

		public string value_sourceName { get { return m_value_sourceName; } }
		public string value_tagID { get { return m_value_tagID; } }
		public string value_password { get { return m_value_password; } }
		public List<string> fieldNames { get { return m_readTagFieldNames; } }
		public List<TagObject> TagsRead { get { return m_tagsRead; } }

	    public override string ToXmlString()
	    {
		    StringBuilder retString = new StringBuilder("<frame>\r\t<cmd>\r\t\t<id>");
		    retString.Append(value_id.ToString());
		    retString.Append("</id>\r\t\t<readTagField>\r\t\t\t<sourceName>");
		    retString.Append(m_value_sourceName);
		    retString.Append("</sourceName>\r");
		    // A null tag ID or password leaves its element out of the frame; an empty string still
		    // writes an empty element.
		    if (m_value_tagID != null)
		    {
			    retString.Append("\t\t\t<tagID>");
			    retString.Append(m_value_tagID);
			    retString.Append("</tagID>\r");
		    }
		    if (m_value_password != null)
		    {
			    retString.Append("\t\t\t<password>");
			    retString.Append(m_value_password);
			    retString.Append("</password>\r");
		    }
		    // A null list writes no tagField element; {"a", "b"} writes two, each holding one
		    // fieldName.
		    if (m_readTagFieldNames != null)
		    {
                foreach (string item in m_readTagFieldNames)
                {
                    retString.Append("\t\t\t<tagField>\r");
                    retString.Append("\t\t\t\t<fieldName>");
                    retString.Append(item);
                    retString.Append("</fieldName>\r");
                    retString.Append("\t\t\t</tagField>\r");
                }
		    }
		    retString.Append("\t\t</readTagField>\r\t</cmd>\r</frame>\r");
		    return retString.ToString();
		}

		public override void ResponseHandler(XmlReader reader)
		{
			bool bMoreData = true;
			bool bReadTagFieldElementfound = false;
			bool bResultCodeelementfound = false;
			int result = 0;
			// These working objects are filled by leaf elements and are handed on and replaced
			// only at their closing tag. Values outside a closed tag or tagField therefore never
			// reach TagsRead.
			TagObject tag = new TagObject();
            TagField tagField = new TagField();
			while (bMoreData)
	        {
		        // Leaf elements are consumed whole by ReadElementContentAsString, so the only end
		        // elements seen here close containers such as tag, tagField or frame.
		        if (reader.NodeType == XmlNodeType.EndElement)
		        {
                    if (reader.Name == "frame")
			        {
				        break;
			        }
                    else if (reader.Name == "tag")
                    {
                        // The tag takes its event type and source name from this command, not from
                        // the reply.
                        tag.EventType = TagObject.EventTypes.readTagField;
                        tag.sourceName = m_value_sourceName;
                        m_tagsRead.Add(tag);
                        tag = new TagObject();
                    }
                    else if (reader.Name == "tagField")
                    {
                        // The list is created on the first field, so a tag with no tagField keeps
                        // Fields as TagObject set it.
                        if (tag.Fields == null)
                        {
                            tag.Fields = new List<TagField>();
                        }
                        tag.Fields.Add(tagField);
                        tagField = new TagField();
                    }
		        }
		        else if (reader.NodeType == XmlNodeType.Element)
		        {
			        if (reader.Name == "resultCode")
			        {
				        result = reader.ReadElementContentAsInt();
				        bResultCodeelementfound = true;
				        // continue skips Read because ReadElementContentAsInt has already left the
				        // reader on the next node; the same holds for every leaf branch below.
				        if (result == 0){ continue; }
				        else
				        {
					        // The error handler reads the rest of the frame and raises the error
					        // event, so no tags are added and no completion is raised.
					        ErrorResponseHandler(RFIDReader, reader, CommandName, result, ToXmlString());
					        return;
				        }
			        }
			        else if (reader.Name == XmlTagName)
			        {
				        bReadTagFieldElementfound = true;
			        }
			        else if (reader.Name == "returnValue"){}
                    else if (reader.Name == "tag") { }
                    else if (reader.Name == "tagID")
                    {
                        tag.tagID = reader.ReadElementContentAsString();
                        continue;
                    }
                    else if (reader.Name == "success")
                    {
                        // The comparison ignores case: "true" or "TRUE" give true, and any other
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
                    else if (reader.Name == "tagField") { }
                    else if (reader.Name == "fieldName")
                    {
                        tagField.value_fieldName = reader.ReadElementContentAsString();
                        continue;
                    }
                    else if (reader.Name == "bank")
                    {
                        tagField.value_bankString = reader.ReadElementContentAsString();
                        continue;
                    }
                    else if (reader.Name == "startAddress")
                    {
                        tagField.value_startAddressString = reader.ReadElementContentAsString();
                        continue;
                    }
                    else if (reader.Name == "dataLength")
                    {
                        tagField.value_dataLengthString = reader.ReadElementContentAsString();
                        continue;
                    }
                    else if (reader.Name == "data")
                    {
                        tagField.value_data = reader.ReadElementContentAsString();
                        continue;
                    }
			        else
			        {
				        // Unknown elements are logged and then entered by the Read below, so their
				        // child elements are visited too.
				        Debugger.WriteDebugLine(CommandName + ":Unhandled xml element name=\"" + reader.Name + "\"");
			        }
		        }
		        bMoreData = reader.Read();
	        }
	        if (bReadTagFieldElementfound)
	        {
		        if (bResultCodeelementfound && result == 0)
		        {
			        // Completion is raised before the logging below, so listeners already see
			        // every tag in TagsRead.
			        RFIDReader.RaiseCommandComplete(new CommandCompleteEventArgs(this));
                    string logXml = ToXmlString();
                    if (!string.IsNullOrEmpty(m_value_password))
                    {
                        // Only the logged copy is masked: with password "abc", the line shows
                        // <password>****</password>.
                        logXml = logXml.Replace("<password>" + m_value_password + "</password>", "<password>****</password>");
                    }
                    Debugger.WriteDebugLine(logXml);
                    Debugger.WriteDebugLine("Tags read ...");
                    foreach (TagObject item in m_tagsRead)
                    {
                        Debugger.WriteDebugLine(item.toXmlString());
                    }
		        }
	        }
        }
	}
}
