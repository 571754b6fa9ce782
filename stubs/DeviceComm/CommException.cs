using System;

// Stand-in for the transport library's error (namespace DeviceComm): thrown by Comm.Dev and
// AudioStreamer when a device cannot be reached.
namespace DeviceComm
{
    public class CommException : Exception
    {
        private readonly string details;

        public CommException(string message, string details) : base(message)
        {
            this.details = details;
        }

        public string Details
        {
            get { return details; }
        }
    }
}
