using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using com.milavo.lib.rfid.RF670R;
using com.milavo.lib.rfid.RF670R.Command;
using Xunit;

namespace RF670R.Tests
{
    public class ConnectionTests
    {
        [Fact]
        public void ConnectGreetsTheReaderReadsItsStatusAndStartsIt()
        {
            // The session is made with false and the test connects itself, so it can watch the
            // replies that connecting triggers.
            using (ReaderSession session = new ReaderSession(false))
            {
                ManualResetEventSlim connected = new ManualResetEventSlim();
                session.Reader.SocketConnectedEvent += (sender, args) => connected.Set();

                session.Reader.Connect("127.0.0.1");

                hostGreetings greetings = (hostGreetings)session.WaitFor(CommandIdentifiers.hostGreetings);
                Assert.Equal("0", greetings.value_configID);
                Assert.Equal("USER", greetings.value_configType);
                getReaderStatus status = (getReaderStatus)session.WaitFor(CommandIdentifiers.getReaderStatus);
                Assert.Equal("SIMATIC_RF670R", status.value_readerType);
                Assert.Equal("Stop", status.value_readerMode);
                Assert.Equal("6GT2811-6AA10", status.value_mLFB);
                Assert.Equal("V2.0,V1.1", status.value_subVersionsString);
                // startReader is waited for only after the greeting and status, which is the order
                // these replies come in.
                session.WaitFor(CommandIdentifiers.startReader);
                Assert.True(connected.IsSet);
                Assert.True(session.Reader.Connected);
            }
        }

        [Fact]
        public void ConnectWhereNothingListensRaisesConnectError()
        {
            // Binding to port 0 makes the system pick a free port; stopping the listener straight
            // away leaves that port with nothing listening.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            RFID_Reader reader = new RFID_Reader();
            reader.PortNumber = port;
            // With a one-second connect timeout, the error is expected well within the session
            // timeout.
            reader.ConnectTimeout = 1000;
            ManualResetEventSlim error = new ManualResetEventSlim();
            reader.SocketConnectErrorEvent += (sender, args) => error.Set();

            reader.Connect("127.0.0.1");

            Assert.True(error.Wait(ReaderSession.Timeout));
            Assert.False(reader.Connected);

            // a retry connects, and the failed attempt's timer no longer ticks
            using (ReaderSession session = new ReaderSession(false))
            {
                int connecting = 0;
                ManualResetEventSlim connected = new ManualResetEventSlim();
                reader.PortNumber = session.Device.Port;
                reader.SocketConnectingEvent += (sender, args) => Interlocked.Increment(ref connecting);
                reader.SocketConnectedEvent += (sender, args) => connected.Set();
                reader.Connect("127.0.0.1");

                Assert.True(connected.Wait(ReaderSession.Timeout));
                // The connecting events are counted after a 300 ms settle and again 500 ms later;
                // an equal count shows that no leftover timer from the failed attempt starts
                // another connect.
                Thread.Sleep(300);
                int connectingOnceConnected = connecting;
                Thread.Sleep(500);
                Assert.Equal(connectingOnceConnected, connecting);
                reader.ShutdownSocket();
            }
        }

        [Fact]
        public void DisconnectSaysGoodbyeAndClosesTheSocket()
        {
            using (ReaderSession session = new ReaderSession())
            {
                session.Reader.Disconnect();

                session.WaitFor(CommandIdentifiers.hostGoodbye);
                Assert.True(session.Disconnected.Wait(ReaderSession.Timeout));
                Assert.False(session.Reader.Connected);
            }

            // without the goodbye it closes the socket itself
            using (ReaderSession session = new ReaderSession())
            {
                // With the goodbye turned off, Disconnect has to close the socket on its own,
                // without waiting for a hostGoodbye reply.
                session.Reader.HostGoodbyeBeforeDisconnect = false;
                session.Reader.Disconnect();

                Assert.True(session.Disconnected.Wait(ReaderSession.Timeout));
                Assert.False(session.Reader.Connected);
            }
        }

        [Fact]
        public void ReaderDroppingTheConnectionMidFrameClosesTheSocket()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            RFID_Reader reader = new RFID_Reader();
            reader.PortNumber = ((IPEndPoint)listener.LocalEndpoint).Port;
            ManualResetEventSlim disconnected = new ManualResetEventSlim();
            reader.SocketDisconnectedEvent += (sender, args) => disconnected.Set();
            reader.Connect("127.0.0.1");

            using (TcpClient device = listener.AcceptTcpClient())
            {
                // The fake device sends the start of a frame and then closes, so the reader meets
                // the end of the stream in the middle of a message.
                byte[] partialFrame = Encoding.ASCII.GetBytes("<frame><rep");
                device.GetStream().Write(partialFrame, 0, partialFrame.Length);
            }

            Assert.True(disconnected.Wait(ReaderSession.Timeout));
            Assert.False(reader.Connected);
            listener.Stop();
        }

        [Fact]
        public void HeartBeatCompletesByItselfAfterItsPeriod()
        {
            using (ReaderSession session = new ReaderSession())
            {
                Stopwatch watch = Stopwatch.StartNew();
                ManualResetEventSlim beat = new ManualResetEventSlim();
                session.Reader.heartBeatCommandCompleteEvent += (sender, args) => beat.Set();

                // The heartbeat's completion event is expected between 26 and 40 seconds after the
                // session is up, and never before 26.
                Assert.True(beat.Wait(TimeSpan.FromSeconds(40)));
                Assert.InRange(watch.Elapsed.TotalSeconds, 26, 40);
            }
        }

        [Fact]
        public void ResetReaderCompletesAndClosesTheConnection()
        {
            using (ReaderSession session = new ReaderSession())
            {
                session.Run(new resetReader());

                Assert.True(session.Disconnected.Wait(ReaderSession.Timeout));
                Assert.False(session.Reader.Connected);
            }
        }
    }
}
