using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using FileDownload;
using Microsoft.Win32;
using ProcessorLib;

/// <summary>
/// The firmware update worker's setup and its talk to the update server.
/// </summary>
partial class ProgrammingWorker
{
    public ProgrammingWorker(Processor proc, DeviceComm.IDevice dev, ProcessorFirmware fwproc, bool allowBrowseForFiles)
    {
        this.proc = proc;
        this.dev = dev;
        this.fwproc = fwproc;
        this.allowBrowseForFiles = allowBrowseForFiles;
        this.localUpdatePath = CheckLocalUpdatePathRegistry();
    }

    void UpdateLocalUpdatePathRegistry(string path)
    {
        Registry.SetValue(UpdateManager.SettingsKey, "LocalUpdatePath", path);
    }

    /// <summary>The update server's folder of firmware for this model's package.</summary>
    static string FirmwareUri(string name)
    {
        return Stubs.Settings.UpdateServerUri + "firmware/" + name;
    }

    /// <summary>
    /// Reads the newest firmware version for this model from the update server into
    /// newVersionString and major/minor/build.
    /// </summary>
    bool GetUpdateVersion()
    {
        ProcessorFirmware.FwInfo info = (ProcessorFirmware.FwInfo)fwproc.GetFwInfo();
        using (MemoryStream ms = new MemoryStream())
        {
            if (!Downloader.DownloadFile(FirmwareUri(info.infoFile), ms))
                return false;
            newVersionString = Encoding.ASCII.GetString(ms.ToArray()).Trim();
        }
        return extractVersions(newVersionString, ref major, ref minor, ref build);
    }

    /// <summary>The update file from the update server, as the commands that send it.</summary>
    List<Command> GetUploadCommsRemote()
    {
        ProcessorFirmware.FwInfo info = (ProcessorFirmware.FwInfo)fwproc.GetFwInfo();
        MemoryStream ms = new MemoryStream();
        if (!Downloader.DownloadFile(FirmwareUri(info.fwfile), ms))
            throw new IOException("Could not download " + info.fwfile);
        ms.Position = 0;
        br = new BinaryReader(ms);
        return fwproc.getUpdateCommands(br, info.fwfile);
    }
}
