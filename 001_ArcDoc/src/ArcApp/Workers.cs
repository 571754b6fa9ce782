using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using ProcessorLib;

namespace ArcApp
{
    /// <summary>
    /// A window that shows a worker's log and progress. Its members may be called from the
    /// worker's thread; they reach the window on its own thread.
    /// </summary>
    public interface IBaseWorkerWindow : IWin32Window
    {
        DialogResult ShowMessage(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon);
        void AppendToLog(string text);
        void SetProgress(int permille);
    }

    /// <summary>The quick measurement's window: shows each new curve (called from the worker's thread).</summary>
    public interface IQuickMeasurementWindow : IBaseWorkerWindow
    {
        void ShowCurve(MeasurementCurve curve, string speakerName, double refLevelOffset);
    }

    /// <summary>What the workers share: talking to their window from the worker thread.</summary>
    public abstract class IBaseWorker
    {
        protected DialogResult MessageBox(IBaseWorkerWindow window, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return window.ShowMessage(text, caption, buttons, icon);
        }

        protected internal void UserAppendToLog(IBaseWorkerWindow window, string text)
        {
            window.AppendToLog(text);
        }

        protected void SetProgress(IBaseWorkerWindow window, int permille)
        {
            window.SetProgress(permille);
        }

        /// <summary>
        /// Connects to dev; a device that can't be reached is logged and told to the user, and
        /// gives null.
        /// </summary>
        protected Comm.Dev ConnectToDevice(IBaseWorkerWindow window, DeviceComm.IDevice dev)
        {
            try
            {
                UserAppendToLog(window, String.Format("Connecting to device: {0} ...", dev.Name));
                return new Comm.Dev(dev);
            }
            catch (DeviceComm.CommException ex)
            {
                String msg = string.Format("Could not connect to target device: {0}\r\n{1}\r\n{2}", dev.Name, ex.Message, ex.Details);
                UserAppendToLog(window, msg);
                MessageBox(window, msg, "Room Correction 2", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
        }

        public abstract string Caption { get; }

        public abstract DialogResult InitialSetup(IWin32Window window);
    }

    /// <summary>A job run once in an IWorkerWindow: InitialSetup on the UI thread, then DoWork.</summary>
    public abstract class IWorker : IBaseWorker
    {
        public abstract DialogResult DoWork(IBaseWorkerWindow wind, BackgroundWorker bw, DoWorkEventArgs args);
    }

    /// <summary>The quick measurement's worker, driven by its IQuickMeasurementWindow.</summary>
    public abstract class IQuickMeasurementWorker : IBaseWorker
    {
        public abstract DialogResult Connect(IWin32Window wind, ref List<Profile> profileList, ref List<Speaker> spkrList, ref bool canMeasureWithArcOn, ref bool canMeasureWithBassManagementOn);

        public abstract void Disconnect(IBaseWorkerWindow wind, BackgroundWorker bw, DoWorkEventArgs args);

        /// <summary>Measures speaker s continuously, until bw is cancelled.</summary>
        public abstract void Measure(IBaseWorkerWindow wind, BackgroundWorker bw, DoWorkEventArgs args, Profile p, Speaker s, bool arcOn, bool bassManagementOn);
    }

    /// <summary>
    /// The modal window of an IWorker: runs InitialSetup, then DoWork on a BackgroundWorker while
    /// showing the worker's Caption, log and progress; closes with DoWork's result.
    /// </summary>
    public abstract class IWorkerWindow : Form, IBaseWorkerWindow
    {
        public static IWorkerWindow Create(IWorker worker)
        {
            return new WorkerWindow(worker);
        }

        public abstract DialogResult RunModal(IWin32Window owner);

        public abstract DialogResult ShowMessage(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon);

        public abstract void AppendToLog(string text);

        public abstract void SetProgress(int permille);
    }

    internal class WorkerWindow : IWorkerWindow
    {
        private readonly IWorker worker;
        private readonly TextBox log = new TextBox();
        private readonly ProgressBar progress = new ProgressBar();
        private readonly BackgroundWorker bw = new BackgroundWorker();
        private DialogResult workResult = DialogResult.Cancel;

        public WorkerWindow(IWorker worker)
        {
            this.worker = worker;
            Text = worker.Caption;
            ClientSize = new System.Drawing.Size(480, 300);
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = false;
            log.Multiline = true;
            log.ReadOnly = true;
            log.ScrollBars = ScrollBars.Vertical;
            log.SetBounds(10, 10, 460, 240);
            progress.Maximum = 1000;
            progress.SetBounds(10, 260, 460, 25);
            Controls.Add(log);
            Controls.Add(progress);
            bw.DoWork += (s, e) => { workResult = worker.DoWork(this, bw, e); };
            bw.RunWorkerCompleted += (s, e) =>
            {
                if (e.Error != null)
                    System.Windows.Forms.MessageBox.Show(this, e.Error.Message, worker.Caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                DialogResult = e.Error == null ? workResult : DialogResult.Cancel;
            };
            Shown += (s, e) => bw.RunWorkerAsync();
        }

        public override DialogResult RunModal(IWin32Window owner)
        {
            if (worker.InitialSetup(owner) != DialogResult.OK)
                return DialogResult.Cancel;
            ShowDialog(owner);
            return workResult;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // the work can't be stopped half way (a device may be half programmed)
            if (bw.IsBusy)
                e.Cancel = true;
            base.OnFormClosing(e);
        }

        public override DialogResult ShowMessage(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return ShowMessage(this, text, caption, buttons, icon);
        }

        public override void AppendToLog(string text)
        {
            AppendToLog(log, text);
        }

        /// <summary>A message box over owner, shown on owner's thread.</summary>
        internal static DialogResult ShowMessage(Control owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            if (owner.InvokeRequired)
                return (DialogResult)owner.Invoke(new Func<DialogResult>(() => ShowMessage(owner, text, caption, buttons, icon)));
            return System.Windows.Forms.MessageBox.Show(owner, text, caption, buttons, icon);
        }

        /// <summary>Adds text to the log as a line, on the log's thread.</summary>
        internal static void AppendToLog(TextBox log, string text)
        {
            if (log.InvokeRequired)
            {
                log.BeginInvoke(new Action<TextBox, string>(AppendToLog), log, text);
                return;
            }
            log.AppendText(text.EndsWith("\n") ? text : text + Environment.NewLine);
        }

        public override void SetProgress(int permille)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<int>(SetProgress), permille);
                return;
            }
            progress.Value = Math.Max(0, Math.Min(1000, permille));
        }
    }
}
