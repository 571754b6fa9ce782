/*
 * Lets the user edit the owner, calibrator and notes of a PrintInformation: the constructor fills
 * three text boxes from it, and only the OK handler writes them back, so Cancel or Esc (via
 * CancelButton) leaves it unchanged.
 */
namespace ArcApp
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    public class EditInfoWindow : Form
    {
        /// <summary>
        /// The caller's own object, edited in place; the caller sees the new values after
        /// ShowDialog returns OK.
        /// </summary>
        private PrintInformation printInfo;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private TextBox systemOwner;
        private TextBox systemCalibrator;
        private TextBox notes;
        private Container components;

        public EditInfoWindow(PrintInformation printInfo)
        {
            this.printInfo = printInfo;
            try
            {
                this.InitializeComponent();
                this.systemOwner.Text = printInfo.SystemOwner;
                this.systemCalibrator.Text = printInfo.SystemCalibrator;
                this.notes.Text = printInfo.Notes;
            }
            catch
            {
                // If setup throws, including a NullReferenceException for a null printInfo, the
                // half-built form is disposed before the exception is rethrown.
                base.Dispose(true);
                throw;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.DisposeComponents();
                }
                finally
                {
                    // Runs in finally so the base form is disposed even if disposing the container
                    // throws.
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.label2 = new Label();
            this.label3 = new Label();
            this.label4 = new Label();
            this.systemOwner = new TextBox();
            this.systemCalibrator = new TextBox();
            this.notes = new TextBox();
            Button cancelBtn = new Button();
            this.SuspendLayout();
            cancelBtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            cancelBtn.DialogResult = DialogResult.Cancel;
            cancelBtn.Location = new Point(0x1ab, 0x8a);
            cancelBtn.Name = "cancelBtn";
            cancelBtn.Size = new Size(0x4b, 0x17);
            cancelBtn.TabIndex = 7;
            cancelBtn.Text = "Cancel";
            cancelBtn.UseVisualStyleBackColor = true;
            Button okBtn = new Button();
            okBtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            okBtn.Location = new Point(0x15a, 0x8a);
            okBtn.Name = "okBtn";
            okBtn.Size = new Size(0x4b, 0x17);
            okBtn.TabIndex = 8;
            okBtn.Text = "OK";
            okBtn.UseVisualStyleBackColor = true;
            okBtn.Click += new EventHandler(this.okBtn_Click);
            this.label1.AutoSize = true;
            this.label1.Location = new Point(0x2c, 0x25);
            this.label1.Name = "label1";
            this.label1.Size = new Size(0x4e, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "System Owner:";
            this.label2.AutoSize = true;
            this.label2.Location = new Point(0x2c, 0x44);
            this.label2.Name = "label2";
            this.label2.Size = new Size(0x5b, 13);
            this.label2.TabIndex = 0;
            this.label2.Text = "System Calibrator:";
            this.label3.AutoSize = true;
            this.label3.Location = new Point(0x2c, 0x63);
            this.label3.Name = "label3";
            this.label3.Size = new Size(0x26, 13);
            this.label3.TabIndex = 0;
            this.label3.Text = "Notes:";
            this.label4.AutoSize = true;
            this.label4.Location = new Point(12, 9);
            this.label4.Name = "label4";
            this.label4.Size = new Size(0x171, 13);
            this.label4.TabIndex = 0;
            this.label4.Text = "This information is included in the printed In-Room Audio Performance Report";
            this.systemOwner.Location = new Point(0x9f, 0x22);
            this.systemOwner.Name = "systemOwner";
            this.systemOwner.Size = new Size(0x9b, 20);
            this.systemOwner.TabIndex = 1;
            this.systemCalibrator.Location = new Point(0x9f, 0x41);
            this.systemCalibrator.Name = "systemCalibrator";
            this.systemCalibrator.Size = new Size(0x9b, 20);
            this.systemCalibrator.TabIndex = 2;
            this.notes.Location = new Point(0x9f, 0x60);
            this.notes.Name = "notes";
            this.notes.Size = new Size(0x115, 20);
            this.notes.TabIndex = 3;
            this.AcceptButton = okBtn;
            this.AutoScaleDimensions = new SizeF(96f, 96f);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = cancelBtn;
            this.ClientSize = new Size(0x202, 0xad);
            this.ControlBox = false;
            this.Controls.Add(cancelBtn);
            this.Controls.Add(okBtn);
            this.Controls.Add(this.notes);
            this.Controls.Add(this.systemCalibrator);
            this.Controls.Add(this.systemOwner);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditInfoWindow";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Info";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void okBtn_Click(object sender, EventArgs e)
        {
            this.printInfo.SystemOwner = this.systemOwner.Text;
            this.printInfo.SystemCalibrator = this.systemCalibrator.Text;
            // Copies the text as typed, empty strings included, with no checks.
            this.printInfo.Notes = this.notes.Text;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void DisposeComponents()
        {
            Container container = this.components;
            if (container != null)
            {
                container.Dispose();
            }
        }
    }
}
