/*
 * Drives a quick measurement through an IQuickMeasurementWorker. Connect fills the profile and
 * speaker lists and enables the ARC and bass-management boxes the worker allows. Start copies the
 * choices into fields and runs the worker's Measure on a BackgroundWorker; Stop or closing the
 * window cancels it. The worker reports back through ShowCurve, ShowMessage and AppendToLog,
 * possibly from the background thread; ShowCurve moves to the UI thread and keeps only the latest
 * curve. UpdateButtons derives the Enabled state of the buttons and lists from two facts: whether
 * a device is connected and whether bw is busy.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CGraph;
using ProcessorLib;

namespace ArcApp
{
    /// <summary>
    /// The quick measurement: connects through its worker, lets the user pick profile, speaker,
    /// ARC on/off and bass management, measures continuously and shows each new curve.
    /// </summary>
    internal class QuickMeasurementWindow : Form, IQuickMeasurementWindow
    {
        private readonly IQuickMeasurementWorker worker;
        /// <summary>
        /// IsBusy is the one test this window uses for a running measurement.
        /// </summary>
        private readonly BackgroundWorker bw = new BackgroundWorker();
        private readonly Button connectButton = new Button(), startButton = new Button(), stopButton = new Button(), disconnectButton = new Button();
        private readonly ComboBox profileBox = new ComboBox(), speakerBox = new ComboBox();
        private readonly CheckBox arcOnBox = new CheckBox(), bassManagementBox = new CheckBox();
        private readonly Label status = new Label();
        private readonly TextBox log = new TextBox();
        private readonly CGraphControl graph = new CGraphControl();
        /// <summary>
        /// The curve on the graph, owned here: each replaced curve, and the last one when the
        /// window is disposed, is disposed.
        /// </summary>
        private MeasurementCurve shown;
        private int curveCount;
        /// <summary>
        /// closeWhenStopped marks a close that waits until the running measurement has ended.
        /// </summary>
        private bool connected, closeWhenStopped;
        /// <summary>
        /// These hold the choices made at Start; the background work reads them instead of the
        /// controls, which belong to the UI thread.
        /// </summary>
        private Profile profile;
        private Speaker speaker;
        private bool arcOn, bassManagementOn;

        public QuickMeasurementWindow(IQuickMeasurementWorker worker)
        {
            this.worker = worker;
            Text = worker.Caption;
            ClientSize = new Size(900, 600);
            StartPosition = FormStartPosition.CenterParent;
            FlowLayoutPanel choices = new FlowLayoutPanel();
            choices.Dock = DockStyle.Top;
            choices.AutoSize = true;
            AddButton(choices, connectButton, "connect", "&Connect...", connect_Click);
            profileBox.DropDownStyle = speakerBox.DropDownStyle = ComboBoxStyle.DropDownList;
            profileBox.Width = speakerBox.Width = 150;
            profileBox.Name = "profile";
            speakerBox.Name = "speaker";
            arcOnBox.Text = "ARC on";
            bassManagementBox.Text = "Bass management";
            arcOnBox.AutoSize = bassManagementBox.AutoSize = true;
            choices.Controls.AddRange(new Control[] { profileBox, speakerBox, arcOnBox, bassManagementBox });
            AddButton(choices, startButton, "start", "&Start", start_Click);
            AddButton(choices, stopButton, "stop", "S&top", stop_Click);
            AddButton(choices, disconnectButton, "disconnect", "&Disconnect", disconnect_Click);
            status.Dock = DockStyle.Bottom;
            log.Dock = DockStyle.Bottom;
            log.Multiline = log.ReadOnly = true;
            log.ScrollBars = ScrollBars.Vertical;
            log.Height = 80;
            graph.Dock = DockStyle.Fill;
            Controls.Add(graph);
            Controls.Add(choices);
            Controls.Add(status);
            Controls.Add(log);
            bw.WorkerSupportsCancellation = true;
            // Runs on a background thread, with bw and e handed to the worker's Measure.
            bw.DoWork += (s, e) => worker.Measure(this, bw, e, profile, speaker, arcOn, bassManagementOn);
            // Runs back on the UI thread that started the work; an exception thrown by Measure
            // arrives as e.Error and is shown before the buttons refresh.
            bw.RunWorkerCompleted += (s, e) =>
            {
                if (e.Error != null)
                    ShowMessage(e.Error.Message, worker.Caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                UpdateButtons();
                // Set by OnFormClosing; by now IsBusy is false, so this second Close goes through.
                if (closeWhenStopped)
                    Close();
            };
            UpdateButtons();
        }

        private static void AddButton(Control parent, Button b, string name, string text, EventHandler click)
        {
            b.Name = name;
            b.Text = text;
            b.AutoSize = true;
            b.Click += click;
            parent.Controls.Add(b);
        }

        private void UpdateButtons()
        {
            bool busy = bw.IsBusy;
            connectButton.Enabled = !connected;
            // Start needs a connection, no running measurement and a chosen speaker.
            startButton.Enabled = connected && !busy && speakerBox.SelectedItem != null;
            stopButton.Enabled = busy;
            disconnectButton.Enabled = connected && !busy;
            // The lists lock while measuring, so the selection shown matches the fields Measure
            // was started with.
            profileBox.Enabled = speakerBox.Enabled = connected && !busy;
        }

        /// <summary>
        /// Selects the first item when there is one; a null list only clears the box, which
        /// disconnecting relies on.
        /// </summary>
        private static void Fill(ComboBox box, System.Collections.IList items)
        {
            box.Items.Clear();
            if (items == null)
                return;
            foreach (object o in items)
                box.Items.Add(o);
            if (box.Items.Count > 0)
                box.SelectedIndex = 0;
        }

        private void connect_Click(object sender, EventArgs e)
        {
            List<Profile> profiles = null;
            List<Speaker> speakers = null;
            bool canArcOn = false, canBassManagement = false;
            // Anything but OK leaves the window disconnected and the lists as they were.
            if (worker.Connect(this, ref profiles, ref speakers, ref canArcOn, ref canBassManagement) != DialogResult.OK)
                return;
            connected = true;
            Fill(profileBox, profiles);
            Fill(speakerBox, speakers);
            arcOnBox.Enabled = canArcOn;
            bassManagementBox.Enabled = canBassManagement;
            arcOnBox.Checked = bassManagementBox.Checked = false;
            UpdateButtons();
        }

        private void start_Click(object sender, EventArgs e)
        {
            // Guards a second run, because RunWorkerAsync throws while the worker is busy.
            if (bw.IsBusy || speakerBox.SelectedItem == null)
                return;
            profile = (Profile)profileBox.SelectedItem;
            speaker = (Speaker)speakerBox.SelectedItem;
            // A disabled box counts as off even when it is checked.
            arcOn = arcOnBox.Enabled && arcOnBox.Checked;
            bassManagementOn = bassManagementBox.Enabled && bassManagementBox.Checked;
            curveCount = 0;
            bw.RunWorkerAsync();
            UpdateButtons();
        }

        private void stop_Click(object sender, EventArgs e)
        {
            // Only requests cancellation; the buttons change when RunWorkerCompleted runs.
            bw.CancelAsync();
        }

        private void disconnect_Click(object sender, EventArgs e)
        {
            if (bw.IsBusy)
                return;
            worker.Disconnect(this, null, null);
            connected = false;
            Fill(profileBox, null);
            Fill(speakerBox, null);
            UpdateButtons();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // the measurement stops first; then the window closes
            if (bw.IsBusy)
            {
                // Cancelling this close and setting closeWhenStopped makes RunWorkerCompleted call
                // Close again; that second attempt finds the worker idle and disconnects through
                // the branch below when still connected.
                closeWhenStopped = true;
                bw.CancelAsync();
                e.Cancel = true;
            }
            else if (connected)
                disconnect_Click(this, EventArgs.Empty);
            base.OnFormClosing(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && shown != null)
            {
                shown.Dispose();
                shown = null;
            }
            base.Dispose(disposing);
        }

        public void ShowCurve(MeasurementCurve curve, string speakerName, double refLevelOffset)
        {
            // Measure may call this from the background thread; BeginInvoke queues the call on the
            // UI thread without waiting, and the curve is taken over when the queued call runs.
            if (InvokeRequired)
            {
                BeginInvoke(new Action<MeasurementCurve, string, double>(ShowCurve), curve, speakerName, refLevelOffset);
                return;
            }
            List<CurveData> curves = new List<CurveData>();
            Controller.ArcController.AddCurve(curves, curve, Color.Blue);
            graph.SetData(curves, null);
            // The previous curve is disposed only after the graph has the new data; the new curve
            // is kept until it is replaced or the window is disposed.
            if (shown != null)
                shown.Dispose();
            shown = curve;
            ++curveCount;
            // For example, the third curve of a speaker named Left at offset -1.5 reads "Left:
            // curve 3 (reference level offset -1.5 dB)".
            status.Text = string.Format("{0}: curve {1} (reference level offset {2} dB)", speakerName, curveCount, refLevelOffset);
        }

        public DialogResult ShowMessage(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return WorkerWindow.ShowMessage(this, text, caption, buttons, icon);
        }

        public void AppendToLog(string text)
        {
            WorkerWindow.AppendToLog(log, text);
        }

        /// <summary>A continuous measurement has no end to show.</summary>
        public void SetProgress(int permille)
        {
        }
    }
}
