// A stand-in for the SIMATIC RF670R reader device (not the device's software): a console program that
// serves the reader's XML-over-TCP interface on 127.0.0.1 and takes typed lines that change what it sees.
using System;
using System.Threading;

namespace RF670R_Reader
{
    public class Program
    {
        public static void Main(string[] args)
        {
            int port = 10001;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port")
                {
                    port = int.Parse(args[i + 1]);
                }
            }

            ReaderDevice device = new ReaderDevice(port, Console.Out);
            device.Start();
            Console.WriteLine("RF670R reader stand-in on 127.0.0.1:" + device.Port);
            Console.WriteLine(ReaderDevice.Usage);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (!device.Type(line))
                {
                    return;
                }
            }
            // no more typed lines: keep serving until the process is ended
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
