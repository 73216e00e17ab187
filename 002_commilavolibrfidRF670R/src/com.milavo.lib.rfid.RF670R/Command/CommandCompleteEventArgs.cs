/*
 * Event data carrying a finished command to completion listeners. Every property except
 * CommandObject reads straight through to the wrapped command, so building it with a null command
 * makes those properties throw on first access.
 */
using System;


namespace com.milavo.lib.rfid.RF670R.Command
{
    public class CommandCompleteEventArgs : EventArgs
    {
        private CommandObject m_CommandObject;

        public CommandCompleteEventArgs(CommandObject commandObject)
        {
            m_CommandObject = commandObject;
        }

        public CommandObject CommandObject
        {
            get { return m_CommandObject; }
        }

        public int value_id
        {
            get { return m_CommandObject.value_id; }
        }

        public CommandIdentifiers CommandIdentifier
        {
            get { return CommandObject.CommandIdentifier; }
        }

        public string CommandName
        {
            get { return m_CommandObject.CommandName; }
        }
    }
}
