using System;
using DeviceComm;

// Stand-in for the transport library's connection to a processor (namespace Comm): it carries
// text commands to the stand-in device (DeviceComm.StubDevice) and brings back its reply. A
// command in angle brackets that starts with "<GET" ("<GET>", "<GET_IGNORE_FAILURE>") is no text
// for the device: it reads the last reply again.
namespace Comm
{
    public class Dev : IDisposable
    {
        private readonly IDevice device;
        private string lastReply;
        private bool disposed;

        /// <summary>
        /// Connects to device; throws CommException when it does not answer.
        /// </summary>
        public Dev(IDevice device)
        {
            this.device = device;
            Reconnect();
        }

        public IDevice Device
        {
            get { return device; }
        }

        public void Reconnect()
        {
            StubDevice stub = device as StubDevice;
            if (stub == null)
                throw new CommException("Unknown device", device == null ? null : device.Path);
            stub.Connect();
            lastReply = null;
            disposed = false;
        }

        /// <summary>
        /// Sends one command and returns the device's reply, or null when it gives none.
        /// Throws CommException when the connection is closed.
        /// </summary>
        public string Send(string command)
        {
            if (disposed || !device.Connected)
                throw new CommException("Not connected", device.Path);
            if (command != null && command.StartsWith("<GET"))
                return lastReply;
            lastReply = ((StubDevice)device).Answer(command);
            return lastReply;
        }

        public void Dispose()
        {
            disposed = true;
        }
    }
}
