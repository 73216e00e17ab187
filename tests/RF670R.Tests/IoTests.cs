/*
 * Checks that setIO changes only the outputs not marked DoNotChange, and that an input change
 * typed at the device raises an ioEventReport and shows up in a later getIO.
 */
using System;
using com.milavo.lib.rfid.RF670R;
using com.milavo.lib.rfid.RF670R.Command;
using com.milavo.lib.rfid.RF670R.Report;
using Xunit;

namespace RF670R.Tests
{
    public class IoTests
    {
        [Fact]
        public void SetIOKeepsDoNotChangePortsAndInputsRaiseIoEvents()
        {
            using (ReaderSession session = new ReaderSession())
            {
                session.Run(new setIO(IoStateCommands.On, IoStateCommands.DoNotChange, IoStateCommands.Off, IoStateCommands.On));
                // Only output 2 changes here, so outputs 1, 3 and 4 keep On, Off and On from the
                // first call, giving On, On, Off, On.
                session.Run(new setIO(IoStateCommands.DoNotChange, IoStateCommands.On, IoStateCommands.DoNotChange, IoStateCommands.DoNotChange));
                getIO io = session.Run(new getIO());
                Assert.Equal(new IoStates[] { IoStates.On, IoStates.On, IoStates.Off, IoStates.On }, io.value_outValues);
                Assert.Equal(IoStates.Off, io.Inport02);

                ioEventReport report = session.Report<ioEventReport>("input 2 High");
                IoStatus status = Assert.Single(report.IoStatuses);
                Assert.Equal("Inport02", status.ioName);
                Assert.Equal(IoStates.On, status.ioState);
                Assert.Equal(DateTimeKind.Utc, status.utcTimeAsDateTime.Kind);
                // The new getIO shows the changed input at index 2.
                io = session.Run(new getIO());
                Assert.Equal(new IoStates[] { IoStates.Off, IoStates.Off, IoStates.On, IoStates.Off }, io.value_inValues);
            }
        }
    }
}
