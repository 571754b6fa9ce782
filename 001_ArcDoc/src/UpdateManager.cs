/*
 * Drives a step-by-step update of ARC: checking for and downloading a newer release on a
 * background worker, and validating, prompting and launching the installer on the calling thread.
 * doNextUpdateStep reads the current state, runs every synchronous step in a loop, and stops when
 * it hands a check or download to the worker. workerCompleted stores the worker's result as the
 * new state and calls doNextUpdateStep again, so the chain continues until a step returns None.
 * UpdateStepCompleted fires after each step, with true only once the installer has started.
 */
using System;
using System.Net;
using System.Windows.Forms;
using System.Web;
using Microsoft.Win32;
using System.Diagnostics;
using System.ComponentModel;

// Purpose:
//	This class downloads the file that specifies the location and
//	version of the latest release of ARC, compares that to the current
//	running version of ARC and prompts the user if an update is necesssary.
//	It uses a background worker to run these various actions and raise
//	an event when each action completes.
//	UpdateManager also exposes a number of readonly properties to obtain
//	info about progress, etc.
// Cleanup:
//	Simply disposes a background worker to let it clean up.

partial class UpdateManager : Controller.IAutomaticUpdateManager, IDisposable
{
    /// <summary>
    /// Stages of the update chain; doNextUpdateStep moves between them, and UpdateStatus turns each
    /// one into menu text.
    /// </summary>
    private enum UpdateState
    {
        None,
        Checking,
        Validating,
        Downloading,
        ReadyToInstall,
        Installing,
        Error,
        UpToDate,
    }

    private UpdateState state = UpdateState.None;
    private bool autoUpdatesEnabled;
    private CredentialCache cache;
    /// <summary>
    /// Major, minor and build of the newer release; stays null until a version is known.
    /// </summary>
    private Tuple<int, int, int> newVersion;
    /// <summary>
    /// Set once the download is done; runUpdate starts this path as a process.
    /// </summary>
    private string filePath;
    private string errorStr;

    private readonly BackgroundWorker updBackgroundWorker;

    private string infoPath;
    private string basePath;

    public virtual event Controller.BackgroundWorkCompleted UpdateStepCompleted;

    /// <summary>
    /// Copies the delegate to a local first so a handler removed on another thread cannot leave a
    /// null between the check and the call.
    /// </summary>
    protected virtual void raise_UpdateStepCompleted(bool value)
    {
        var handler = UpdateStepCompleted;
        if (handler != null)
            handler(value);
    }

    public virtual bool AutoUpdatesEnabled
    {
        get
        {
            return autoUpdatesEnabled;
        }

        set
        {
            // Acts only on a real change, so setting the same value again neither writes the
            // registry nor restarts the chain.
            if (autoUpdatesEnabled != value)
            {
                autoUpdatesEnabled = value;
                UpdateAutoUpdatesRegistry(value);

                if (autoUpdatesEnabled)
                    doNextUpdateStep();
            }
        }
    }

    public virtual string UpdateStatus
    {
        get
        {
            switch (state)
            {
                case UpdateState.None:
                    // The ampersand marks the menu access key in Windows Forms.
                    return "Check for &updates...";

                case UpdateState.Checking:
                    return "Checking for updates...";

                case UpdateState.Validating:
                    // With newVersion 1.2.3 this reads "Download v1.2.3".
                    return "Download v" + NewVersion;

                case UpdateState.Downloading:
                    return "Downloading v" + NewVersion + "...";

                case UpdateState.ReadyToInstall:
                    return "Install v" + NewVersion + "...";

                case UpdateState.Installing:
                    return "Installing v" + NewVersion + "...";

                case UpdateState.Error:
                    return errorStr;

                case UpdateState.UpToDate:
                    return "No new updates found";

                default:
                    return "Internal Error";
            }
        }
    }

    public virtual bool AllowForceCheck
    {
        // True only in the states where doNextUpdateStep starts a check or runs a step on the
        // calling thread.
        get { return (state == UpdateState.None || state == UpdateState.ReadyToInstall || state == UpdateState.Validating); }
    }

    public virtual IWin32Window ParentWindow
    {
        get;
        set;
    }

    public virtual void doNextUpdateStep()
    {
        try
        {
            // Starting a second run while the worker is busy would throw anyway; this sends it
            // through the catch below, which sets the Error state.
            if (updBackgroundWorker.IsBusy)
                throw new Exception("Unexpected error, background thread is busy");

            bool isSuccess = false;

            for (; ; )
            {
                // None means "no further synchronous step". The loop then stops and leaves state
                // unchanged, as after starting the worker or a declined prompt.
                var nextState = UpdateState.None;

                switch (state)
                {
                    case UpdateState.None:
                    case UpdateState.Checking:
                        updBackgroundWorker.RunWorkerAsync(UpdateState.Checking);
                        break;

                    case UpdateState.Validating:
                        nextState = validateNewVersion();
                        break;

                    case UpdateState.Downloading:
                        updBackgroundWorker.RunWorkerAsync(UpdateState.Downloading);
                        break;

                    case UpdateState.ReadyToInstall:
                        nextState = promptUpdate();
                        break;

                    case UpdateState.Installing:
                        nextState = runUpdate();
                        // A successful installer launch returns None, so state stays Installing
                        // and the event reports true.
                        if (nextState != UpdateState.Error)
                            isSuccess = true;
                        break;
                }

                if (nextState == UpdateState.None)
                    break;
                // An Error result is stored here. On the next pass no case matches, nextState
                // stays None and the loop ends.
                state = nextState;
            }

            raise_UpdateStepCompleted(isSuccess);
        }
        catch (Exception ex)
        {
            state = UpdateState.Error;
            errorStr = ex.Message;
            raise_UpdateStepCompleted(false);
        }
    }

    public string NewVersion
    {
        get
        {
            // Returns "nullptr" rather than throwing when no version is known yet.
            return newVersion != null ?
                string.Format("{0}.{1}.{2}", newVersion.Item1, newVersion.Item2, newVersion.Item3) :
                "nullptr";
        }
    }

    public string FilePath
    {
        get { return this.filePath; }
    }

    public int Major
    {
        // Throws NullReferenceException while newVersion is null; this also applies to Minor and
        // Build.
        get { return newVersion.Item1; }
    }

    public int Minor
    {
        get { return newVersion.Item2; }
    }

    public int Build
    {
        get { return newVersion.Item3; }
    }


    public bool ReadyToDownload
    {
        // A known version with no file path means the installer has not been downloaded yet.
        get { return filePath == null && newVersion != null; }
    }

    public bool ReadyToRun
    {
        get { return filePath != null && newVersion != null; }
    }


    /// <summary>
    /// Runs on the worker thread. The returned state becomes e.Result, and a null result marks a
    /// failed check or download.
    /// </summary>
    private void doWork(object sender, DoWorkEventArgs e)
    {
        var opType = (UpdateState)e.Argument;

        if (opType == UpdateState.Checking)
        {
            if (checkForUpdates())
                e.Result = UpdateState.Validating;
            else
                e.Result = null;
        }
        else if (opType == UpdateState.Downloading)
        {
            if (downloadNewVersion())
                e.Result = UpdateState.ReadyToInstall;
            else
                e.Result = null;
        }
    }

    private void workerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
        // Applies the next state, reports the finished step, then continues the chain from that
        // state.
        if ((e.Error == null) && !e.Cancelled && e.Result != null)
        {
            state = (UpdateState)e.Result;
            raise_UpdateStepCompleted(false);
            doNextUpdateStep();
        }
        else
        {
            // A null result from a failed check or download also ends here, with the "Update
            // canceled" message.
            state = UpdateState.Error;

            if (e.Error != null)
                errorStr = e.Error.Message;
            else
                errorStr = "Update canceled";

            raise_UpdateStepCompleted(false);
        }
    }

    private UpdateState promptUpdate()
    {
        // The user is asked only when automatic updates are enabled; otherwise this goes straight
        // to Installing. A declined prompt keeps ReadyToInstall, so a later call asks again.
        if (AutoUpdatesEnabled &&
                MessageBox.Show(ParentWindow,
                    string.Format("A newer version of ARC is available: {0}\nWould you like to install it?\n", NewVersion),
                    Module1.ProductName(),
                    MessageBoxButtons.YesNo) != DialogResult.Yes)
            return UpdateState.None;

        return UpdateState.Installing;
    }

    private UpdateState runUpdate()
    {
        var proc = Process.Start(filePath);
        // A null process is treated as a failed launch.
        if (proc != null)
            return UpdateState.None;

        errorStr = "Failed to start the installer";
        return UpdateState.Error;
    }

    public void NoOp()
    {
    }

    /// <summary>
    /// Follows the standard dispose pattern; only the worker needs releasing, and only on an
    /// explicit Dispose call.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            updBackgroundWorker.Dispose();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
