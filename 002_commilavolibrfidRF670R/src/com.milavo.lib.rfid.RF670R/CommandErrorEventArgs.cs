/*
 * Event data for a failed command, carrying the handler whose fields describe the error.
 */
using System;

namespace com.milavo.lib.rfid.RF670R
{
	public class CommandErrorEventArgs : EventArgs
	{
		CommandErrorHandler m_errorObject;
		public CommandErrorEventArgs(CommandErrorHandler errorObject)
		{
			m_errorObject = errorObject;
		}
		public CommandErrorHandler CommandErrorObject { get { return m_errorObject; } }
	}
}
