using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace com.milavo.lib.rfid.RF670R
{
    /// <summary>
    /// TcpClient with a connect timeout. A timer ticks ten times over the timeout and raises
    /// SocketConnectingEvent on each tick. If the client is still unconnected after the last tick,
    /// it is closed.
    /// </summary>
    public class XmlTcpClient : TcpClient
    {

        private bool m_ConnectInProgress;
        private AsyncCallback m_BeginConnectWithTimeoutCallbackRequest;
        private int m_BeginConnectWithTimeoutStepsLeft = 0;
        private int m_BeginConnectWithTimeoutTotalSteps = 0;
        private int m_BeginConnectWithTimeoutTotalTimeInMs = 0;
        private bool m_BeginConnectWithTimeoutConnectTimedOut = false;

        private System.Threading.Timer m_BeginConnectTimerReference;

        public event SocketConnectingEventHandler SocketConnectingEvent;

        /// <summary>
        /// Set by Dispose. Once true, the timer stops at its next tick and Connected is no longer
        /// read.
        /// </summary>
        public bool IsDead
        {
            get;
            set;
        }

        protected override void Dispose(bool disposing)
        {
            IsDead = true;
            base.Dispose(disposing);
        }

        public bool Connecting
        {
            get { return m_ConnectInProgress; }
            set { m_ConnectInProgress = value; }
        }

        /// <summary>
        /// Throws while an attempt is running, because Connecting is cleared only in OnConnect. The
        /// timeout is raised to at least 10 ms and split into ten ticks by integer division, so
        /// 2505 ms gives 250 ms ticks and a TotalTime of 2500.
        /// </summary>
        private void BeginConnectWithTimeoutBegin(AsyncCallback callbackRequest, int timeoutInMs)
        {
            if (m_ConnectInProgress)
            {
                throw new InvalidOperationException("Connection already in Progress");
            }
            m_ConnectInProgress = true;
            m_BeginConnectWithTimeoutConnectTimedOut = false;

            if (timeoutInMs < 10)
            {
                timeoutInMs = 10; //Minimum 10 ms time
            }


            int idealIntervalTime = timeoutInMs / 10; //Ideal time per interval if we use a timer
            if (idealIntervalTime < 1)
            {
                idealIntervalTime = 1;
            }

            m_BeginConnectWithTimeoutTotalSteps = 10;
            m_BeginConnectWithTimeoutTotalTimeInMs = idealIntervalTime * m_BeginConnectWithTimeoutTotalSteps;
            m_BeginConnectWithTimeoutStepsLeft = m_BeginConnectWithTimeoutTotalSteps;


            TimerCallback tcb = new TimerCallback(BeginConnectTimerTask);
            // The timer starts before BeginConnect, so ticks can arrive before the connect call
            // has returned.
            m_BeginConnectTimerReference = new Timer(tcb, this, idealIntervalTime, idealIntervalTime);


            //Save for calling on connect
            m_BeginConnectWithTimeoutCallbackRequest = callbackRequest;
        }

        /// <summary>
        /// callbackRequest must not be null, because OnConnect calls it unchecked. It runs on
        /// success, on failure and after a timeout close, and should call EndConnect to learn
        /// which.
        /// </summary>
        public IAsyncResult BeginConnectWithTimeout(string host, int port, AsyncCallback callbackRequest, object state, int timeoutInMs)
        {
            BeginConnectWithTimeoutBegin(callbackRequest, timeoutInMs);
            return BeginConnect(host, port, new AsyncCallback(OnConnect), state);
        }

        public IAsyncResult BeginConnectWithTimeout(IPAddress[] addresses, int port, AsyncCallback callbackRequest, object state, int timeoutInMs)
        {
            BeginConnectWithTimeoutBegin(callbackRequest, timeoutInMs);
            return BeginConnect(addresses, port, new AsyncCallback(OnConnect), state);
        }

        /// <summary>
        /// Passes a snapshot of the attempt's counters and flags to the subscribers.
        /// </summary>
        public virtual void RaiseSocketConnecting()
        {
            SocketConnectingEventHandler handler = SocketConnectingEvent;

            // Event will be null if there are no subscribers 
            if (handler == null)
            {
                return;
            }


            bool CurrentConnected = false;
            if (!IsDead)
                CurrentConnected = this.Connected;  //This causes a crash in .Close when the socket isn't opened.

            SocketConnectingEventArgs args = new SocketConnectingEventArgs(m_BeginConnectWithTimeoutTotalSteps, m_BeginConnectWithTimeoutTotalTimeInMs, m_BeginConnectWithTimeoutStepsLeft, CurrentConnected, m_ConnectInProgress, m_BeginConnectWithTimeoutConnectTimedOut);
            handler(this, args);
        }

        private void BeginConnectTimerTask(object stateObj)
        {

            // we are not connected to this object, as we are dead, dispose of the timer and stop
            if (IsDead)
            {
                m_BeginConnectTimerReference.Dispose();
                return;
            }

            // Decrementing first means the first tick reports TotalSteps - 1 steps left, and the
            // timeout tick reports 0.
            m_BeginConnectWithTimeoutStepsLeft--;
            RaiseSocketConnecting(); //Note:  We rely on m_BeginConnectWithTimeoutStepsLeft right out of the box as being total number of traces.

            if (Connected)
            {
                //Our connection has succeeded

                //No need for further intervals
                //Stop the timer
                m_BeginConnectTimerReference.Dispose();
                return;
            }
            // Close disposes the client, which sets IsDead and ends the pending connect, so
            // OnConnect still runs.
            if (m_BeginConnectWithTimeoutStepsLeft <= 0)
            {
                //connect timeout!
                m_BeginConnectWithTimeoutConnectTimedOut = true;


                //stop any callback timers
                m_BeginConnectTimerReference.Dispose();

                //Close our connection
                Close();
            }
        }

        private void OnConnect(IAsyncResult ar)
        {
            m_ConnectInProgress = false;
            // The timer may already be disposed by a tick; disposing a Timer again does nothing.
            m_BeginConnectTimerReference.Dispose(); //The attempt is over, its timer with it
            // Connecting is already false in this event.
            RaiseSocketConnecting(); //Send one last event at the end of the connection attempt so users know if connection succeeded or timed out
            m_BeginConnectWithTimeoutCallbackRequest(ar);
        }




        public delegate void SocketConnectingEventHandler(object sender, SocketConnectingEventArgs args);


        /// <summary>
        /// Connected reads false once the client is disposed, whatever the socket's state.
        /// </summary>
        public class SocketConnectingEventArgs : EventArgs
        {

            public int TotalSteps
            {
                get;
                set;
            }


            public int TotalTime
            {
                get;
                set;
            }


            public int StepsLeft
            {
                get;
                set;
            }


            public bool Connected
            {
                get;
                set;
            }


            public bool Connecting
            {
                get;
                set;
            }


            public bool ConnectTimedOut
            {
                get;
                set;
            }



            public SocketConnectingEventArgs(int totalSteps, int totalTime, int stepsLeft, bool connected, bool connecting, bool connectTimedOut)
            {
                this.TotalSteps = totalSteps;
                this.TotalTime = totalTime;
                this.StepsLeft = stepsLeft;
                this.Connected = connected;
                this.Connecting = connecting;
                this.ConnectTimedOut = connectTimedOut;
            }
        }
    }
}
