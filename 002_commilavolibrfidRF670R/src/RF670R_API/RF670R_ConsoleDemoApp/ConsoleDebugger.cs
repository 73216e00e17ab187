/*
 * Writes every kind of debug output (plain lines, errors, sent and received text) to standard
 * output unchanged with Console.WriteLine, with no prefix to tell the kinds apart.
 */
using System;

namespace RF670R_ConsoleDemoApp
{
    public class ConsoleDebugger : com.milavo.lib.rfid.RF670R.DebuggerInterface
    {
        public void WriteDebugLine(string text)
        {
            System.Console.WriteLine(text);
        }

        public void WriteDebugError(string text)
        {
            System.Console.WriteLine(text);
        }

        public void WriteDebugSent(string text)
        {
            System.Console.WriteLine(text);
        }

        public void WriteDebugRecv(string text)
        {
            System.Console.WriteLine(text);
        }
    }
}
