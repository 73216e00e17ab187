/*
 * Starts one ReaderDevice and one RFID_Reader aimed at it, and copies each reader event into a
 * blocking queue so tests can wait for it. Completed, Reports and Errors are filled by the event
 * handlers and drained by WaitFor, Run and NextReport. Each takes items in arrival order and
 * discards any that don't match. A discarded item is gone, so waiting for one result loses any
 * unrelated items that arrived before it. Dispose shuts down the reader's socket and then stops
 * the device.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using com.milavo.lib.rfid.RF670R;
using com.milavo.lib.rfid.RF670R.Command;
using com.milavo.lib.rfid.RF670R.Report;
using RF670R_Reader;
using Xunit;

namespace RF670R.Tests
{
    /// <summary>
    /// An RFID_Reader connected to the reader stand-in on a free port, with what its events raised
    /// </summary>
    public class ReaderSession : IDisposable
    {
        /// <summary>
        /// Limits each single TryTake, not a whole wait: every non-matching item starts a new wait,
        /// so a stream of other items can stretch the total time.
        /// </summary>
        public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

        public readonly ReaderDevice Device;
        public readonly RFID_Reader Reader;
        public readonly BlockingCollection<CommandCompleteEventArgs> Completed = new BlockingCollection<CommandCompleteEventArgs>();
        public readonly BlockingCollection<ReportEventArgs> Reports = new BlockingCollection<ReportEventArgs>();
        public readonly BlockingCollection<CommandErrorEventArgs> Errors = new BlockingCollection<CommandErrorEventArgs>();
        public readonly ManualResetEventSlim Disconnected = new ManualResetEventSlim();

        public ReaderSession(bool connect = true)
        {
            // Port 0 is passed, and the port actually used is read back from Device.Port below.
            // TextWriter.Null discards anything written to it.
            Device = new ReaderDevice(0, TextWriter.Null);
            Device.Start();
            Reader = new RFID_Reader();
            Reader.PortNumber = Device.Port;
            // Handlers are attached before Connect so events raised while connecting reach the
            // queues. All four report events share Reports, and NextReport tells them apart by
            // type.
            Reader.CommandCompleteEvent += (sender, args) => Completed.Add(args);
            Reader.TagEventReportEvent += (sender, args) => Reports.Add(args);
            Reader.RssiEventReportEvent += (sender, args) => Reports.Add(args);
            Reader.IoEventReportEvent += (sender, args) => Reports.Add(args);
            Reader.ReportAlarmEvent += (sender, args) => Reports.Add(args);
            Reader.CommandErrorEvent += (sender, args) => Errors.Add(args);
            Reader.SocketDisconnectedEvent += (sender, args) => Disconnected.Set();
            // Connecting also consumes the startReader completion, so later waits don't see it and
            // the test starts with a started reader.
            if (connect)
            {
                Reader.Connect("127.0.0.1");
                WaitFor(CommandIdentifiers.startReader);
            }
        }

        /// <summary>
        /// Waits for the next completed command of that kind
        /// </summary>
        public CommandObject WaitFor(CommandIdentifiers command)
        {
            CommandCompleteEventArgs args;
            // Completions of other commands taken here are dropped, not put back.
            while (Completed.TryTake(out args, Timeout))
            {
                if (args.CommandIdentifier == command)
                {
                    return args.CommandObject;
                }
            }
            throw new TimeoutException(command + " did not complete");
        }

        /// <summary>
        /// Sends the command and waits until it completes
        /// </summary>
        public T Run<T>(T command) where T : CommandObject
        {
            // A zero return from SendCommand fails the test at once. The match is by reference to
            // this object, and results are read from the same instance that was passed in.
            Assert.NotEqual(0, Reader.SendCommand(command));
            CommandCompleteEventArgs args;
            while (Completed.TryTake(out args, Timeout))
            {
                if (args.CommandObject == command)
                {
                    return command;
                }
            }
            throw new TimeoutException(command.CommandName + " did not complete");
        }

        /// <summary>
        /// Types the line at the stand-in and waits for the report it sends
        /// </summary>
        public T Report<T>(string line) where T : ReportObject
        {
            Device.Type(line);
            return NextReport<T>();
        }

        /// <summary>
        /// Sends nothing and waits for a report caused by an earlier step, such as a triggered
        /// source. Reports of other types are discarded.
        /// </summary>
        public T NextReport<T>() where T : ReportObject
        {
            ReportEventArgs args;
            while (Reports.TryTake(out args, Timeout))
            {
                if (args.ReportObject is T)
                {
                    return (T)args.ReportObject;
                }
            }
            throw new TimeoutException("no " + typeof(T).Name);
        }

        public void Dispose()
        {
            Reader.ShutdownSocket();
            Device.Stop();
        }
    }
}
