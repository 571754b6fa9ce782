using System;
using System.Collections.Generic;
using System.Reflection;
using DeviceComm;
using ProcessorLib;
using Xunit;

namespace Tests
{
    public class DeviceTests
    {
        static bool Set(Comm.Dev comm, List<Command> commands)
        {
            // Set is found by its full parameter list; the worker, window and BackgroundWorker are
            // passed null and the last flag false.
            MethodInfo set = typeof(ArcApp.IWorker).Assembly.GetType("Helper").GetMethod("Set",
                new Type[] { typeof(System.ComponentModel.BackgroundWorker), typeof(ArcApp.IBaseWorker), typeof(ArcApp.IBaseWorkerWindow), typeof(Comm.Dev), typeof(List<Command>), typeof(bool) });
            return (bool)set.Invoke(null, new object[] { null, null, null, comm, commands, false });
        }

        [Fact]
        public void ArcCommandsOfARealModelGoThroughTheStandInDeviceAndARefusalFails()
        {
            Environment.SetEnvironmentVariable("StubDevices", "MRX 720=Helper test");
            IDevice dev = DeviceList.GetDevices()[0];
            Processor proc = Processor.Lookup(dev.Model);
            Speaker s = proc.getCaps().speakers[0];
            using (Comm.Dev comm = new Comm.Dev(dev))
            {
                Assert.True(Set(comm, proc.getArcModeEnterCommand(true)));
                Assert.True(Set(comm, proc.getArcChirpCommand(s)));
                Assert.True(Set(comm, proc.getStopArcChirpCommand()));
                Assert.True(Set(comm, proc.getArcModeExitCommand()));

                ((StubDevice)dev).Refuse = "ARCCRP";
                DateTime start = DateTime.Now;
                Assert.False(Set(comm, proc.getArcChirpCommand(s)));
                Assert.True(DateTime.Now - start < TimeSpan.FromSeconds(20));
                ((StubDevice)dev).Refuse = null;
            }
        }
    }
}
