/*
 * Updates a connected device's firmware from a background worker. The worker reads the device's
 * current version and picks an update, either a local .upd file chosen in InitialSetup or one
 * fetched through GetUpdateVersion. It then turns the update into commands, enters a mode through
 * proc, and sends the commands one at a time while reporting progress. After that it waits,
 * reconnects and reads the version again to confirm the update. State passes between calls through
 * fields: InitialSetup sets localFilename and the major/minor/build parsed from the file name, and
 * DoWork and isSelectedUpdateNewerVersion read them later. The folder last browsed is kept in the
 * current user's registry.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using FileDownload;
using DeviceComm;
using Microsoft.Win32;
using ProcessorLib;
using System.IO;
using System.Globalization;
using System.Threading;
using ArcApp;

partial class ProgrammingWorker : IWorker
{
    /// <summary>
    /// Returns the stored update folder. If the registry has no such key or value, it seeds the
    /// folder with the user's Personal (Documents) folder and writes that back, so the first call
    /// both returns and stores a default.
    /// </summary>
    string CheckLocalUpdatePathRegistry()
    {
        string strKeyName = "HKEY_CURRENT_USER\\";
        string strSubKey = @"Software\Paradigm\ARC2\Settings";
        string ValueName = "LocalUpdatePath", ValueContents;

        object val = Registry.GetValue(strKeyName + strSubKey, ValueName, null);
        if (val == null)
        {
            //Not present in registry. Set the initial value.
            ValueContents = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            UpdateLocalUpdatePathRegistry(ValueContents);
            val = ValueContents;
        }
        // A non-string registry value is turned into text here rather than rejected.
        return val.ToString();
    }
    /// <summary>
    /// The setter writes to the registry only when the folder actually changes, so picking the same
    /// folder again costs no registry write.
    /// </summary>
    string LocalUpdatePath
    {
       get { return localUpdatePath; }
        set
        {
            if (localUpdatePath != value)
            {
                localUpdatePath = value;
                UpdateLocalUpdatePathRegistry(value);
            }
        }
    }

    /// <summary>
    /// Extracts the 3 version numbers as integers from the string.
    /// The string must be in the format XX.YY.ZZ, where XX through ZZ are the 3 version numbers.
    /// Must not be empty.
    /// </summary>
    /// <param name="versionStr">String in the format XX.YY.ZZ.  May not begin with 'v'.</param>
    /// <param name="major">Out argument.  Version XX as an int if not null and all succeeded.</param>
    /// <param name="minor">Out argument.  Version YY as an int if not null and all succeeded.</param>
    /// <param name="build">Out argument.  Version ZZ as an int if not null and all succeeded.</param>
    /// <returns>True if the string could be parsed into the three components as ints.</returns>
    bool extractVersions(string versionStr, ref int major, ref int minor, ref int build)
    {
        // No trimming or prefix handling is done, so "v1.2.3" fails on its first part. "1.4.12"
        // gives 1, 4 and 12, while "1.4" fails the count check. Because the ref arguments are
        // passed straight to out, a failure on a later part leaves the earlier parts already
        // overwritten and sets the failing part to 0.
        string[] splitVersion = versionStr.Split('.');
        if (splitVersion.Length != 3)
        {
            return false;
        }
        if (!int.TryParse(splitVersion[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out major))
        {
            return false;
        }
        if (!int.TryParse(splitVersion[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out minor))
        {
            return false;
        }
        if (!int.TryParse(splitVersion[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out build))
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Compares the update's major/minor/build fields against the current version, field by field.
    /// For example, current 2.3.9 against update 2.4.0 has equal majors, then 4 &gt; 3, so it
    /// returns true. Equal versions return false.
    /// </summary>
    bool isSelectedUpdateNewerVersion(string currentVersion)
    {
        //Assumes the current version and update version are in the same format.
        int curMajor = -1, curMinor = -1, curBuild = -1;
        // DoWork passes "Unknown" when the version could not be read; that string fails to parse,
        // so the update counts as newer and proceeds.
        if (!extractVersions(currentVersion, ref curMajor, ref curMinor, ref curBuild))
        {
            //If the current version can't be parsed then assume the update file is newer.
            return true;
        }

        if (major > curMajor)
        {
            return true;
        }
        else if (major == curMajor)
        {
            if (minor > curMinor)
            {
                return true;
            }
            else if (minor == curMinor)
            {
                if (build > curBuild)
                {
                    return true;
                }
            }
        }
        return false;
    }
    bool TrySet(List<Command> command)
    {
        // Passes false as the final flag where both Set overloads pass true; DoWork uses this form
        // only for the exit command during cleanup.
        return Helper.TrySet(worker, this, window, comm, command, false);
    }
    bool Set(Command command)
    {
        return Helper.Set(worker, this, window, comm, command, true);
    }
    bool Set(List<Command> command)
    {
        return Helper.Set(worker, this, window, comm, command, true);
    }

    /// <summary>
    /// Gets the current firmware version from the device.
    /// </summary>
    /// <returns>The firmware version or null if the firmware version could not be read</returns>
    string GetCurrentFirmwareVersion()
    {
        // The query may be several commands. They are sent in order, and the first failure gives
        // null. The list must not be empty, because the answer is read from the last command's
        // result.
        List<CommandWithResult> versionQuery = fwproc.getFwVersion();
        foreach (Command command in versionQuery)
        {
            if (!Set(command))
            {
                return null;
            }
        }
        return versionQuery[versionQuery.Count - 1].result();
    }

    /// <summary>
    /// Makes up to six automatic attempts, sleeping 10 s after each failure (about a minute in
    /// all). After that it asks the user Retry or Cancel until a reconnect succeeds or the user
    /// cancels. Only CommException is caught; any other exception propagates to the caller.
    /// </summary>
    bool Reconnect()
    {
        //Attempt to reconnect automatically for a short period
        int count = 0;
        while(++count <= 6)
        {
            try
            {
                comm.Reconnect();
                return true;
            }
            catch (CommException)
            {
                System.Threading.Thread.Sleep(10000);
            }

        }
        //Automatic connect attempts just failed so allow user to retry connecting as long as they want
        while (true)
        {
            try
            {
                comm.Reconnect();
                return true;
            }
            catch (CommException ex)
            {
                if (MessageBox(window, "Lost connection with the system after attempting a firmware update." + "\n" + ex.Message, "Room Correction 2", MessageBoxButtons.RetryCancel, MessageBoxIcon.Error) == System.Windows.Forms.DialogResult.Cancel)
                {
                    break;
                }
                System.Threading.Thread.Sleep(10000);
            }
        }
        return false;
    }

    List<Command> GetUploadCommsLocal()
    {
        // The file and reader are closed when this method returns, so getUpdateCommands must read
        // everything it needs before returning.
        using (FileStream fs = new FileStream(localFilename, FileMode.Open, FileAccess.Read))
        using (BinaryReader br = new BinaryReader(fs))
        {
            return fwproc.getUpdateCommands(br, null);
        }
    }
   bool GetUploadComms()
    {
        try
        {
            // A null localFilename means no file was chosen in InitialSetup, so the commands come
            // from the remote source. Any exception from either path becomes an error box and a
            // false result.
            if (localFilename != null)
            {
                uploadComms = GetUploadCommsLocal();
            }
            else
            {
                uploadComms = GetUploadCommsRemote();
            }
            return true;
        }
        catch (Exception ex)
        {
            MessageBox(window, "Failed to get upload commands." + "\n" + ex.Message, "Room Correction 2", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
        }
    }
    string GetLocalFilename(System.Windows.Forms.IWin32Window window)
    {
        using (var dialog = new OpenFileDialog())
        {
            dialog.Filter = "Firmware Update files (*.upd)|*.upd";
            dialog.InitialDirectory = localUpdatePath;
            if (dialog.ShowDialog(window) != System.Windows.Forms.DialogResult.OK)
            {
                return null;
            }
            // The folder is remembered before the file name is validated, so it is kept even if
            // the file is then rejected.
            LocalUpdatePath = System.IO.Path.GetDirectoryName(dialog.FileName);
            string fullPath = dialog.FileName;
            int lastv = fullPath.LastIndexOf('v');
            if (lastv >= 0)
            {
                string noPath = fullPath.Substring(lastv + 1);
                newVersionString = noPath;
                if (noPath.EndsWith(".upd"))
                {
                    newVersionString = newVersionString.Substring(0, newVersionString.Length - 4);
                }
            }
            else
            {
                newVersionString = null;
            }
            // The parse writes straight into the major/minor/build fields that
            // isSelectedUpdateNewerVersion later reads. A null name (no 'v' in the path) makes
            // Split throw, and InitialSetup catches that and shows its error box.
            if (!extractVersions(newVersionString, ref major, ref minor, ref build))
            {
                System.Windows.Forms.MessageBox.Show(window, "Invalid update file selected", "Room Correction 2", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
            // This also rejects a part written as -1 in the file name, since -1 is the "not
            // parsed" value of the fields.
            if (newVersionString == null || major == -1 || minor == -1 || build == -1)
            {
                System.Windows.Forms.MessageBox.Show(window, "Invalid update file selected", "Room Correction 2", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
            return fullPath;
        }
    }
    public bool is_connected()
    {
        return comm != null && comm.Device.Connected;
    }
    /// <summary>
    /// Asks the question only when allowBrowseForFiles is set; otherwise it returns OK and leaves
    /// localFilename unchanged.
    /// </summary>
    public override DialogResult InitialSetup(System.Windows.Forms.IWin32Window window)
    {
        if (allowBrowseForFiles &&
            System.Windows.Forms.MessageBox.Show(window, "Would you like to manually select the update file?",
                "Room Correction 2", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
        {
            try
            {
                string fullPath = GetLocalFilename(window);
                // The field is assigned even when the dialog was cancelled, so cancelling clears
                // any earlier selection.
                localFilename = fullPath;
                if (fullPath == null)
                {
                    return System.Windows.Forms.DialogResult.Cancel;
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(window, "Failed to get upload commands." + "\n" + ex.Message, "Room Correction 2", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return System.Windows.Forms.DialogResult.Cancel;
            }
        }
        return System.Windows.Forms.DialogResult.OK;
    }

    public override string Caption { get { return "Programming..."; } }
    public override DialogResult DoWork(IBaseWorkerWindow wind, BackgroundWorker bw, DoWorkEventArgs args)
    {
        this.window = (IWorkerWindow)wind;
        this.worker = bw;

        // A failed connection returns before the try, so the cleanup in finally does not run for
        // it.
        comm = ConnectToDevice(window, dev);
        if (comm == null)
            return System.Windows.Forms.DialogResult.Cancel;
        try
        {
            UserAppendToLog(window, "Checking current version... ");

            string currentFirmwareVersion = GetCurrentFirmwareVersion();
            if (currentFirmwareVersion == null)
            {
                currentFirmwareVersion = "Unknown";
            }
            UserAppendToLog(window, String.Format("{0}\r\n", currentFirmwareVersion));

            // Only the remote path checks that the update is newer; a manually chosen file is
            // installed whatever its version.
            if (localFilename == null)
            {
                UserAppendToLog(window, string.Format("Checking for updates to {0}...\r\n", proc.Name));
                if (!GetUpdateVersion())
                {
                    UserAppendToLog(window, "Failed to get a new firmware update...\r\n");
                    Thread.Sleep(2000);
                    return System.Windows.Forms.DialogResult.Cancel;
                }
                if (!isSelectedUpdateNewerVersion(currentFirmwareVersion))
                {
                    UserAppendToLog(window, "System is up to date...\r\n");

                    Thread.Sleep(2000);
                    return System.Windows.Forms.DialogResult.Cancel;
                }
                UserAppendToLog(window, String.Format("Found version {0}\r\n", newVersionString));
            }

            UserAppendToLog(window, String.Format("Updating from {0} to {1}...\r\n", currentFirmwareVersion, newVersionString));
            if (!GetUploadComms())
            {
                return System.Windows.Forms.DialogResult.Cancel;
            }


            // The device must enter this mode before the upload; the 2 s pause follows the mode
            // change.
            if (!Set(proc.getArcModeEnterCommand(false)))
            {
                return System.Windows.Forms.DialogResult.Cancel;
            }
            Thread.Sleep(2000);

            UserAppendToLog(window, "Installing update...\r\n");
            // Only commands with a user description count toward progress, which runs from 0 to
            // 1000. With 4 described commands, progress after the third is 3*1000/4 = 750. When
            // none are described, n never increments and the division never runs.
            int totalWithUserUpdate = 0, n = 0;
            foreach (Command command in uploadComms)
            {
                if (!string.IsNullOrEmpty(command.userDescription()))
                {
                    ++totalWithUserUpdate;
                }
            }
            {
                List<Command> commands = new List<Command>();
                foreach (Command command in uploadComms)
                {
                    // A single list is reused so that each command is sent, and can fail, on its
                    // own.
                    commands.Clear();
                    commands.Add(command);
                    if (!Set(commands))
                    {
                        return System.Windows.Forms.DialogResult.Cancel;
                    }
                    if (!string.IsNullOrEmpty(command.userDescription()))
                    {
                        ++n;
                        SetProgress(window, n * 1000 / totalWithUserUpdate);
                    }
                }
            }
            UserAppendToLog(window, "Waiting for new update to restart...\r\n");

            // Gives the device 20 s to restart on the new firmware before any reconnect attempt.
            System.Threading.Thread.Sleep(20000);
            if (!Reconnect())
            {
                return System.Windows.Forms.DialogResult.Cancel;
            }

            UserAppendToLog(window, "Verifying new version...\r\n");
            // Success here means a version could be read. It is logged but not compared with
            // newVersionString.
            string newFirmwareVersion = GetCurrentFirmwareVersion();
            if (newFirmwareVersion == null)
            {
                string err = "Firmware update failed!!!\r\n";
                UserAppendToLog(window, err);
                MessageBox(window, err, "Room Correction 2", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return System.Windows.Forms.DialogResult.Cancel;
            }
            else
            {
                UserAppendToLog(window, String.Format("Successfully updated from version {0} to version {1}!!!\r\n", currentFirmwareVersion, newFirmwareVersion));
                Thread.Sleep(2000);
                return System.Windows.Forms.DialogResult.OK;
            }
        }
        finally
        {
            if (br != null)
                br.Close();
            // Leaving the mode and disconnecting happen only when allowBrowseForFiles is set. The
            // exit command goes through TrySet, and only when a connection object exists.
            if (allowBrowseForFiles)
            {
                if (comm != null)
                {
                    TrySet(proc.getArcModeExitCommand());
                }
                if (dev != null)
                    dev.disconnect();
            }
        }
    }

    ProcessorLib.Processor proc;
    DeviceComm.IDevice dev;
    Comm.Dev comm;
    ProcessorFirmware fwproc;
    IWorkerWindow window;
    BackgroundWorker worker;
    BinaryReader br;
    string newVersionString;
    List<Command> uploadComms;
    /// <summary>
    /// Null means the update comes from the remote source.
    /// </summary>
    string localFilename = null;
    /// <summary>
    /// A value of -1 means no version has been parsed yet.
    /// </summary>
    int major = -1, minor = -1, build = -1;
    /// <summary>
    /// Controls both the manual-file prompt in InitialSetup and the exit-and-disconnect cleanup in
    /// DoWork.
    /// </summary>
    bool allowBrowseForFiles=false;
    string localUpdatePath;
}
