using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using RF670R_Reader;
using Xunit;

namespace RF670R.Tests
{
    public class ConsoleDemoTests
    {
        [Fact]
        public void ConsoleDemoPrintsTheTagsInTheFieldAndDisconnectsOnEnter()
        {
            ReaderDevice device = new ReaderDevice(0, TextWriter.Null);
            device.Start();
            device.Type("tag E200ABC antenna=Antenna01 rssi=58");
            ProcessStartInfo start = new ProcessStartInfo("dotnet",
                "\"" + typeof(RF670R_ConsoleDemoApp.Program).Assembly.Location + "\" 127.0.0.1 " + device.Port);
            start.RedirectStandardInput = true;
            start.RedirectStandardOutput = true;
            StringBuilder output = new StringBuilder();
            ManualResetEventSlim tagLine = new ManualResetEventSlim();
            using (Process demo = Process.Start(start))
            {
                demo.OutputDataReceived += (sender, args) =>
                {
                    lock (output) { output.AppendLine(args.Data); }
                    if (args.Data == "Tag E200ABC Observed antenna=Antenna01 rSSI=58") { tagLine.Set(); }
                };
                demo.BeginOutputReadLine();

                Assert.True(tagLine.Wait(ReaderSession.Timeout));
                // An empty input line is what makes the demo disconnect and exit.
                demo.StandardInput.WriteLine();
                Assert.True(demo.WaitForExit(10000));
                // The call without a timeout also waits until the redirected output has been fully
                // read, so every line has reached the handler before the check below.
                demo.WaitForExit();
                lock (output)
                {
                    Assert.Contains("hostGoodbye in ResponseHandler", output.ToString());
                }
            }
            device.Stop();
        }
    }
}
