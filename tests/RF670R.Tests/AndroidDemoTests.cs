using System;
using System.IO;
using System.Threading;
using Android.App;
using com.milavo.android.app.RF670R_Demo;
using RF670R_Reader;
using Xunit;

namespace RF670R.Tests
{
    public class AndroidDemoTests
    {
        [Fact]
        public void DemoConnectsToThePreferredAddressAndShowsTheReadersTags()
        {
            // the demo connects to the library's default port
            ReaderDevice device = new ReaderDevice(10001, TextWriter.Null);
            device.Start();
            device.Type("tag E200ABC rssi=58 batch=4C6F7431");
            StringWriter output = new StringWriter();
            AndroidHost host = new AndroidHost(output);
            host.Start(typeof(ActivityMain).Assembly);

            // These four steps must run in this order: the address preference has to be stored
            // before the connect click reads it, and the back action returns to the main activity
            // so its button can be found.
            host.Type("menu menu_preferences");
            host.Type("set IP_Address_Pref 127.0.0.1");
            host.Type("back");
            host.Type("click btnConnectDisconnect");
            // Connecting and reading tags finish on other threads, so the screen is polled until
            // the tag shows in the colour for a connected read.
            string screen = Show(host, output, "E200ABC (DarkGreen)");
            Assert.Contains("Connected: configID 0, configType USER", screen);
            string row = Array.Find(screen.Split('\n'), line => line.StartsWith("Observed | Readpoint_1 |"));
            Assert.Equal(new string[] { "", "Antenna01", "58" }, row.TrimEnd().Split(" | ")[3..]);
            Assert.Contains("batch = 'Lot1'", screen);

            host.Type("click btnConnectDisconnect");
            screen = Show(host, output, "Disconnected");
            Assert.DoesNotContain("E200ABC", screen);
            host.Type("quit");
            device.Stop();
        }

        /// <summary>
        /// The screen once it shows the text
        /// </summary>
        static string Show(AndroidHost host, StringWriter output, string text)
        {
            // Polls up to 100 times, 100 ms apart, so it gives up after about 10 seconds.
            for (int i = 0; i < 100; i++)
            {
                // Keeps only the output written by this show action, so text from earlier screens
                // cannot satisfy the check.
                int start = output.GetStringBuilder().Length;
                host.Type("show");
                string screen = output.ToString().Substring(start);
                if (screen.Contains(text))
                {
                    return screen;
                }
                Thread.Sleep(100);
            }
            throw new TimeoutException("the screen never showed " + text);
        }
    }
}
