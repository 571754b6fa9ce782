using System.Threading;

namespace CProcessorLib
{
    /// <summary>
    /// The program's lock around talking to the processor: whoever sends commands holds it.
    /// </summary>
    public static class FentetiaProc
    {
        private static readonly object deviceLock = new object();

        public static object Lock
        {
            get { return deviceLock; }
        }

        public static bool isLocked()
        {
            return Monitor.IsEntered(deviceLock);
        }
    }
}
