using System;
using System.Configuration;
using System.IO;

// Reads the stand-ins' settings: an environment variable of the same name, else the appSetting
// of the program's .config file.
namespace Stubs
{
    public static class Settings
    {
        public static string Get(string name)
        {
            string value = Environment.GetEnvironmentVariable(name);
            if (value == null)
                value = ConfigurationManager.AppSettings[name];
            return value;
        }

        /// <summary>
        /// Stand-in for the update server's address: the file:// URI (ending in '/') of the folder
        /// named by the setting "StubUpdateServer" (relative to the program's folder; "UpdateServer"
        /// when unset). It holds firmware/&lt;package&gt;_&lt;version&gt;.txt (the newest version, "X.Y.Z"),
        /// firmware/&lt;package&gt;_&lt;version&gt;.upd (its update file), program/version.txt (the program's newest
        /// version) and program/setup.exe (its installer).
        /// </summary>
        public static string UpdateServerUri
        {
            get
            {
                string folder = Get("StubUpdateServer");
                if (string.IsNullOrEmpty(folder))
                    folder = "UpdateServer";
                folder = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folder));
                return new Uri(folder.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar).AbsoluteUri;
            }
        }
    }
}
