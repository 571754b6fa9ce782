using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using FileDownload;
using Microsoft.Win32;

/// <summary>
/// The update manager's setup and its talk to the update server: program/version.txt holds the
/// newest version "X.Y.Z", program/setup.exe its installer.
/// </summary>
partial class UpdateManager
{
    /// <summary>The program's settings in the registry (also the firmware update's local path).</summary>
    internal const string SettingsKey = @"HKEY_CURRENT_USER\Software\Paradigm\ARC2\Settings";

    public UpdateManager()
    {
        updBackgroundWorker = new BackgroundWorker();
        updBackgroundWorker.DoWork += new DoWorkEventHandler(doWork);
        updBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(workerCompleted);
        cache = new CredentialCache();
        basePath = Stubs.Settings.UpdateServerUri + "program/";
        infoPath = basePath + "version.txt";
        object val = Registry.GetValue(SettingsKey, "AutoUpdatesEnabled", null);
        autoUpdatesEnabled = val != null && Convert.ToInt32(val, CultureInfo.InvariantCulture) != 0;
    }

    void UpdateAutoUpdatesRegistry(bool enabled)
    {
        Registry.SetValue(SettingsKey, "AutoUpdatesEnabled", enabled ? 1 : 0, RegistryValueKind.DWord);
    }

    /// <summary>Reads the newest version from the update server into newVersion.</summary>
    private bool checkForUpdates()
    {
        using (MemoryStream ms = new MemoryStream())
        {
            if (!Downloader.DownloadFile(infoPath, ms, cache))
                return false;
            Version v;
            if (!Version.TryParse(Encoding.ASCII.GetString(ms.ToArray()).Trim(), out v) || v.Build < 0)
                return false;
            newVersion = Tuple.Create(v.Major, v.Minor, v.Build);
        }
        return true;
    }

    private UpdateState validateNewVersion()
    {
        return Module1.CheckIfNewer(Major, Minor, Build) ? UpdateState.Downloading : UpdateState.UpToDate;
    }

    /// <summary>Downloads the installer into a local file, filePath.</summary>
    private bool downloadNewVersion()
    {
        string path = Path.Combine(Path.GetTempPath(), "RoomCorrectionSetup_" + NewVersion + ".exe");
        using (FileStream fs = new FileStream(path, FileMode.Create))
        {
            if (!Downloader.DownloadFile(basePath + "setup.exe", fs, cache))
                return false;
        }
        filePath = path;
        return true;
    }
}
