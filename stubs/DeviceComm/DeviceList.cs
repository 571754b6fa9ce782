using System;
using System.Collections.Generic;
using Stubs;

// Stand-in for device discovery (namespace DeviceComm): instead of searching the network or USB,
// the devices are read from the setting "StubDevices", "model=name;model=name" (name optional, e.g.
// "MRX 720=Living room;SW112=Subwoofer"). The same model and name give the same device object on
// every call, so a test can set up a device before the program lists it.
namespace DeviceComm
{
    public static class DeviceList
    {
        private static readonly Dictionary<string, StubDevice> known = new Dictionary<string, StubDevice>();

        public static List<IDevice> GetDevices()
        {
            List<IDevice> list = new List<IDevice>();
            string setting = Settings.Get("StubDevices");
            if (string.IsNullOrEmpty(setting))
                return list;
            foreach (string entry in setting.Split(';'))
            {
                if (entry.Trim().Length == 0)
                    continue;
                string[] parts = entry.Split(new char[] { '=' }, 2);
                string model = parts[0].Trim();
                string name = parts.Length > 1 ? parts[1].Trim() : model;
                list.Add(Find(model, name));
            }
            return list;
        }

        /// <summary>
        /// The listed device whose Path is path, or null.
        /// </summary>
        internal static StubDevice FindByPath(string path)
        {
            foreach (IDevice d in GetDevices())
            {
                if (d.Path == path)
                    return (StubDevice)d;
            }
            return null;
        }

        private static StubDevice Find(string model, string name)
        {
            lock (known)
            {
                StubDevice d;
                if (!known.TryGetValue(model + "\n" + name, out d))
                {
                    d = new StubDevice(model, name);
                    known.Add(model + "\n" + name, d);
                }
                return d;
            }
        }
    }
}
