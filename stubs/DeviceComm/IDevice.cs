// Stand-in for the device-discovery library's device handle (namespace DeviceComm): one processor
// that the program can connect to. The only implementation is StubDevice, listed by DeviceList.
namespace DeviceComm
{
    public interface IDevice
    {
        string Name { get; }
        string Model { get; }
        /// <summary>
        /// Where the device is reached ("stub:" and its name); the audio stream is opened from it.
        /// </summary>
        string Path { get; }
        bool Connected { get; }
        void disconnect();
    }
}
