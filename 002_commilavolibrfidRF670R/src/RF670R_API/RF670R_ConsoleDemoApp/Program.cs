/*
 * Connects to a reader at the host given as the first argument, and on the port given as the
 * second if there is one. It prints every tag in each tag event report, then disconnects after a
 * line of input. The disconnected event signals a wait handle, so Main can hold the process open
 * until the socket closes.
 */
using System;
using System.Threading;
using com.milavo.lib.rfid.RF670R;
using com.milavo.lib.rfid.RF670R.Report;

namespace RF670R_ConsoleDemoApp
{
    public class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length < 1)
            {
                System.Console.WriteLine("usage: RF670R_ConsoleDemoApp HOST [PORT]");
                return;
            }

            RFID_Reader reader = new RFID_Reader(new ConsoleDebugger());
            if (args.Length > 1)
            {
                // int.Parse throws FormatException on a non-numeric port, and the program ends
                // before any connection is tried.
                reader.PortNumber = int.Parse(args[1]);
            }
            ManualResetEvent disconnected = new ManualResetEvent(false);
            reader.TagEventReportEvent += OnTagEventReport;
            reader.SocketConnectErrorEvent += OnSocketConnectError;
            reader.SocketDisconnectedEvent += (sender, e) => disconnected.Set();
            reader.Connect(args[0]);

            // Enter, or the end of the input, disconnects
            System.Console.ReadLine();
            reader.Disconnect();
            // the receive thread ends with the program: wait for the reader's goodbye reply to close the socket
            if (reader.Connected)
            {
                // The wait ends on the disconnected event or at the timeout, whichever comes
                // first; when Connected is already false there is nothing to wait for.
                disconnected.WaitOne(reader.ConnectTimeout);
            }
        }

        static void OnSocketConnectError(object sender, EventArgs args)
        {
            System.Console.WriteLine("Socket Connect Error");
        }

        static void OnTagEventReport(object sender, ReportEventArgs args)
        {
            // The cast throws InvalidCastException if this event ever carries a report object
            // other than a tagEventReport.
            foreach (TagObjectSource source in ((tagEventReport)args.ReportObject).Sources)
            {
                foreach (TagObject tag in source.Tags)
                {
                    System.Console.WriteLine("Tag " + tag.tagID + " " + tag.eventTypeString + " antenna=" + tag.antennaName + " rSSI=" + tag.rSSI);
                }
            }
        }
    }
}
