/*
 * Builds a lockTagBank request that sets lock states for the kill password, access password, EPC,
 * TID and user memory areas. The request targets a source, optionally narrowed to one tagID, and
 * the reply's per-tag results are collected. Each area holds an option from its own enum,
 * defaulting to DoNotChange. ToXmlString folds the changed areas into a ten-bit lockAction word
 * and a matching lockMask word, written as binary strings, and adds the password and the optional
 * tagID. ResponseHandler rebuilds the Tags list from the reply's tag elements and raises the
 * completion event only for a zero resultCode.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using com.milavo.lib.rfid.RF670R;

namespace com.milavo.lib.rfid.RF670R.Command
{

    /// <summary> 
    /// <p>Lock tag memory, password-protected or permanently. When specifying memory bank to lock, 
    /// if password parameter is supplied, the bank is locked with the supplied password. 
    /// Otherwise, if Default_Tag_Access_Password parameter of LocalParameters.xml is set previously, 
    /// the bank is locked with the pre-defined password. If otherwise no password is available, 
    /// operation fails. If an action is specified in a bank, please see Lock Payload 
    /// section for more details.</p>
    /// <p>lockTagBank.tags[]</p>
    /// </summary>
    public class lockTagBank : CommandObject
    {
        private string m_value_sourceName;
        private string m_value_tagID;
        private string m_value_password;
        
        /// <summary>
        /// Null until a reply is handled; each ResponseHandler call replaces it with a fresh list.
        /// </summary>
        private List<TagObject> m_tags = null;

        /// <summary>
        /// Bit ranges of each area within the ten-bit lock word: kill bits 9-8, access 7-6, EPC
        /// 5-4, TID 3-2 and user 1-0. They do not overlap, so adding masks together gives the same
        /// result as OR-ing them.
        /// </summary>
        int KillPwdLockOptionsMask = 0x300;
        int AccessPwdLockOptionsMask = 0xC0;
        int EpcMemoryLockOptionsMask = 0x30;
        int TidMemoryLockOptionsMask = 0x0C;
        int UserMemoryLockOptionsMask = 0x03;

        /// <summary>
        /// Every area starts at DoNotChange, so the single-option constructors leave all other
        /// areas out of both the action word and the mask word.
        /// </summary>
        KillPwdLockOptions m_killPwdLockOption = KillPwdLockOptions.DoNotChange;
        AccessPwdLockOptions m_accessPwdLockOption = AccessPwdLockOptions.DoNotChange;
        EpcMemoryLockOptions m_epcMemoryLockOption = EpcMemoryLockOptions.DoNotChange;
        TidMemoryLockOptions m_tidMemoryLockOption = TidMemoryLockOptions.DoNotChange;
        UserMemoryLockOptions m_userMemoryLockOption = UserMemoryLockOptions.DoNotChange;

        /// <summary>
        /// Constructors that take a tagID put a tagID element in the request.
        /// </summary>
        public lockTagBank(string sourceName, string tagID, string password, KillPwdLockOptions killPwdLockOption, AccessPwdLockOptions accessPwdLockOption, EpcMemoryLockOptions epcMemoryLockOption, TidMemoryLockOptions tidMemoryLockOption, UserMemoryLockOptions userMemoryLockOption)
            : base(CommandIdentifiers.lockTagBank, "lockTagBank")
        {
            m_value_sourceName = sourceName;
            m_value_tagID = tagID;
            m_value_password = password;

            m_killPwdLockOption = killPwdLockOption;
            m_accessPwdLockOption = accessPwdLockOption;
            m_epcMemoryLockOption = epcMemoryLockOption;
            m_tidMemoryLockOption = tidMemoryLockOption;
            m_userMemoryLockOption = userMemoryLockOption;
        }
        /// <summary>
        /// Single-option overloads set one area and rely on the field initializers for the rest.
        /// </summary>
        public lockTagBank(string sourceName, string tagID, string password, KillPwdLockOptions killPwdLockOption)
            : base(CommandIdentifiers.lockTagBank, "lockTagBank")
        {
            m_value_sourceName = sourceName;
            m_value_tagID = tagID;
            m_value_password = password;

            m_killPwdLockOption = killPwdLockOption;
        }
        public lockTagBank(string sourceName, string tagID, string password, AccessPwdLockOptions accessPwdLockOption)
            : base(CommandIdentifiers.lockTagBank, "lockTagBank")
        {
            m_value_sourceName = sourceName;
            m_value_tagID = tagID;
            m_value_password = password;

            m_accessPwdLockOption = accessPwdLockOption;
        }
        public lockTagBank(string sourceName, string tagID, string password, EpcMemoryLockOptions epcMemoryLockOption)
            : base(CommandIdentifiers.lockTagBank, "lockTagBank")
        {
            m_value_sourceName = sourceName;
            m_value_tagID = tagID;
            m_value_password = password;

            m_epcMemoryLockOption = epcMemoryLockOption;
        }
        public lockTagBank(string sourceName, string tagID, string password, TidMemoryLockOptions tidMemoryLockOption)
            : base(CommandIdentifiers.lockTagBank, "lockTagBank")
        {
            m_value_sourceName = sourceName;
            m_value_tagID = tagID;
            m_value_password = password;

            m_tidMemoryLockOption = tidMemoryLockOption;
        }
        public lockTagBank(string sourceName, string tagID, string password, UserMemoryLockOptions userMemoryLockOption)
            : base(CommandIdentifiers.lockTagBank, "lockTagBank")
        {
            m_value_sourceName = sourceName;
            m_value_tagID = tagID;
            m_value_password = password;

            m_userMemoryLockOption = userMemoryLockOption;
        }
        /// <summary>
        /// Same as the tagID forms, except m_value_tagID stays null, so the request carries no
        /// tagID element.
        /// </summary>
        public lockTagBank(string sourceName, string password, KillPwdLockOptions killPwdLockOption, AccessPwdLockOptions accessPwdLockOption, EpcMemoryLockOptions epcMemoryLockOption, TidMemoryLockOptions tidMemoryLockOption, UserMemoryLockOptions userMemoryLockOption)
            : base(CommandIdentifiers.lockTagBank, "lockTagBank")
        {
            m_value_sourceName = sourceName;
            m_value_password = password;

            m_killPwdLockOption = killPwdLockOption;
            m_accessPwdLockOption = accessPwdLockOption;
            m_epcMemoryLockOption = epcMemoryLockOption;
            m_tidMemoryLockOption = tidMemoryLockOption;
            m_userMemoryLockOption = userMemoryLockOption;
        }
        public lockTagBank(string sourceName, string password, KillPwdLockOptions killPwdLockOption)
            : base(CommandIdentifiers.lockTagBank, "lockTagBank")
        {
            m_value_sourceName = sourceName;
            m_value_password = password;

            m_killPwdLockOption = killPwdLockOption;
        }
        public lockTagBank(string sourceName, string password, AccessPwdLockOptions accessPwdLockOption)
            : base(CommandIdentifiers.lockTagBank, "lockTagBank")
        {
            m_value_sourceName = sourceName;
            m_value_password = password;

            m_accessPwdLockOption = accessPwdLockOption;
        }
        public lockTagBank(string sourceName, string password, EpcMemoryLockOptions epcMemoryLockOption)
            : base(CommandIdentifiers.lockTagBank, "lockTagBank")
        {
            m_value_sourceName = sourceName;
            m_value_password = password;

            m_epcMemoryLockOption = epcMemoryLockOption;
        }
        public lockTagBank(string sourceName, string password, TidMemoryLockOptions tidMemoryLockOption)
            : base(CommandIdentifiers.lockTagBank, "lockTagBank")
        {
            m_value_sourceName = sourceName;
            m_value_password = password;

            m_tidMemoryLockOption = tidMemoryLockOption;
        }
        public lockTagBank(string sourceName, string password, UserMemoryLockOptions userMemoryLockOption)
            : base(CommandIdentifiers.lockTagBank, "lockTagBank")
        {
            m_value_sourceName = sourceName;
            m_value_password = password;

            m_userMemoryLockOption = userMemoryLockOption;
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

        /// <summary>
        /// Holds the tags parsed from the last reply; it is null before any reply.
        /// </summary>
        public List<TagObject> Tags
        {
            get { return m_tags; }
        }

        /// <summary>
        /// Each option value already sits inside its area's bits. Summing the chosen values
        /// therefore gives the action word, and summing the masks of the same areas gives the mask
        /// word.
        /// </summary>
        public override string ToXmlString()
        {
            int lockActionInt = 0;
            int lockMaskInt = 0;

            // DoNotChange is not one of an area's four lock values and is never added, so that
            // area's action and mask bits stay zero.
            if (m_killPwdLockOption != KillPwdLockOptions.DoNotChange)
            {
                lockActionInt += (int)m_killPwdLockOption;
                lockMaskInt += KillPwdLockOptionsMask;
            }
            if (m_accessPwdLockOption != AccessPwdLockOptions.DoNotChange)
            {
                lockActionInt += (int)m_accessPwdLockOption;
                lockMaskInt += AccessPwdLockOptionsMask;
            }
            if (m_epcMemoryLockOption != EpcMemoryLockOptions.DoNotChange)
            {
                lockActionInt += (int)m_epcMemoryLockOption;
                lockMaskInt += EpcMemoryLockOptionsMask;
            }
            if (m_tidMemoryLockOption != TidMemoryLockOptions.DoNotChange)
            {
                lockActionInt += (int)m_tidMemoryLockOption;
                lockMaskInt += TidMemoryLockOptionsMask;
            }
            if (m_userMemoryLockOption != UserMemoryLockOptions.DoNotChange)
            {
                lockActionInt += (int)m_userMemoryLockOption;
                lockMaskInt += UserMemoryLockOptionsMask;
            }

            // Worked example: EPC WriteWithPassword (0x20) plus user PermanentPreventWrite (0x03)
            // gives action 0x23 = 35, binary "100011". The mask is 0x30 + 0x03 = 0x33 = 51, binary
            // "110011".
            string lockActionString = Convert.ToString(lockActionInt, 2);
            string lockMaskString = Convert.ToString(lockMaskInt, 2);

            // Padding to ten digits keeps the kill bits in front, so the example becomes
            // "0000100011" and "0000110011". With every area at DoNotChange, both words are
            // "0000000000".
            lockActionString = lockActionString.PadLeft(10, '0');
            lockMaskString = lockMaskString.PadLeft(10, '0');


            StringBuilder sb = new StringBuilder(
                "<frame>\r" +
                "\t<cmd>\r" +
                "\t\t<id>"
            );
            sb.Append(this.value_id.ToString());
            sb.Append("</id>\r" +
                "\t\t<lockTagBank>\r" +
                "\t\t\t<sourceName>");
            sb.Append(this.m_value_sourceName);
            sb.Append("</sourceName>\r");
            // The tagID element appears only when a tagID was passed to the constructor.
            if (this.m_value_tagID != null)
            {
                sb.Append("\t\t\t<tagID>");
                sb.Append(this.m_value_tagID);
                sb.Append("</tagID>\r");
            }
            sb.Append("\t\t\t<lockAction>");
            sb.Append(lockActionString);
            sb.Append("</lockAction>\r");
            sb.Append("\t\t\t<lockMask>");
            sb.Append(lockMaskString);
            sb.Append("</lockMask>\r");
            sb.Append("\t\t\t<password>");
            // The password is written as given; a null password appends nothing and leaves the
            // element empty.
            sb.Append(this.m_value_password);
            sb.Append("</password>\r");
            sb.Append("\t\t</lockTagBank>\r" +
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


            // A fresh list is made for each reply; tmpTag collects child elements until its
            // closing tag element.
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
                        // On a closing tag element, the collected tag is stamped with the
                        // lockTagBank event type and this command's source name, then stored. It
                        // is then replaced by a new object so its values do not carry over into
                        // the next tag.
                        tmpTag.EventType = TagObject.EventTypes.lockTagBank;
                        tmpTag.sourceName = this.m_value_sourceName;
                        m_tags.Add(tmpTag); // only one tag expected in response.

                        tmpTag = new TagObject();
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element)
                {

                    if (reader.Name == "resultCode")
                    {
                        // The element is consumed whole, so continue skips the Read at the bottom
                        // of the loop, which would otherwise skip the following node.
                        m_resultCode = reader.ReadElementContentAsInt();
                        b_resultCodeFound = true;
                        if (m_resultCode != 0)
                        {
                            // A nonzero code goes to the error path and returns, so Tags keeps
                            // only what was parsed before it and no completion is raised.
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
                        // Case-insensitive match against "True"; any other text, including an
                        // empty string, gives false.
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
                // Unhandled and container elements fall through to here; Read returning false at
                // the end of input also ends the loop.
                b_continue = reader.Read();
            }
            // Completion requires both the command's element and a zero resultCode; a reply
            // lacking either raises nothing.
            if (b_thisCommandResponseFound)
            {
                if (b_resultCodeFound)
                {
                    if (m_resultCode == 0)
                    {
                        RFIDReader.RaiseCommandComplete(new CommandCompleteEventArgs(this));
                        // For the debug log, the request is re-rendered with the password
                        // element's text replaced by asterisks. With a null or empty password, it
                        // is logged as is.
                        Debugger.WriteDebugLine(String.IsNullOrEmpty(this.m_value_password)
                            ? this.ToXmlString()
                            : this.ToXmlString().Replace("<password>" + this.m_value_password + "</password>", "<password>****</password>"));
                        Debugger.WriteDebugLine("Tags locked ...");
                    }
                }
            }
        }


        /// <summary>
        /// Kill password area values occupy bits 9-8; DoNotChange (0x301) is not one of the four
        /// area values and never reaches the request.
        /// </summary>
        public enum KillPwdLockOptions
        {
            Unlock = 0x0,
            PermanentUnlock = 0x100,
            ReadWriteWithPassword = 0x200,
            PermanentPreventReadWrite = 0x300,
            DoNotChange = 0x301
        }
        /// <summary>
        /// Access password area values occupy bits 7-6, with DoNotChange (0xC1) as the skip marker.
        /// </summary>
        public enum AccessPwdLockOptions
        {
            Unlock = 0x0,
            PermanentUnlock = 0x40,
            ReadWriteWithPassword = 0x80,
            PermanentPreventReadWrite = 0xC0,
            DoNotChange = 0xC1
        }
        /// <summary>
        /// EPC memory area values occupy bits 5-4, with DoNotChange (0x31) as the skip marker.
        /// </summary>
        public enum EpcMemoryLockOptions
        {
            Unlock = 0x0,
            PermanentUnlock = 0x10,
            WriteWithPassword = 0x20,
            PermanentPreventWrite = 0x30,
            DoNotChange = 0x31
        }
        /// <summary>
        /// TID memory area values occupy bits 3-2, with DoNotChange (0x0D) as the skip marker.
        /// </summary>
        public enum TidMemoryLockOptions
        {
            Unlock = 0x0,
            PermanentUnlock = 0x04,
            WriteWithPassword = 0x08,
            PermanentPreventWrite = 0x0C,
            DoNotChange = 0x0D
        }
        /// <summary>
        /// User memory area values occupy bits 1-0; DoNotChange is 0x04, outside those two bits,
        /// and is never added.
        /// </summary>
        public enum UserMemoryLockOptions
        {
            Unlock = 0x0,
            PermanentUnlock = 0x01,
            WriteWithPassword = 0x02,
            PermanentPreventWrite = 0x03,
            DoNotChange = 0x04
        }

    }
}
