using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;

using com.milavo.lib.rfid.RF670R.Command;
using com.milavo.lib.rfid.RF670R.Report;

namespace com.milavo.lib.rfid.RF670R
{
    /// <summary>
    /// RFID_Reader Object, conains an instance of DebuggerInterface, XmlTcpClient
    /// and various other objects and data members.  The class also indirectly
    /// rasies events
    /// </summary>
    public class RFID_Reader : RFID_ReaderInterface
    {
        #region fields

        /// <summary>
        /// The interval at which heartbeat pulses are sent if
        /// heartbeat is enabled
        /// </summary>
        private uint m_heartbeatPeriod = 28000; // 28 seconds

        /// <summary>
        /// The heartbeat timer
        /// </summary>
        private System.Threading.Timer m_HeartbeatTimer;

        /// <summary>
        /// The dot net tcp client.
        /// All the network traffic operations are delegated to this object
        /// </summary>
        private XmlTcpClient m_tcpClient = null;

        /// <summary>
        /// Local class' id representation of the connected RFID reader device
        /// Device does not identify itself.
        /// </summary>
        private String m_IpAddress;

        /// <summary>
        /// The value id always increments by one for each command
        /// sent. Class implementaton does not allow id to equal zero
        /// </summary>
        private int m_value_id = 0;

        /// <summary>
        /// Heart beat enabled/disabled default is enabled
        /// </summary>
        private bool m_useHeartBeat = true;

        /// <summary>
        /// Socket Port number, RF670R default = 10001
        /// </summary>
        private int m_PortNumber = 10001;

        /// <summary>
        /// Connect Timeout millisecond delay
        /// </summary>
        private int m_ConnectTimeout = 5000;

        /// <summary>
        /// The character stream class used to translate the Xml data stream
        /// </summary>
        private System.Xml.XmlReader m_XmlReader;

        /// <summary>
        /// The interface used to write debugging information
        /// </summary>
        private DebuggerInterface m_Debugger = new NullDebugger();

        /// <summary>
        /// List of all commands sent that are waiting to receive a reply
        /// </summary>
        private List<CommandObject_Interface> m_OutstandingCommands;

        /// <summary>
        /// List of all the report objects that can be received from the RF670R
        /// </summary>
        private List<ReportObjectInterface> m_ReportObjectHandlers;

        /// <summary>
        /// Sends a host greetings on connect if true
        /// </summary>
        private bool m_HostGreetingsOnConnect = true;

        /// <summary>
        /// Sends a hostGoodbye before disconnect if true
        /// </summary>
        private bool m_HostGoodbyeBeforeDisconnect = true;

        /// <summary>
        /// Sends a start reader on connect if true
        /// </summary>
        private bool m_StartReaderOnConnect = true;

        /// <summary>
        /// Sends a get reader status if true
        /// </summary>
        private bool m_GetReaderStatusOnConnect = true;

        /// <summary>
        /// A member variable that indicates whether the host
        /// has completed the goodbye sequence with the reader.
        /// </summary>
        private bool hostGoodbyeComplete;

        /// <summary>
        /// A member variable that indicates whether the host
        /// has completed the greeting sequence with the reader.
        /// </summary>
        private bool hostGreetingComplete;

        #endregion // #region fields

        #region events

        public event EventHandler SocketDisconnectedEvent;

        public event EventHandler SocketConnectErrorEvent;

        public event EventHandler SocketConnectedEvent;

        public event XmlTcpClient.SocketConnectingEventHandler SocketConnectingEvent;

        /// <summary>
        /// Raised for every completed command, before the command-specific event in
        /// RaiseCommandComplete.
        /// </summary>
        public event CommandCompleteEventHandler CommandCompleteEvent;

        public event CommandCompleteEventHandler getAntennaConfigCommandCompleteEvent;

        public event CommandCompleteEventHandler getConfigurationCommandCompleteEvent;

        public event CommandCompleteEventHandler getConfigVersionCommandCompleteEvent;

        public event CommandCompleteEventHandler getIOCommandCompleteEvent;

        public event CommandCompleteEventHandler getProtocolConfigCommandCompleteEvent;

        public event CommandCompleteEventHandler getReaderStatusCommandCompleteEvent;

        public event CommandCompleteEventHandler getTimeCommandCompleteEvent;

        public event CommandCompleteEventHandler heartBeatCommandCompleteEvent;

        public event CommandCompleteEventHandler hostGoodbyeCommandCompleteEvent;

        public event CommandCompleteEventHandler hostGreetingsCommandCompleteEvent;

        public event CommandCompleteEventHandler killTagCommandCompleteEvent;

        public event CommandCompleteEventHandler lockTagBankCommandCompleteEvent;

        public event CommandCompleteEventHandler nXP_ResetReadProtectCommandCompleteEvent;

        public event CommandCompleteEventHandler nXP_SetReadProtectCommandCompleteEvent;

        public event CommandCompleteEventHandler readTagFieldCommandCompleteEvent;

        public event CommandCompleteEventHandler readTagIDsCommandCompleteEvent;

        public event CommandCompleteEventHandler readTagMemoryCommandCompleteEvent;

        public event CommandCompleteEventHandler resetReaderCommandCompleteEvent;

        public event CommandCompleteEventHandler setAntennaConfigCommandCompleteEvent;

        public event CommandCompleteEventHandler setConfigurationCommandCompleteEvent;

        public event CommandCompleteEventHandler setIOCommandCompleteEvent;

        public event CommandCompleteEventHandler setIPConfigCommandCompleteEvent;

        public event CommandCompleteEventHandler setProtocolConfigCommandCompleteEvent;

        public event CommandCompleteEventHandler setTimeCommandCompleteEvent;

        public event CommandCompleteEventHandler startReaderCommandCompleteEvent;

        public event CommandCompleteEventHandler stopReaderCommandCompleteEvent;

        public event CommandCompleteEventHandler triggerSourceCommandCompleteEvent;

        public event CommandCompleteEventHandler writeTagFieldCommandCompleteEvent;

        public event CommandCompleteEventHandler writeTagIDCommandCompleteEvent;

        public event CommandCompleteEventHandler writeTagMemoryCommandCompleteEvent;

        public event ReportEventHandler TagEventReportEvent;

        public event ReportEventHandler RssiEventReportEvent;

        public event ReportEventHandler IoEventReportEvent;

        public event ReportEventHandler ReportAlarmEvent;

        /// <summary>
        /// Raised for every report, before the report-specific event.
        /// </summary>
        public event ReportEventHandler ReportEvent;

        public event CommandErrorEventHandler CommandErrorEvent;

        #endregion // #region events

        #region constructor(s) & destructor(s)

        /// <summary>
        /// Default constructor
        /// </summary>
        public RFID_Reader(DebuggerInterface debugger)
        {
            // A null debugger keeps the NullDebugger, so Debugger is never null and calls on it
            // need no check.
            if (null != debugger)
                m_Debugger = debugger;

            this.InitializeComponent();
        }

        /// <summary>
        /// Default <I>no-arg</I> constructor
        /// </summary>
        public RFID_Reader()
        {
            m_Debugger = new NullDebugger();

            this.InitializeComponent();
        }

        /// <summary>
        /// Method to instantiate the socket object
        /// </summary>
        private void CreateNewTcpClient()
        {
            m_tcpClient = new XmlTcpClient();
            m_tcpClient.SocketConnectingEvent +=
                new XmlTcpClient.SocketConnectingEventHandler(OnConnectingEvent);
        }
        
        /// <summary>
        /// Method to initialization the socket object
        /// and other class specific objects.
        /// </summary>
        private void InitializeComponent()
        {
            // Instantiate the socket object m_tcpClient
            CreateNewTcpClient();

            m_value_id = 0;

            if (null != this.Debugger)
                this.Debugger.WriteDebugLine("Created " + this.GetType().FullName);

            this.InitOutstandingCommands();
            this.InitReportObjectHandlers();

            this.hostGoodbyeComplete = true;
            this.hostGreetingComplete = false;
        }

        private void OnConnectingEvent(object sender, XmlTcpClient.SocketConnectingEventArgs args)
        {
            if (null != this.SocketConnectingEvent)
            {
                // The sender passed on is the one from XmlTcpClient, not this RFID_Reader.
                this.SocketConnectingEvent(sender, args);
            }
        }

        ~RFID_Reader()
        {
            // Runs on the finalizer thread. If the client is still alive, SocketDisconnectedEvent
            // is raised there too.
            this.ShutdownSocket();
        }

        /// <summary>
        /// Method to increment the value id for commands to communicate
        /// with the RF670R.  ID greater than zero
        /// </summary>
        /// <returns>The next unique id</returns>
        public int GetNext_value_id()
        {
            // Interlocked keeps ids unique when several threads ask for one at the same time.
            int next_value_id = Interlocked.Increment(ref m_value_id);

            // Only zero is skipped, because 0 means "no id" to SendCommand's callers and to the
            // frame parser. Past int.MaxValue the counter wraps to negative ids: 2147483647,
            // -2147483648, ..., -1, then 1.
            if (next_value_id == 0)
                next_value_id = Interlocked.Increment(ref m_value_id);

            return next_value_id;
        }

        /// <summary>
        /// Method to initialize the array of ReportObjects
        /// </summary>
        private void InitReportObjectHandlers()
        {
            this.m_ReportObjectHandlers = new List<ReportObjectInterface>();
            // Handlers are tried in this order and the first that accepts a frame wins, so the
            // order matters if two can accept the same one.
            this.m_ReportObjectHandlers.Add(new com.milavo.lib.rfid.RF670R.Report.tagEventReport(this));
            this.m_ReportObjectHandlers.Add(new com.milavo.lib.rfid.RF670R.Report.rssiEventReport(this));
            this.m_ReportObjectHandlers.Add(new com.milavo.lib.rfid.RF670R.Report.ioEventReport(this));
            this.m_ReportObjectHandlers.Add(new com.milavo.lib.rfid.RF670R.Report.AlarmReport(this));
        }

        /// <summary>
        /// Method to initialize the outstanding command list
        /// </summary>
        private void InitOutstandingCommands()
        {
            // The list object is kept and only cleared, because it is also the lock used by
            // SendCommand and the receive thread. A new object would let them lock different
            // things.
            if (null == this.m_OutstandingCommands)
            {
                this.m_OutstandingCommands = new List<CommandObject_Interface>();
            }

            // Commands still waiting from an earlier connection are dropped, so their ids can no
            // longer match a reply.
            this.m_OutstandingCommands.Clear();
        }
        #endregion // #region constructor(s) & destructor(s)

        #region operations

        /// <summary>
        /// Tests to see if the socket is up
        /// </summary>
        /// <returns>Returns true if the socket is down</returns>
        bool SocketIsDown()
        {
            // Any one of these counts as down: no client, a dead client, or a client that is not
            // connected.
            if (null == this.m_tcpClient)
                return true;
            if (m_tcpClient.IsDead)
                return true;
            if (!this.m_tcpClient.Connected)
                return true;

            return false;
        }

        /// <summary>
        /// Method to set up and start the heart beat timer
        /// </summary>
        void initHeartbeatTimer()
        {
            // Just in case it is still running, kill it
            if (this.m_HeartbeatTimer != null)
            { m_HeartbeatTimer.Dispose(); }

            // Integer division: 28000 ms logs as 28, and any part below a second is dropped.
            this.Debugger.WriteDebugLine("Starting heartbeat timer period=" +
                (this.m_heartbeatPeriod / 1000).ToString() + "seconds");

            TimerCallback timerDelegate = new TimerCallback(HeartBeatTimerCallback);
            // The first heartbeat goes out one full period after start, then once every period.
            this.m_HeartbeatTimer =
                new System.Threading.Timer(timerDelegate, this,
                this.m_heartbeatPeriod, this.m_heartbeatPeriod);
        }

        /// <summary>
        /// Method to Send a heartbeat only if the socket is alive and
        /// the heartbeat is enabled otherwise it kills the timer.
        /// </summary>
        /// <param name="stateInfo">state from timer object not used</param>
        void HeartBeatTimerCallback(Object stateInfo)
        {

            // The timer stops itself for good here. Setting UseHeartBeat back to true does not
            // restart it; only a new connect does.
            if (this.SocketIsDown() || !m_useHeartBeat)
            {
                this.Debugger.WriteDebugLine("stopping the heartbeat timer");
                m_HeartbeatTimer.Dispose();
            }
            else
            {
                this.SendCommand(new com.milavo.lib.rfid.RF670R.Command.heartBeat());
            }
        }

        #endregion // #region operations

        /// <summary>
        /// Method to dump the data read from the network stream into a readable
        /// format.  Debug info is sent to the <code>Debugger</code> object
        /// </summary>
        /// <param name="buffer">the data read from the network</param>
        private void WriteReadBufferToDebuggerAsString(Byte[] buffer)
        {
            // Bytes above 127 are not ASCII and show up as '?' in the debug text.
            String responseData = System.Text.Encoding.ASCII.GetString(buffer, 0, buffer.Length);
            this.Debugger.WriteDebugRecv(responseData);
        }

        #region properties

        /// <summary>
        /// Flag sends a greeting on connect
        /// </summary>
        public bool HostGreetingsOnConnect
        {
            get { return this.m_HostGreetingsOnConnect; }
            set { this.m_HostGreetingsOnConnect = value; }
        }

        /// <summary>
        /// Flag to send a goodbye before disconnect
        /// </summary>
        public bool HostGoodbyeBeforeDisconnect
        {
            get { return this.m_HostGoodbyeBeforeDisconnect; }
            set { this.m_HostGoodbyeBeforeDisconnect = value; }
        }

        /// <summary>
        /// Flag to request a RF670R status on connect
        /// </summary>
        public bool GetReaderStatusOnConnect
        {
            get { return this.m_GetReaderStatusOnConnect; }
            set { this.m_GetReaderStatusOnConnect = value; }
        }

        /// <summary>
        /// Flag to send a start reader on connect
        /// </summary>
        public bool StartReaderOnConnect
        {
            get { return this.m_StartReaderOnConnect; }
            set { this.m_StartReaderOnConnect = value; }
        }

        /// <summary>
        /// Port Number available to set 
        /// </summary>
        public int PortNumber
        {
            get { return this.m_PortNumber; }
            set { this.m_PortNumber = value; }
        }

        /// <summary>
        /// Ip Address of the RF670R device
        /// </summary>
        public String IpAddress
        {
            get { return this.m_IpAddress; }
            set { this.m_IpAddress = value; }
        }

        /// <summary>
        /// Connection time out delay in ms
        /// </summary>
        public int ConnectTimeout
        {
            get { return m_ConnectTimeout; }
            set { this.m_ConnectTimeout = value; }
        }

        /// <summary>
        /// Debugger interface for writing data to the user
        /// </summary>
        public DebuggerInterface Debugger
        {
            get { return m_Debugger; }
        }

        /// <summary>
        /// The command control value id.
        /// </summary>
        public int value_id
        {
            // The last id handed out, not the next one. It is 0 until the first command.
            get { return this.m_value_id; }
        }

        /// <summary>
        /// Test of whether or not is connection is up
        /// </summary>
        public bool Connected
        {
            get { return !this.SocketIsDown(); }
        }

        /// <summary>
        /// Test if a connection to a device is in the process of connecting
        /// </summary>
        public bool Connecting
        {
            get { return this.m_tcpClient.Connecting; }
        }

        /// <summary>
        /// Enable/Disable the heart beat
        /// </summary>
        public bool UseHeartBeat
        {
            get { return this.m_useHeartBeat; }
            set { this.m_useHeartBeat = value; }
        }

        #endregion // #region properties

        /// <summary>
        /// Disconnect from a RF670R device, closing socket data streams and cleaning
        /// up resources.
        /// </summary>
        public void Disconnect()
        {
            // The timer is stopped first, so a heartbeat cannot be sent while the connection is
            // being closed.
            if (null != m_HeartbeatTimer)
                m_HeartbeatTimer.Dispose();

            // When the socket is already down, nothing is sent and no disconnect event is raised.
            if (SocketIsDown())
            {
                this.Debugger.WriteDebugLine("Connection is closed");
                return;
            }

            // Say goodbye, hang up, whatever
            if (this.hostGreetingComplete && !this.hostGoodbyeComplete && m_HostGoodbyeBeforeDisconnect)
            {
                // A goodbye is sent only between a greeting reply and a goodbye or reset reply.
                // Before any greeting, or with HostGoodbyeBeforeDisconnect off, the socket is shut
                // at once.
                this.SendCommand(new com.milavo.lib.rfid.RF670R.Command.hostGoodbye());
                // The goodbye reply will shutdown the socket
                // a read data thread is still receiving
                // a reply
            }
            else
            {
                this.ShutdownSocket();
            }
        }

        /// <summary>
        /// Public method to send command to the reader
        /// </summary>
        /// <param name="cmd">Command instance from the
        /// <code>RFID_Reader.Command</code> delegate object</param>
        /// <returns>The <code>value_id</code> of the command</returns>
        public int SendCommand(CommandObject_Interface cmd)
        {
            // 0 is the "not sent" result, since GetNext_value_id never hands out 0.
            if (this.SocketIsDown())
            {
                this.Debugger.WriteDebugLine("Connection is closed, cmd '" +
                    cmd.CommandName + "' was not sent");
                return 0;
            }

            cmd.InitForSend(this);
            // The command is listed before the write, so a reply that arrives on the receive
            // thread right after the write can find it.
            lock (m_OutstandingCommands) { m_OutstandingCommands.Add(cmd); }
            this.Debugger.WriteDebugSent("Sending " + cmd.CommandName);
            this.Debugger.WriteDebugSent(cmd.ToXmlString());

            // Checked again because the connection can drop between the first check and here.
            if (SocketIsDown())
            {
                this.Debugger.WriteDebugLine("Connection is closed, cmd '" +
                    cmd.CommandName + "' was not sent");
                lock (m_OutstandingCommands) { m_OutstandingCommands.Remove(cmd); }
                return 0;
            }

            System.Net.Sockets.NetworkStream networkStream;
            try
            {
                networkStream = m_tcpClient.GetStream();
            }
            catch (Exception eStream)
            {
                this.Debugger.WriteDebugLine("Exception getting network stream, '" +
                    cmd.CommandName + "' was not sent.\n"+ eStream.Message);
                lock (m_OutstandingCommands) { m_OutstandingCommands.Remove(cmd); }
                return 0;
            }

            if (networkStream.CanWrite)
            {
                // convert the string to byte array and write it to the network stream
                Byte[] bytearray = cmd.ToByteArray();

                try
                {
                    networkStream.Write(bytearray, 0, bytearray.Length);
                }
                catch (Exception eNetworkStream)
                {
                    this.Debugger.WriteDebugError("Exception writing to network stream\r" +
                        eNetworkStream.Message);
                    // Every failed write takes its command back out of the list.
                    lock (m_OutstandingCommands) { m_OutstandingCommands.Remove(cmd); }
                    return 0;
                }
            }

            return cmd.value_id;
        }

        ////// methods /////

        /// <summary>
        /// Method to initialize a connection with the RF670R at a current instance IP address
        /// and port number.
        /// </summary>
        public void Connect()
        {
            this.Connect(this.m_IpAddress, this.m_PortNumber);
        }

        /// <summary>
        /// Method to initialize a connection with the RF670R at a new IP address
        /// and current instance port number
        /// </summary>
        /// <param name="host">The RF670R's ip address</param>
        public void Connect(String host)
        {
            this.Connect(host, this.m_PortNumber);
        }

        /// <summary>
        /// Method to build and connect to the RF670R.  If the RF670R is already connected the
        /// request is ignored.
        /// </summary>
        /// <param name="HostNameOrIpAddress">Host name or Internet Protocol address of the RF670R device</param>
        /// <param name="port">The RF670R's port number</param>
        public void Connect(String HostNameOrIpAddress, Int32 port)
        {
            // A missing or dead client is replaced by a new one rather than reused.
            if (null == this.m_tcpClient)
                this.CreateNewTcpClient();

            if (this.m_tcpClient.IsDead)
                this.CreateNewTcpClient();

            if (this.m_tcpClient.Connected)
            {
                this.Debugger.WriteDebugLine("Warning RF670R_TcpConnecter.Connect() Already Connected\r");
                return;
            }

            if (this.m_tcpClient.Connecting)
            {
                this.Debugger.WriteDebugLine("Warning RF670R_TcpConnecter.Connect() Connection already in Progress\r");
                return;
            }

            // connect to the tcp server
            this.hostGoodbyeComplete = false;
            this.hostGreetingComplete = false;

            // Clearing here keeps commands sent on an earlier connection from matching replies on
            // this one. Ids keep counting and are not reset.
            InitOutstandingCommands();

            try
            {
                // The connect is asynchronous, and success or failure arrives in OnConnect. Only
                // an exception thrown while starting it is handled below.
                this.m_tcpClient.BeginConnectWithTimeout(HostNameOrIpAddress, port,new AsyncCallback(OnConnect), m_tcpClient,this.m_ConnectTimeout);
            }
            catch (Exception eConnect)
            {
                RaiseSocketConnectError(new EventArgs());
                this.Debugger.WriteDebugError("Exception in RFID_Reader.Connect()\r" + eConnect.Message);
            }
        }

        /// <summary>
        /// Method to Handle the connect event send greetings command and start a receive data thread
        /// </summary>
        /// <param name="ar">The socket information of the connection</param>
        public void OnConnect(System.IAsyncResult ar)
        {
            // get the tcp socket from the result
            XmlTcpClient tcpClient = (XmlTcpClient)ar.AsyncState;

            // check if the connection is dead -- end connction and raise error event
            if (tcpClient.IsDead)
            { RaiseSocketConnectError(new EventArgs()); return; }

            // finish the connection properly if was light socket connect takes flight
            if (tcpClient.Connected)
            {
                // complete the socket connection
                tcpClient.EndConnect(ar);
                // raise the connect finished event
                RaiseSocketConnected();
                // start a listening thread
                this.Debugger.WriteDebugLine("SLIC_Controller.Connect() successful");
                // complete the other connection preset stuff
                if (StartListening())
                {
                    // These run only after the receive thread has started, so the replies to them
                    // are read. The greeting goes first. hostGreetingComplete becomes true only
                    // when its reply arrives, and until then Disconnect sends no goodbye.
                    if (this.m_HostGreetingsOnConnect)
                    { SendCommand(new com.milavo.lib.rfid.RF670R.Command.hostGreetings()); }
                    if (this.m_useHeartBeat)
                    { initHeartbeatTimer(); }
                    if (this.m_GetReaderStatusOnConnect)
                    { SendCommand(new com.milavo.lib.rfid.RF670R.Command.getReaderStatus()); }
					if (this.m_StartReaderOnConnect)
                    { SendCommand(new com.milavo.lib.rfid.RF670R.Command.startReader()); }
                }
            }
            else
            { RaiseSocketConnectError(new EventArgs()); }
        }

        /// <summary>
        /// Cleanly shuts down socket object
        /// </summary>
        public void ShutdownSocket()
        {
            // This method can run several times for one connection: from Disconnect, a reset
            // reply, the end of the receive thread and the finalizer.
            if (null != m_XmlReader)
                m_XmlReader.Close();

            // Only a client not yet dead is closed and reported as disconnected.
            if (null != m_tcpClient)
				if (!m_tcpClient.IsDead)
				{
					m_tcpClient.Close();
					this.Debugger.WriteDebugLine("ShutdownSocket()");
					RaiseSocketDisconnected();
				}
			// Disposing an already disposed timer does nothing, so repeat calls here are fine.
			if (null != m_HeartbeatTimer)
				m_HeartbeatTimer.Dispose();
		}
		
        /// <summary>
        /// Method to ready the class to listen to a connected device
        /// </summary>
        /// <returns>true if the listen is ready otherwise false</returns>
        public bool StartListening()
        {
            if (null == this.m_tcpClient)
                return false;

            if (!m_tcpClient.Connected)
            {
                this.Debugger.WriteDebugError("Error: StartListening(), socket not connected");
                return false;
            }

            System.Net.Sockets.NetworkStream stream = m_tcpClient.GetStream();
            // start a receive thread to accept data from RF670R_Controller
            if (stream.CanRead)
            {
                Thread thread = new Thread(new ParameterizedThreadStart(ReceiveThread));
                // A background thread does not keep the process alive once the application's own
                // threads have ended.
                thread.IsBackground = true;
                thread.Start(stream);
            }
            else
            {
                this.Debugger.WriteDebugLine("Error: RF670R_TcpConnecter.StartListening() Unable to read from network stream");
                return false;
            }

            return true;
        }
        #region Event Cobra Code

        /// <summary>
        /// Raised from OnConnect before the receive thread starts and before the greeting is sent.
        /// </summary>
        public virtual void RaiseSocketConnected()
        {
            if (this.SocketConnectedEvent != null)
            {
                this.SocketConnectedEvent(this, new EventArgs());
            }
        }

        public virtual void RaiseSocketDisconnected()
        {
            if (this.SocketDisconnectedEvent != null)
            {
                this.SocketDisconnectedEvent(this, new EventArgs());
            }
        }

        public virtual void RaiseSocketConnectError(EventArgs args)
        {
            if (this.SocketConnectErrorEvent != null)
            {
                this.SocketConnectErrorEvent(this, args);
            }
        }

        private void RaiseAlarmReport(ReportEventArgs args)
        {
            if (this.ReportAlarmEvent != null)
            {
                this.ReportAlarmEvent(this, args);
            }
        }

        public virtual void RaiseCommandComplete(CommandCompleteEventArgs args)
        {
            if (this.CommandCompleteEvent != null)
            {
                this.CommandCompleteEvent(this, args);
            }

            switch (args.CommandObject.CommandIdentifier)
            {
                case CommandIdentifiers.getAntennaConfig:
                    if (null != this.getAntennaConfigCommandCompleteEvent)
                    {
                        this.getAntennaConfigCommandCompleteEvent(this, args);
                    }
                    break;
                case CommandIdentifiers.getConfiguration:
                    if (null !=  this.getConfigurationCommandCompleteEvent)
                    {
                        this.getConfigurationCommandCompleteEvent(this, args);
                    }
                    break;
                case CommandIdentifiers.getConfigVersion:
                    if (null != this.getConfigVersionCommandCompleteEvent)
                    {
                        this.getConfigVersionCommandCompleteEvent(this, args);
                    }
                    break;
                case CommandIdentifiers.getIO:
                    if (null != this.getIOCommandCompleteEvent)
                    {
                        this.getIOCommandCompleteEvent(this, args);
                    }
                    break;
                case CommandIdentifiers.getProtocolConfig:
                    if (null != this.getProtocolConfigCommandCompleteEvent)
                    {
                        this.getProtocolConfigCommandCompleteEvent(this, args);
                    }
                    break;
                case CommandIdentifiers.getReaderStatus:
                    if (null != this.getReaderStatusCommandCompleteEvent)
                    {
                        this.getReaderStatusCommandCompleteEvent(this, args);
                    }
                    break;
                case CommandIdentifiers.getTime:
                    if (null != this.getTimeCommandCompleteEvent)
                    {
                        this.getTimeCommandCompleteEvent(this, args);
                    }
                    break;
                case CommandIdentifiers.heartBeat:
                    if (null != this.heartBeatCommandCompleteEvent)
                    {
                        this.heartBeatCommandCompleteEvent(this, args);
                    }
                    break;
                case CommandIdentifiers.hostGoodbye:
                    // These flags drive Disconnect: after a goodbye reply, no further goodbye is
                    // sent.
                    this.hostGoodbyeComplete = true;
                    this.hostGreetingComplete = false;
                    if (null != this.hostGoodbyeCommandCompleteEvent)
                    {
                        this.hostGoodbyeCommandCompleteEvent(this, args);
                    }
                    break;
                case CommandIdentifiers.hostGreetings:
                    // After a greeting reply, Disconnect will send a goodbye before closing.
                    this.hostGreetingComplete = true;
                    this.hostGoodbyeComplete = false;
                    if (null != this.hostGreetingsCommandCompleteEvent)
                    {
                        this.hostGreetingsCommandCompleteEvent(this, args);
                    }
                    break;
                case CommandIdentifiers.killTag:
                    if (null != this.killTagCommandCompleteEvent)
                    {
                        this.killTagCommandCompleteEvent(this, args);
                    }
                    break;
                case CommandIdentifiers.lockTagBank:
                    if (null != this.lockTagBankCommandCompleteEvent)
                    {
                        this.lockTagBankCommandCompleteEvent(this, args);
                    }
                    break;
                case CommandIdentifiers.nXP_ResetReadProtect:
                    if (null != this.nXP_ResetReadProtectCommandCompleteEvent)
                    {
                        this.nXP_ResetReadProtectCommandCompleteEvent(this, args);
                    }
                    break;
                case CommandIdentifiers.nXP_SetReadProtect:
                    if (null != this.nXP_SetReadProtectCommandCompleteEvent)
                    {
                        this.nXP_SetReadProtectCommandCompleteEvent(this, args);
                    }
                    break;
                case CommandIdentifiers.readTagField:
                    if (null != this.readTagFieldCommandCompleteEvent)
                    {
                        this.readTagFieldCommandCompleteEvent(this, args);
                    }
                    break;
                case CommandIdentifiers.readTagIDs:
                    if (null != this.readTagIDsCommandCompleteEvent)
                    {
                        this.readTagIDsCommandCompleteEvent(this, args);
                    }
                    break;
                case CommandIdentifiers.readTagMemory:
                    if (null != this.readTagMemoryCommandCompleteEvent)
                    {
                        this.readTagMemoryCommandCompleteEvent(this, args);
                    }
                    break;
                case CommandIdentifiers.resetReader:
                    // A reset counts as a goodbye, so Disconnect sends none afterwards.
                    this.hostGoodbyeComplete = true;
                    this.hostGreetingComplete = false;
                    if (null != this.resetReaderCommandCompleteEvent)
                    { this.resetReaderCommandCompleteEvent(this, args); }
                    // The socket is shut only after the resetReaderCommandCompleteEvent handlers
                    // have run.
                    this.ShutdownSocket();
                    break;
                case CommandIdentifiers.setAntennaConfig:
                    if (null != this.setAntennaConfigCommandCompleteEvent)
                    {
                        this.setAntennaConfigCommandCompleteEvent(this, args);
                    }
                    break;
                case CommandIdentifiers.setConfiguration:
                    if (null != this.setConfigurationCommandCompleteEvent)
                    {
                        this.setConfigurationCommandCompleteEvent(this, args);
                    }
                    break;
                case CommandIdentifiers.setIO:
                    if (null != this.setIOCommandCompleteEvent)
                    {
                        this.setIOCommandCompleteEvent(this, args);
                    }
                    break;
                case CommandIdentifiers.setIPConfig:
                    if (null != this.setIPConfigCommandCompleteEvent)
                    {
                        this.setIPConfigCommandCompleteEvent(this, args);
                    }
                    break;
                case CommandIdentifiers.setProtocolConfig:
                    if (null != this.setProtocolConfigCommandCompleteEvent)
                    {
                        this.setProtocolConfigCommandCompleteEvent(this, args);
                    }
                    break;
                case CommandIdentifiers.setTime:
                    if (null != this.setTimeCommandCompleteEvent)
                    {
                        this.setTimeCommandCompleteEvent(this, args);
                    }
                    break;
                case CommandIdentifiers.startReader:
                    if (null != this.startReaderCommandCompleteEvent)
                    {
                        this.startReaderCommandCompleteEvent(this, args);
                    }
                    break;
                case CommandIdentifiers.stopReader:
                    if (null != this.stopReaderCommandCompleteEvent)
                    {
                    this.stopReaderCommandCompleteEvent(this, args);
                    }
                    break;
                case CommandIdentifiers.triggerSource:
                    if (null != this.triggerSourceCommandCompleteEvent)
                    {
                        this.triggerSourceCommandCompleteEvent(this, args);
                    }
                    break;
                case CommandIdentifiers.writeTagField:
                    if (null != this.writeTagFieldCommandCompleteEvent)
                    {
                        this.writeTagFieldCommandCompleteEvent(this, args);
                    }
                    break;
                case CommandIdentifiers.writeTagID:
                    if (null != this.writeTagIDCommandCompleteEvent)
                    {
                        this.writeTagIDCommandCompleteEvent(this, args);
                    }
                    break;
                case CommandIdentifiers.writeTagMemory:
                    if (null != this.writeTagMemoryCommandCompleteEvent)
                    {
                        this.writeTagMemoryCommandCompleteEvent(this, args);
                    }
                    break;
                default:
                    break;
            }
        }

        private void RaiseTagEventReport(ReportEventArgs args)
        {
            if (this.TagEventReportEvent != null)
            { this.TagEventReportEvent(this, args); }
        }

        private void RaiseRssiEventReport(ReportEventArgs args)
        {
            if (this.RssiEventReportEvent != null)
            { this.RssiEventReportEvent(this, args); }
        }

        private void RaiseIoEventReport(ReportEventArgs args)
        {
            if (this.IoEventReportEvent != null)
            {
                this.IoEventReportEvent(this, args);
            }
        }

        public virtual void RaiseReportEvent(ReportEventArgs args)
        {
            if (this.ReportEvent != null)
            {
                this.ReportEvent(this, args);
            }

            // Alarm, ioEvent, tagEvent and rssiEvent reports each get their own event as well.
            // Other kinds raise only ReportEvent.
            switch (args.ReportObject.ReportIdentifier)
            {
                case ReportIdentifiers.Alarm:
                    this.RaiseAlarmReport(args);
                    break;
                case ReportIdentifiers.ioEventReport:
                    this.RaiseIoEventReport(args);
                    break;
                case ReportIdentifiers.tagEventReport:
                    this.RaiseTagEventReport(args);
                    break;
                case ReportIdentifiers.rssiEventReport:
                    this.RaiseRssiEventReport(args);
                    break;
                default:
                    break;
            }
        }

        public virtual void RaiseCommandErrorEvent(CommandErrorEventArgs args)
        {
            if (this.CommandErrorEvent != null)
            {
                this.CommandErrorEvent(this, args);
            }
        }

        #endregion

        #region delegates

        public delegate void CommandCompleteEventHandler(object sender, CommandCompleteEventArgs args);

        public delegate void CommandErrorEventHandler(object sender, CommandErrorEventArgs args);

        public delegate void ReportEventHandler(object sender, ReportEventArgs args);
        #endregion

        /// <summary>
        /// Handler for frames that are replies
        /// </summary>
        /// <param name="response_value_id">Value ID of outstanding command
        /// with a response that must be handled</param>
        private void HandleXmlResponseReplyFrame(int response_value_id)
        {
            bool responseWasHandled = false;

            // find the frame for the response...remove the frame from the list
            lock (this.m_OutstandingCommands)
            foreach (CommandObject_Interface command in
                this.m_OutstandingCommands)
            {
                // HandleResponse runs with m_OutstandingCommands locked, so SendCommand on other
                // threads waits until it returns.
                responseWasHandled = command.HandleResponse(
                    response_value_id, this.m_XmlReader);

                if (responseWasHandled)
                {
                    // Removing during the foreach works only because the loop breaks right after.
                    // Going on would make the enumerator throw.
                    this.m_OutstandingCommands.Remove(command);
                    break;
                }
            }

            if (!responseWasHandled)
            {
                this.Debugger.WriteDebugError("Response for value_id=" + response_value_id +
                    " was not in the m_OutstandingCommands list");
            }

        }

        /// <summary>
        /// Handler for frames that are reports
        /// </summary>
        /// <param name="response_value_id">Report value ID to be handled
        /// by the ReportObject.handleResponse(int x);</param>
        private void HandleXmlResponseReportFrame(int response_value_id)
        {
            bool responseWasHandled = false;

            // find the frame for the response
            foreach (ReportObjectInterface report in
                this.m_ReportObjectHandlers)
            {
                // Report handlers are never removed, and each frame is offered to them in list
                // order.
                responseWasHandled = report.HandleResponse(
                    response_value_id, this.m_XmlReader);

                if (responseWasHandled)
                {
                    break;
                }
            }

            if (!responseWasHandled)
            {
                this.Debugger.WriteDebugError("Response for value_id=" +
                    response_value_id + " was not handled");
            }
        }

        /// <summary>
        /// Reads nodes up to the first id element and notes whether a reply, report or alarm
        /// element came before it. It then hands the reader, still inside the frame, to the
        /// matching handler. Returns false only when the stream ends or Read throws, which ends the
        /// receive loop.
        /// </summary>
        private bool HandleXmlResponseForEachFrame()
        {
            bool isReplyFrame = false;
            bool isReportFrame = false;
            bool readStatus = false;
            int response_value_id = 0;

            try
            {
                readStatus = m_XmlReader.Read();
            }
            catch (Exception readException)
            {
                this.Debugger.WriteDebugError("Exception thrown while in XmlReader.Read()\r" + readException.Message);
                return false;
            }

            if (readStatus != true)
            { return false; }
            
            do
            {
                if (m_XmlReader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    // Is it a frame
                    if (this.m_XmlReader.Name == "frame")
                    {
                        // A new frame clears the reply mark. The report mark starts false on each
                        // call.
                        isReplyFrame = false;
                        continue;
                    }

                    // Is it a reply frame
                    if (this.m_XmlReader.Name == "reply")
                    {
                        isReplyFrame = true;
                        continue;
                    }

                    // Is it a report frame
                    if (this.m_XmlReader.Name == "report")
                    {
                        isReportFrame = true;
                        continue;
                    }

                    // Is it a alarm frame
                    if (this.m_XmlReader.Name == "alarm")
                    {
                        isReportFrame = true;
                        continue;
                    }

                    // Is the thing an ID?
                    if (this.m_XmlReader.Name == "id")
                    {
                        // A non-numeric id throws here. ReceiveThread catches it and the
                        // connection is shut down.
                        response_value_id = this.m_XmlReader.ReadElementContentAsInt();
                        break;
                    }

                    this.Debugger.WriteDebugLine("Unhandled Tag Element \"" +
                        this.m_XmlReader.Name + "\" in HandleXmlResponseForEachFrame()");
                }
            } while ((readStatus = m_XmlReader.Read()));

            // A reply is handled only if no report or alarm element was seen, so a frame marked as
            // both is dropped. An id of 0 is never dispatched.
            if (response_value_id != 0)
            {
                if (isReplyFrame && !isReportFrame)
                {
                    this.Debugger.WriteDebugLine("******  Starting xml processing [Reply Frame]");
                    this.HandleXmlResponseReplyFrame(response_value_id);
                }
            }

            // Likewise, a report or alarm is handled only when no reply element was seen.
            if (response_value_id != 0 && !isReplyFrame)
            {
                if (isReportFrame)
                {
                    this.Debugger.WriteDebugLine("******  Starting xml processing [Report Frame]");
                    this.HandleXmlResponseReportFrame(response_value_id);
                }
            }

            // True even when the frame was dropped, so one unusable frame does not end the
            // connection.
            return true;
        }

        /// <summary>
        /// Method to Receive data from the RF670R, then indirectly raise events
        /// back to the calling application.
        /// </summary>
        /// <param name="data">The NetWorkStream from the socket</param>
        void ReceiveThread(object data)
        {
            System.Net.Sockets.NetworkStream networkStream =
                (System.Net.Sockets.NetworkStream)data;

            System.Xml.XmlReaderSettings settings = new System.Xml.XmlReaderSettings();

            // Fragment lets the stream carry one frame element after another without a single root
            // document.
            settings.ConformanceLevel = System.Xml.ConformanceLevel.Fragment;
            // Whitespace between elements is skipped, so the node checks see only elements and
            // text.
            settings.IgnoreWhitespace = true;
            settings.IgnoreComments = true;
            settings.IgnoreProcessingInstructions = true;

            bool readStatus = true;
            try
            {
                // m_XmlReader is set here on the receive thread. A ShutdownSocket that runs before
                // this finds it null and skips closing it.
                m_XmlReader = System.Xml.XmlReader.Create(networkStream, settings);
            }
            catch (Exception eXmlReader)
            {
                this.Debugger.WriteDebugError(
                    string.Format("Exception thrown in RFID_Reader.ReceiveThread(..) @ XmlReader.Create(..)\n{0}\n",
                    eXmlReader.Message));
                readStatus = false;
            }

            while (readStatus)
            {
                this.Debugger.WriteDebugLine("------------------------------------");
                try
                {
                    readStatus = this.HandleXmlResponseForEachFrame();
                }
                catch (Exception readException)
                {
                    this.Debugger.WriteDebugError("Exception thrown while reading a frame\r" + readException.Message);
                    // Any exception ends the loop, and the socket is shut down after it.
                    readStatus = false;
                }
            } // while (readStatus)

            // Shutdown the socket, which raises the disconnected event
            ShutdownSocket();
            this.Debugger.WriteDebugLine("Receive Thread is terminating out the bottom...");
        }
    }
}
