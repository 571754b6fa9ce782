/*
 * Runs the main window around one ArcController, which holds the document; after each command,
 * UpdateView rebuilds the title, the menu states and the profile list. Each refresh cascades:
 * UpdateView selects the first profile, that fills the speaker list and selects its first entry,
 * and that draws the curves. Opening and saving show failures in a message box and keep the
 * current controller. Printing and print preview build a new report from the controller each time.
 */
namespace ArcApp
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;
    using System.Drawing.Printing;
    using System.Windows.Forms;

    using CGraph;
    using Controller;
    using ProcessorLib;

    /// <summary>
    /// The program's main window: the File menu, a choice of profile and speaker, and the graph of
    /// that speaker's measured, target and corrected curves.
    /// </summary>
    public partial class MainWindow : Form
    {
        /// <summary>
        /// Replaced whole when a document opens; handlers read the document through it at each
        /// call.
        /// </summary>
        private ArcController controller;
        private string logFilename;
        /// <summary>
        /// True in the automatic (/Auto) mode: target customisation takes no dialog.
        /// </summary>
        protected bool autoMode;

        protected MenuStrip menuStrip;
        protected ToolStripMenuItem fileMenu;
        protected ToolStripMenuItem deviceMenu;
        private ToolStripMenuItem saveAsItem;
        private ToolStripMenuItem printPreviewItem;
        private ToolStripMenuItem printItem;
        private ComboBox profileBox;
        private ComboBox speakerBox;
        private CGraphControl graph;

        public MainWindow(string inFilename, string logFilename)
        {
            this.logFilename = logFilename;
            this.InitializeComponent();
            // An empty document comes first so the window has a controller even when no file is
            // given or the file fails to open.
            this.controller = new ArcController(new ArcDocument(null, this), null);
            if (inFilename != null)
                this.OpenDocument(inFilename);
            this.UpdateView();
        }

        private void InitializeComponent()
        {
            this.menuStrip = new MenuStrip();
            this.fileMenu = new ToolStripMenuItem("&File");
            this.saveAsItem = new ToolStripMenuItem("Save &As...", null, new EventHandler(this.saveAs_Click));
            this.printPreviewItem = new ToolStripMenuItem("Print Pre&view...", null, new EventHandler(this.printPreview_Click));
            this.printItem = new ToolStripMenuItem("&Print...", null, new EventHandler(this.print_Click));
            this.fileMenu.DropDownItems.Add(new ToolStripMenuItem("&Open...", null, new EventHandler(this.open_Click)));
            this.fileMenu.DropDownItems.Add(this.saveAsItem);
            this.fileMenu.DropDownItems.Add(new ToolStripSeparator());
            this.customiseItem = new ToolStripMenuItem("&Customise Targets...", null, new EventHandler(this.customise_Click));
            this.fileMenu.DropDownItems.Add(this.customiseItem);
            this.fileMenu.DropDownOpening += new EventHandler(this.fileMenu_DropDownOpening);
            this.fileMenu.DropDownItems.Add(new ToolStripMenuItem("&Info...", null, new EventHandler(this.info_Click)));
            this.fileMenu.DropDownItems.Add(this.printPreviewItem);
            this.fileMenu.DropDownItems.Add(this.printItem);
            this.fileMenu.DropDownItems.Add(new ToolStripSeparator());
            this.fileMenu.DropDownItems.Add(new ToolStripMenuItem("E&xit", null, new EventHandler(this.exit_Click)));
            this.menuStrip.Items.Add(this.fileMenu);
            this.deviceMenu = new ToolStripMenuItem("&Device");
            this.deviceMenu.DropDownItems.Add(new ToolStripMenuItem("&Measure...", null, new EventHandler(this.measure_Click)));
            this.uploadItem = new ToolStripMenuItem("&Upload EQ...", null, new EventHandler(this.upload_Click));
            this.deviceMenu.DropDownItems.Add(this.uploadItem);
            this.deviceMenu.DropDownOpening += delegate { this.uploadItem.Enabled = this.controller.Document.HasValidEqResults(); };
            this.deviceMenu.DropDownItems.Add(new ToolStripMenuItem("&Quick Measurement...", null, new EventHandler(this.quickMeasurement_Click)));
            this.deviceMenu.DropDownItems.Add(new ToolStripMenuItem("&Firmware Update...", null, new EventHandler(this.firmwareUpdate_Click)));
            this.menuStrip.Items.Add(this.deviceMenu);
            this.menuStrip.Items.Add(new ToolStripMenuItem("&Help", null, this.CreateUpdateItem()));

            FlowLayoutPanel choices = new FlowLayoutPanel();
            choices.Dock = DockStyle.Top;
            choices.AutoSize = true;
            this.profileBox = new ComboBox();
            this.profileBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.profileBox.Width = 200;
            this.profileBox.SelectedIndexChanged += new EventHandler(this.profileBox_SelectedIndexChanged);
            this.speakerBox = new ComboBox();
            this.speakerBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.speakerBox.Width = 200;
            this.speakerBox.SelectedIndexChanged += new EventHandler(this.speakerBox_SelectedIndexChanged);
            Label profileLabel = new Label();
            profileLabel.Text = "Profile:";
            profileLabel.AutoSize = true;
            profileLabel.Anchor = AnchorStyles.Left;
            Label speakerLabel = new Label();
            speakerLabel.Text = "Speaker:";
            speakerLabel.AutoSize = true;
            speakerLabel.Anchor = AnchorStyles.Left;
            choices.Controls.Add(profileLabel);
            choices.Controls.Add(this.profileBox);
            choices.Controls.Add(speakerLabel);
            choices.Controls.Add(this.speakerBox);

            this.graph = new CGraphControl();
            this.graph.Dock = DockStyle.Fill;

            this.SuspendLayout();
            this.Controls.Add(this.graph);
            this.Controls.Add(choices);
            this.Controls.Add(this.menuStrip);
            this.MainMenuStrip = this.menuStrip;
            this.ClientSize = new Size(900, 650);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Name = "MainWindow";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Opens a document; a file that fails to load says why and leaves the open one in place.
        /// </summary>
        private void OpenDocument(string path)
        {
            try
            {
                // Assigned only when Open returns, so a throw leaves the previous controller and
                // its document in place.
                this.controller = ArcController.Open(path, this);
                Trace.WriteLine("Opened " + path);
            }
            catch (Exception e)
            {
                Trace.WriteLine("Failed to open " + path + ": " + e);
                MessageBox.Show(this, string.Format("Could not open '{0}':\n{1}", path, e.Message), Module1.ProductName(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Refreshes the title, the commands the document allows and the profile choice.
        /// </summary>
        private void UpdateView()
        {
            ArcDocument doc = this.controller.Document;
            // For example, a controller file name of C:\rooms\den.xml gives "den.xml - " followed
            // by the product name; with no file name the title is the product name alone.
            this.Text = (this.controller.FileName != null ? System.IO.Path.GetFileName(this.controller.FileName) + " - " : "") + Module1.ProductName();
            this.saveAsItem.Enabled = doc.Proc != null;
            this.printPreviewItem.Enabled = this.printItem.Enabled = doc.HasValidMeasurements();
            this.profileBox.Items.Clear();
            foreach (Profile p in this.controller.GetProfiles())
                this.profileBox.Items.Add(p);
            // Setting SelectedIndex to 0 raises SelectedIndexChanged, whose handler fills the
            // speakers and, through them, draws the graph.
            if (this.profileBox.Items.Count > 0)
                this.profileBox.SelectedIndex = 0;
            else
            {
                // With no profile to select, the speaker list is emptied here and ShowCurves,
                // finding no selection, clears the graph.
                this.speakerBox.Items.Clear();
                this.ShowCurves();
            }
        }

        private void ShowCurves()
        {
            Profile p = this.profileBox.SelectedItem as Profile;
            Speaker s = this.speakerBox.SelectedItem as Speaker;
            // Either list may be empty, for example for a document without measurements; then the
            // graph gets no curves.
            if (p == null || s == null)
            {
                this.graph.SetData(null, 0, null, 0);
                return;
            }
            // The second argument is the profile's reference level raised by 15, e.g. 75 for a
            // level of 60; the caption joins the controller's text for the profile with the
            // speaker's name.
            this.graph.SetData(this.controller.GetDisplayCurves(p, s, true, true, true, true), this.controller.GetRefLevel(p) + 15, null, 0);
            this.graph.Caption.Name = this.controller[p] + " " + s.Name;
        }

        private void profileBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The speaker list depends on the profile, so it is rebuilt on each change; selecting
            // its first entry raises the speaker event and draws, and an empty list clears the
            // graph directly.
            this.speakerBox.Items.Clear();
            Profile p = this.profileBox.SelectedItem as Profile;
            if (p != null)
                foreach (Speaker s in this.controller.GetSpeakers(p))
                    this.speakerBox.Items.Add(s);
            if (this.speakerBox.Items.Count > 0)
                this.speakerBox.SelectedIndex = 0;
            else
                this.ShowCurves();
        }

        private void speakerBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.ShowCurves();
        }

        private void open_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Filter = "ARC documents (*.xml)|*.xml|All files (*.*)|*.*";
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return;
                this.OpenDocument(dlg.FileName);
                // Runs even when opening failed, redrawing the document that is still in place.
                this.UpdateView();
            }
        }

        private void saveAs_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.Filter = "ARC documents (*.xml)|*.xml|All files (*.*)|*.*";
                dlg.FileName = this.controller.FileName;
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return;
                try
                {
                    this.controller.SaveAs(dlg.FileName);
                    Trace.WriteLine("Saved " + dlg.FileName);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, string.Format("Could not save '{0}':\n{1}", dlg.FileName, ex.Message), Module1.ProductName(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
                // Refreshes after success and failure alike, so the title picks up a new file
                // name.
                this.UpdateView();
            }
        }

        private void info_Click(object sender, EventArgs e)
        {
            using (EditInfoWindow dlg = new EditInfoWindow(this.controller.Document.PrintInfo))
            {
                dlg.ShowDialog(this);
            }
        }

        private void printPreview_Click(object sender, EventArgs e)
        {
            try
            {
                // A failure to build the report is shown as a message instead of propagating; the
                // report is disposed together with the dialog.
                using (PrintDocument report = this.controller.CreateReport())
                using (PrintPreviewDialog dlg = new PrintPreviewDialog())
                {
                    dlg.Document = report;
                    dlg.ShowDialog(this);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Module1.ProductName(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        private void print_Click(object sender, EventArgs e)
        {
            try
            {
                using (PrintDocument report = this.controller.CreateReport())
                using (PrintDialog dlg = new PrintDialog())
                {
                    dlg.Document = report;
                    dlg.UseEXDialog = true;
                    // Prints only on OK; cancelling leaves the report unprinted.
                    if (dlg.ShowDialog(this) == DialogResult.OK)
                        report.Print();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Module1.ProductName(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        private void exit_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
