/*
 * Shows a modal dialog that edits a MrxX10MeasInfo through two tabbed speaker profiles. Each
 * profile has center, surround, back and subwoofer flags and a 5 to 10 position count, and one
 * back-amp choice is shared by both profiles, along with a flag that makes profile 2 mirror
 * profile 1. Every control handler writes its value straight into info and then calls
 * updateControls. That method runs each profile's check against the back-amp choice, copies
 * profile 1 over profile 2 when mirroring is on, and rewrites the controls from info. OK and
 * Cancel only set DialogResult, so neither undoes edits already written to info.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
namespace ProcessorLib
{
	internal class MrxX10MeasurementPrompt : Form
	{
		/// <summary>
		/// The model that every handler edits as it goes; the controls are only a view of it and
		/// are rewritten from it by updateControls.
		/// </summary>
		private MrxX10.MrxX10MeasInfo info;
		private Button okBtn;
		private Button button1;
		private TabControl tabControl1;
		private TabPage tabPage1;
		private TabPage tabPage2;
		private CheckBox pf1SubwooferEnable;
		private CheckBox pf1BacksEnable;
		private CheckBox pf1SurroundsEnable;
		private CheckBox pf1CenterEnable;
		private CheckBox pf2SubwooferEnable;
		private CheckBox pf2BacksEnable;
		private CheckBox pf2SurroundsEnable;
		private CheckBox pf2CenterEnable;
		private CheckBox profile2SameAs1;
		private PictureBox pf15SurroundLeft;
		private PictureBox pf15SurroundRight;
		private PictureBox pf17SurroundRight;
		private PictureBox pf1BackLeft;
		private PictureBox pf1BackRight;
		private PictureBox pf17SurroundLeft;
		private PictureBox pictureBox7;
		private PictureBox pf1Subwoofer;
		private PictureBox pictureBox2;
		private PictureBox pf1CenterImage;
		private PictureBox pictureBox4;
		private PictureBox pf25SurroundLeft;
		private PictureBox pf25SurroundRight;
		private PictureBox pf27SurroundRight;
		private PictureBox pf2BackLeft;
		private PictureBox pf2BackRight;
		private PictureBox pf27SurroundLeft;
		private PictureBox pictureBox18;
		private PictureBox pf2Subwoofer;
		private PictureBox pictureBox20;
		private PictureBox pf2CenterImage;
		private PictureBox pictureBox22;
		/// <summary>
		/// Both spinners are bounded to 5..10 in InitializeComponent, so info's numberOfPositions
		/// must lie in that range whenever updateControls copies it in, or the Value setter throws.
		/// </summary>
		private NumericUpDown pf1PositionCount;
		private NumericUpDown pf2PositionCount;
		private Label label1;
		private Label label2;
		private Label label3;
		private Label label4;
		/// <summary>
		/// Sits on the profile 1 tab, but its value is passed to the check of both profiles and
		/// gates both backs checkboxes.
		/// </summary>
		private ComboBox backAmpSelection;
		private CheckBox checkBox1;
		private CheckBox checkBox2;
		private Label label6;
		/// <summary>
		/// Nothing shown creates this container, so DisposeComponents guards against null.
		/// </summary>
		private System.ComponentModel.Container components = null;
		public MrxX10MeasurementPrompt(MrxX10.MrxX10MeasInfo info)
		{
			this.info = info;
			// initialized stays false if anything throws during setup. In that case the half-built
			// form is disposed before the exception leaves the constructor.
			bool initialized = false;
			try
			{
				this.InitializeComponent();
				// An item's list position is its numeric BACK_AMP_SELECTION value: the handler
				// casts SelectedIndex to the enum and updateControls casts it back, so these items
				// must stay in enum order.
				this.backAmpSelection.Items.Insert(0, "Main Back");
				this.backAmpSelection.Items.Insert(1, "Zone 2");
				this.backAmpSelection.Items.Insert(2, "Bi-amp Fronts");
				// Makes the controls start from info rather than from designer defaults; setting
				// SelectedIndex here can fire the combo handler, which re-enters updateControls
				// with the same value.
				this.updateControls();
				initialized = true;
			}
			finally
			{
				if (!initialized)
				{
					base.Dispose(true);
				}
			}
		}
		private void DisposeComponents()
		{
			System.ComponentModel.Container container = this.components;
			if (container != null)
			{
				container.Dispose();
			}
		}
		/// <summary>
		/// Builds two tabs with matching layouts and wires every handler. After this, any change
		/// the code makes to a checkbox, spinner or combo also runs its handler, which is why
		/// updateControls compares before it assigns.
		/// </summary>
		private void InitializeComponent()
		{
			ProcessorLib.Properties.MissingFormResources componentResourceManager = new ProcessorLib.Properties.MissingFormResources(typeof(MrxX10MeasurementPrompt));
			this.okBtn = new Button();
			this.tabControl1 = new TabControl();
			this.tabPage1 = new TabPage();
			this.backAmpSelection = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.pf1PositionCount = new System.Windows.Forms.NumericUpDown();
			this.pf15SurroundLeft = new System.Windows.Forms.PictureBox();
			this.pf15SurroundRight = new System.Windows.Forms.PictureBox();
			this.pf17SurroundRight = new System.Windows.Forms.PictureBox();
			this.pf1BackLeft = new System.Windows.Forms.PictureBox();
			this.pf1BackRight = new System.Windows.Forms.PictureBox();
			this.pf17SurroundLeft = new System.Windows.Forms.PictureBox();
			this.pictureBox7 = new System.Windows.Forms.PictureBox();
			this.pf1Subwoofer = new System.Windows.Forms.PictureBox();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.pf1CenterImage = new System.Windows.Forms.PictureBox();
			this.pictureBox4 = new System.Windows.Forms.PictureBox();
			this.pf1SubwooferEnable = new System.Windows.Forms.CheckBox();
			this.pf1BacksEnable = new System.Windows.Forms.CheckBox();
			this.pf1SurroundsEnable = new System.Windows.Forms.CheckBox();
			this.checkBox1 = new System.Windows.Forms.CheckBox();
			this.pf1CenterEnable = new System.Windows.Forms.CheckBox();
			this.tabPage2 = new TabPage();
			this.label6 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.pf2PositionCount = new System.Windows.Forms.NumericUpDown();
			this.pf25SurroundLeft = new System.Windows.Forms.PictureBox();
			this.pf25SurroundRight = new System.Windows.Forms.PictureBox();
			this.pf27SurroundRight = new System.Windows.Forms.PictureBox();
			this.pf2BackLeft = new System.Windows.Forms.PictureBox();
			this.pf2BackRight = new System.Windows.Forms.PictureBox();
			this.pf27SurroundLeft = new System.Windows.Forms.PictureBox();
			this.pictureBox18 = new System.Windows.Forms.PictureBox();
			this.pf2Subwoofer = new System.Windows.Forms.PictureBox();
			this.pictureBox20 = new System.Windows.Forms.PictureBox();
			this.pf2CenterImage = new System.Windows.Forms.PictureBox();
			this.pictureBox22 = new System.Windows.Forms.PictureBox();
			this.profile2SameAs1 = new System.Windows.Forms.CheckBox();
			this.pf2SubwooferEnable = new System.Windows.Forms.CheckBox();
			this.pf2BacksEnable = new System.Windows.Forms.CheckBox();
			this.pf2SurroundsEnable = new System.Windows.Forms.CheckBox();
			this.checkBox2 = new System.Windows.Forms.CheckBox();
			this.pf2CenterEnable = new System.Windows.Forms.CheckBox();
			this.button1 = new Button();
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)this.pf1PositionCount).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.pf15SurroundLeft).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.pf15SurroundRight).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.pf17SurroundRight).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.pf1BackLeft).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.pf1BackRight).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.pf17SurroundLeft).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.pictureBox7).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.pf1Subwoofer).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.pictureBox2).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.pf1CenterImage).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.pictureBox4).BeginInit();
			this.tabPage2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)this.pf2PositionCount).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.pf25SurroundLeft).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.pf25SurroundRight).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.pf27SurroundRight).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.pf2BackLeft).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.pf2BackRight).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.pf27SurroundLeft).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.pictureBox18).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.pf2Subwoofer).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.pictureBox20).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.pf2CenterImage).BeginInit();
			((System.ComponentModel.ISupportInitialize)this.pictureBox22).BeginInit();
			base.SuspendLayout();
			this.okBtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			System.Drawing.Point location = new System.Drawing.Point(564, 441);
			this.okBtn.Location = location;
			this.okBtn.Name = "okBtn";
			System.Drawing.Size size = new System.Drawing.Size(75, 23);
			this.okBtn.Size = size;
			this.okBtn.TabIndex = 0;
			this.okBtn.Text = "OK";
			this.okBtn.UseVisualStyleBackColor = true;
			this.okBtn.Click += new System.EventHandler(this.okBtn_Click);
			this.tabControl1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage2);
			location = new System.Drawing.Point(0, 0);
			this.tabControl1.Location = location;
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			size = new System.Drawing.Size(724, 439);
			this.tabControl1.Size = size;
			this.tabControl1.TabIndex = 3;
			this.tabPage1.AutoScroll = true;
			this.tabPage1.BackColor = Color.Transparent;
			this.tabPage1.Controls.Add(this.backAmpSelection);
			this.tabPage1.Controls.Add(this.label3);
			this.tabPage1.Controls.Add(this.label1);
			this.tabPage1.Controls.Add(this.pf1PositionCount);
			this.tabPage1.Controls.Add(this.pf15SurroundLeft);
			this.tabPage1.Controls.Add(this.pf15SurroundRight);
			this.tabPage1.Controls.Add(this.pf17SurroundRight);
			this.tabPage1.Controls.Add(this.pf1BackLeft);
			this.tabPage1.Controls.Add(this.pf1BackRight);
			this.tabPage1.Controls.Add(this.pf17SurroundLeft);
			this.tabPage1.Controls.Add(this.pictureBox7);
			this.tabPage1.Controls.Add(this.pf1Subwoofer);
			this.tabPage1.Controls.Add(this.pictureBox2);
			this.tabPage1.Controls.Add(this.pf1CenterImage);
			this.tabPage1.Controls.Add(this.pictureBox4);
			this.tabPage1.Controls.Add(this.pf1SubwooferEnable);
			this.tabPage1.Controls.Add(this.pf1BacksEnable);
			this.tabPage1.Controls.Add(this.pf1SurroundsEnable);
			this.tabPage1.Controls.Add(this.checkBox1);
			this.tabPage1.Controls.Add(this.pf1CenterEnable);
			location = new System.Drawing.Point(4, 22);
			this.tabPage1.Location = location;
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
			size = new System.Drawing.Size(716, 413);
			this.tabPage1.Size = size;
			this.tabPage1.TabIndex = 0;
			this.tabPage1.Text = "Profile #1";
			this.backAmpSelection.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.backAmpSelection.DropDownStyle = ComboBoxStyle.DropDownList;
			this.backAmpSelection.FormattingEnabled = true;
			location = new System.Drawing.Point(96, 94);
			this.backAmpSelection.Location = location;
			size = new System.Drawing.Size(100, 0);
			this.backAmpSelection.MaximumSize = size;
			this.backAmpSelection.Name = "backAmpSelection";
			size = new System.Drawing.Size(99, 21);
			this.backAmpSelection.Size = size;
			this.backAmpSelection.TabIndex = 4;
			this.backAmpSelection.SelectedIndexChanged += new System.EventHandler(this.backAmpSelection_SelectedIndexChanged);
			this.label3.AutoSize = true;
			location = new System.Drawing.Point(3, 144);
			this.label3.Location = location;
			this.label3.Name = "label3";
			size = new System.Drawing.Size(158, 13);
			this.label3.Size = size;
			this.label3.TabIndex = 4;
			this.label3.Text = "Number of positions to measure:";
			this.label1.AutoSize = true;
			location = new System.Drawing.Point(3, 8);
			this.label1.Location = location;
			this.label1.Name = "label1";
			size = new System.Drawing.Size(149, 13);
			this.label1.Size = size;
			this.label1.TabIndex = 4;
			this.label1.Text = "Uncheck speakers not in use.";
			location = new System.Drawing.Point(8, 160);
			this.pf1PositionCount.Location = location;
			int[] array = new int[4];
			array[0] = 10;
			decimal maximum = new decimal(array);
			this.pf1PositionCount.Maximum = maximum;
			int[] array2 = new int[4];
			array2[0] = 5;
			decimal minimum = new decimal(array2);
			this.pf1PositionCount.Minimum = minimum;
			this.pf1PositionCount.Name = "pf1PositionCount";
			size = new System.Drawing.Size(81, 20);
			this.pf1PositionCount.Size = size;
			this.pf1PositionCount.TabIndex = 7;
			int[] array3 = new int[4];
			array3[0] = 5;
			decimal value = new decimal(array3);
			this.pf1PositionCount.Value = value;
			this.pf1PositionCount.ValueChanged += new System.EventHandler(this.pf1PositionCount_ValueChanged);
			this.pf15SurroundLeft.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.pf15SurroundLeft.BackColor = Color.Transparent;
			this.pf15SurroundLeft.Image = (System.Drawing.Image)componentResourceManager.GetObject("pf15SurroundLeft.Image");
			location = new System.Drawing.Point(328, 318);
			this.pf15SurroundLeft.Location = location;
			this.pf15SurroundLeft.Name = "pf15SurroundLeft";
			size = new System.Drawing.Size(44, 40);
			this.pf15SurroundLeft.Size = size;
			this.pf15SurroundLeft.SizeMode = PictureBoxSizeMode.AutoSize;
			this.pf15SurroundLeft.TabIndex = 6;
			this.pf15SurroundLeft.TabStop = false;
			this.pf15SurroundRight.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.pf15SurroundRight.BackColor = Color.Transparent;
			this.pf15SurroundRight.Image = (System.Drawing.Image)componentResourceManager.GetObject("pf15SurroundRight.Image");
			location = new System.Drawing.Point(629, 318);
			this.pf15SurroundRight.Location = location;
			this.pf15SurroundRight.Name = "pf15SurroundRight";
			size = new System.Drawing.Size(42, 40);
			this.pf15SurroundRight.Size = size;
			this.pf15SurroundRight.SizeMode = PictureBoxSizeMode.AutoSize;
			this.pf15SurroundRight.TabIndex = 6;
			this.pf15SurroundRight.TabStop = false;
			this.pf17SurroundRight.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.pf17SurroundRight.BackColor = Color.Transparent;
			this.pf17SurroundRight.Image = (System.Drawing.Image)componentResourceManager.GetObject("pf17SurroundRight.Image");
			location = new System.Drawing.Point(627, 248);
			this.pf17SurroundRight.Location = location;
			this.pf17SurroundRight.Name = "pf17SurroundRight";
			size = new System.Drawing.Size(44, 40);
			this.pf17SurroundRight.Size = size;
			this.pf17SurroundRight.SizeMode = PictureBoxSizeMode.AutoSize;
			this.pf17SurroundRight.TabIndex = 6;
			this.pf17SurroundRight.TabStop = false;
			this.pf1BackLeft.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.pf1BackLeft.BackColor = Color.Transparent;
			this.pf1BackLeft.Image = (System.Drawing.Image)componentResourceManager.GetObject("pf1BackLeft.Image");
			location = new System.Drawing.Point(436, 344);
			this.pf1BackLeft.Location = location;
			this.pf1BackLeft.Name = "pf1BackLeft";
			size = new System.Drawing.Size(40, 46);
			this.pf1BackLeft.Size = size;
			this.pf1BackLeft.SizeMode = PictureBoxSizeMode.AutoSize;
			this.pf1BackLeft.TabIndex = 6;
			this.pf1BackLeft.TabStop = false;
			this.pf1BackRight.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.pf1BackRight.BackColor = Color.Transparent;
			this.pf1BackRight.Image = (System.Drawing.Image)componentResourceManager.GetObject("pf1BackRight.Image");
			location = new System.Drawing.Point(518, 344);
			this.pf1BackRight.Location = location;
			this.pf1BackRight.Name = "pf1BackRight";
			size = new System.Drawing.Size(40, 46);
			this.pf1BackRight.Size = size;
			this.pf1BackRight.SizeMode = PictureBoxSizeMode.AutoSize;
			this.pf1BackRight.TabIndex = 6;
			this.pf1BackRight.TabStop = false;
			this.pf17SurroundLeft.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.pf17SurroundLeft.BackColor = Color.Transparent;
			this.pf17SurroundLeft.Image = (System.Drawing.Image)componentResourceManager.GetObject("pf17SurroundLeft.Image");
			location = new System.Drawing.Point(328, 250);
			this.pf17SurroundLeft.Location = location;
			this.pf17SurroundLeft.Name = "pf17SurroundLeft";
			size = new System.Drawing.Size(42, 38);
			this.pf17SurroundLeft.Size = size;
			this.pf17SurroundLeft.SizeMode = PictureBoxSizeMode.AutoSize;
			this.pf17SurroundLeft.TabIndex = 6;
			this.pf17SurroundLeft.TabStop = false;
			this.pictureBox7.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.pictureBox7.BackColor = Color.Transparent;
			this.pictureBox7.Image = (System.Drawing.Image)componentResourceManager.GetObject("pictureBox7.Image");
			location = new System.Drawing.Point(366, 36);
			this.pictureBox7.Location = location;
			this.pictureBox7.Name = "pictureBox7";
			size = new System.Drawing.Size(50, 52);
			this.pictureBox7.Size = size;
			this.pictureBox7.SizeMode = PictureBoxSizeMode.AutoSize;
			this.pictureBox7.TabIndex = 6;
			this.pictureBox7.TabStop = false;
			this.pf1Subwoofer.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.pf1Subwoofer.BackColor = Color.Transparent;
			this.pf1Subwoofer.Image = (System.Drawing.Image)componentResourceManager.GetObject("pf1Subwoofer.Image");
			location = new System.Drawing.Point(295, 37);
			this.pf1Subwoofer.Location = location;
			this.pf1Subwoofer.Name = "pf1Subwoofer";
			size = new System.Drawing.Size(64, 58);
			this.pf1Subwoofer.Size = size;
			this.pf1Subwoofer.SizeMode = PictureBoxSizeMode.AutoSize;
			this.pf1Subwoofer.TabIndex = 6;
			this.pf1Subwoofer.TabStop = false;
			this.pictureBox2.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.pictureBox2.BackColor = Color.Transparent;
			this.pictureBox2.Image = (System.Drawing.Image)componentResourceManager.GetObject("pictureBox2.Image");
			location = new System.Drawing.Point(583, 36);
			this.pictureBox2.Location = location;
			this.pictureBox2.Name = "pictureBox2";
			size = new System.Drawing.Size(44, 52);
			this.pictureBox2.Size = size;
			this.pictureBox2.SizeMode = PictureBoxSizeMode.AutoSize;
			this.pictureBox2.TabIndex = 6;
			this.pictureBox2.TabStop = false;
			this.pf1CenterImage.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.pf1CenterImage.BackColor = Color.Transparent;
			this.pf1CenterImage.Image = (System.Drawing.Image)componentResourceManager.GetObject("pf1CenterImage.Image");
			location = new System.Drawing.Point(468, 47);
			this.pf1CenterImage.Location = location;
			this.pf1CenterImage.Name = "pf1CenterImage";
			size = new System.Drawing.Size(60, 34);
			this.pf1CenterImage.Size = size;
			this.pf1CenterImage.SizeMode = PictureBoxSizeMode.AutoSize;
			this.pf1CenterImage.TabIndex = 6;
			this.pf1CenterImage.TabStop = false;
			this.pictureBox4.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.pictureBox4.BackColor = Color.Transparent;
			this.pictureBox4.Image = (System.Drawing.Image)componentResourceManager.GetObject("pictureBox4.Image");
			location = new System.Drawing.Point(397, 222);
			this.pictureBox4.Location = location;
			this.pictureBox4.Name = "pictureBox4";
			size = new System.Drawing.Size(200, 96);
			this.pictureBox4.Size = size;
			this.pictureBox4.SizeMode = PictureBoxSizeMode.AutoSize;
			this.pictureBox4.TabIndex = 6;
			this.pictureBox4.TabStop = false;
			this.pf1SubwooferEnable.AutoSize = true;
			location = new System.Drawing.Point(6, 119);
			this.pf1SubwooferEnable.Location = location;
			this.pf1SubwooferEnable.Name = "pf1SubwooferEnable";
			size = new System.Drawing.Size(77, 17);
			this.pf1SubwooferEnable.Size = size;
			this.pf1SubwooferEnable.TabIndex = 4;
			this.pf1SubwooferEnable.Text = "Subwoofer";
			this.pf1SubwooferEnable.UseVisualStyleBackColor = true;
			this.pf1SubwooferEnable.CheckedChanged += new System.EventHandler(this.pf1Subwoofer_Click);
			this.pf1BacksEnable.AutoSize = true;
			location = new System.Drawing.Point(6, 96);
			this.pf1BacksEnable.Location = location;
			this.pf1BacksEnable.Name = "pf1BacksEnable";
			size = new System.Drawing.Size(56, 17);
			this.pf1BacksEnable.Size = size;
			this.pf1BacksEnable.TabIndex = 4;
			this.pf1BacksEnable.Text = "Backs";
			this.pf1BacksEnable.UseVisualStyleBackColor = true;
			this.pf1BacksEnable.CheckedChanged += new System.EventHandler(this.pf1Backs_Click);
			this.pf1SurroundsEnable.AutoSize = true;
			location = new System.Drawing.Point(6, 73);
			this.pf1SurroundsEnable.Location = location;
			this.pf1SurroundsEnable.Name = "pf1SurroundsEnable";
			size = new System.Drawing.Size(74, 17);
			this.pf1SurroundsEnable.Size = size;
			this.pf1SurroundsEnable.TabIndex = 4;
			this.pf1SurroundsEnable.Text = "Surrounds";
			this.pf1SurroundsEnable.UseVisualStyleBackColor = true;
			this.pf1SurroundsEnable.CheckedChanged += new System.EventHandler(this.pf1Surrounds_Click);
			this.checkBox1.AutoSize = true;
			this.checkBox1.Checked = true;
			this.checkBox1.CheckState = CheckState.Checked;
			this.checkBox1.Enabled = false;
			location = new System.Drawing.Point(6, 27);
			this.checkBox1.Location = location;
			this.checkBox1.Name = "checkBox1";
			size = new System.Drawing.Size(55, 17);
			this.checkBox1.Size = size;
			this.checkBox1.TabIndex = 4;
			this.checkBox1.Text = "Fronts";
			this.checkBox1.UseVisualStyleBackColor = true;
			this.checkBox1.CheckedChanged += new System.EventHandler(this.pf1Center_Click);
			this.pf1CenterEnable.AutoSize = true;
			location = new System.Drawing.Point(6, 50);
			this.pf1CenterEnable.Location = location;
			this.pf1CenterEnable.Name = "pf1CenterEnable";
			size = new System.Drawing.Size(57, 17);
			this.pf1CenterEnable.Size = size;
			this.pf1CenterEnable.TabIndex = 4;
			this.pf1CenterEnable.Text = "Center";
			this.pf1CenterEnable.UseVisualStyleBackColor = true;
			this.pf1CenterEnable.CheckedChanged += new System.EventHandler(this.pf1Center_Click);
			this.tabPage2.BackColor = Color.Transparent;
			this.tabPage2.Controls.Add(this.label6);
			this.tabPage2.Controls.Add(this.label4);
			this.tabPage2.Controls.Add(this.label2);
			this.tabPage2.Controls.Add(this.pf2PositionCount);
			this.tabPage2.Controls.Add(this.pf25SurroundLeft);
			this.tabPage2.Controls.Add(this.pf25SurroundRight);
			this.tabPage2.Controls.Add(this.pf27SurroundRight);
			this.tabPage2.Controls.Add(this.pf2BackLeft);
			this.tabPage2.Controls.Add(this.pf2BackRight);
			this.tabPage2.Controls.Add(this.pf27SurroundLeft);
			this.tabPage2.Controls.Add(this.pictureBox18);
			this.tabPage2.Controls.Add(this.pf2Subwoofer);
			this.tabPage2.Controls.Add(this.pictureBox20);
			this.tabPage2.Controls.Add(this.pf2CenterImage);
			this.tabPage2.Controls.Add(this.pictureBox22);
			this.tabPage2.Controls.Add(this.profile2SameAs1);
			this.tabPage2.Controls.Add(this.pf2SubwooferEnable);
			this.tabPage2.Controls.Add(this.pf2BacksEnable);
			this.tabPage2.Controls.Add(this.pf2SurroundsEnable);
			this.tabPage2.Controls.Add(this.checkBox2);
			this.tabPage2.Controls.Add(this.pf2CenterEnable);
			location = new System.Drawing.Point(4, 22);
			this.tabPage2.Location = location;
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
			size = new System.Drawing.Size(716, 413);
			this.tabPage2.Size = size;
			this.tabPage2.TabIndex = 1;
			this.tabPage2.Text = "Profile #2";
			location = new System.Drawing.Point(5, 206);
			this.label6.Location = location;
			this.label6.Name = "label6";
			size = new System.Drawing.Size(268, 171);
			this.label6.Size = size;
			this.label6.TabIndex = 25;
			this.label6.Text = componentResourceManager.GetString("label6.Text");
			this.label4.AutoSize = true;
			location = new System.Drawing.Point(3, 167);
			this.label4.Location = location;
			this.label4.Name = "label4";
			size = new System.Drawing.Size(158, 13);
			this.label4.Size = size;
			this.label4.TabIndex = 24;
			this.label4.Text = "Number of positions to measure:";
			this.label2.AutoSize = true;
			location = new System.Drawing.Point(3, 8);
			this.label2.Location = location;
			this.label2.Name = "label2";
			size = new System.Drawing.Size(149, 13);
			this.label2.Size = size;
			this.label2.TabIndex = 23;
			this.label2.Text = "Uncheck speakers not in use.";
			location = new System.Drawing.Point(8, 183);
			this.pf2PositionCount.Location = location;
			int[] array4 = new int[4];
			array4[0] = 10;
			decimal maximum2 = new decimal(array4);
			this.pf2PositionCount.Maximum = maximum2;
			int[] array5 = new int[4];
			array5[0] = 5;
			decimal minimum2 = new decimal(array5);
			this.pf2PositionCount.Minimum = minimum2;
			this.pf2PositionCount.Name = "pf2PositionCount";
			size = new System.Drawing.Size(81, 20);
			this.pf2PositionCount.Size = size;
			this.pf2PositionCount.TabIndex = 22;
			int[] array6 = new int[4];
			array6[0] = 5;
			decimal value2 = new decimal(array6);
			this.pf2PositionCount.Value = value2;
			this.pf2PositionCount.ValueChanged += new System.EventHandler(this.pf2PositionCount_ValueChanged);
			this.pf25SurroundLeft.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.pf25SurroundLeft.BackColor = Color.Transparent;
			this.pf25SurroundLeft.Image = (System.Drawing.Image)componentResourceManager.GetObject("pf25SurroundLeft.Image");
			location = new System.Drawing.Point(328, 318);
			this.pf25SurroundLeft.Location = location;
			this.pf25SurroundLeft.Name = "pf25SurroundLeft";
			size = new System.Drawing.Size(44, 40);
			this.pf25SurroundLeft.Size = size;
			this.pf25SurroundLeft.SizeMode = PictureBoxSizeMode.AutoSize;
			this.pf25SurroundLeft.TabIndex = 11;
			this.pf25SurroundLeft.TabStop = false;
			this.pf25SurroundRight.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.pf25SurroundRight.BackColor = Color.Transparent;
			this.pf25SurroundRight.Image = (System.Drawing.Image)componentResourceManager.GetObject("pf25SurroundRight.Image");
			location = new System.Drawing.Point(629, 318);
			this.pf25SurroundRight.Location = location;
			this.pf25SurroundRight.Name = "pf25SurroundRight";
			size = new System.Drawing.Size(42, 40);
			this.pf25SurroundRight.Size = size;
			this.pf25SurroundRight.SizeMode = PictureBoxSizeMode.AutoSize;
			this.pf25SurroundRight.TabIndex = 12;
			this.pf25SurroundRight.TabStop = false;
			this.pf27SurroundRight.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.pf27SurroundRight.BackColor = Color.Transparent;
			this.pf27SurroundRight.Image = (System.Drawing.Image)componentResourceManager.GetObject("pf27SurroundRight.Image");
			location = new System.Drawing.Point(627, 248);
			this.pf27SurroundRight.Location = location;
			this.pf27SurroundRight.Name = "pf27SurroundRight";
			size = new System.Drawing.Size(44, 40);
			this.pf27SurroundRight.Size = size;
			this.pf27SurroundRight.SizeMode = PictureBoxSizeMode.AutoSize;
			this.pf27SurroundRight.TabIndex = 13;
			this.pf27SurroundRight.TabStop = false;
			this.pf2BackLeft.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.pf2BackLeft.BackColor = Color.Transparent;
			this.pf2BackLeft.Image = (System.Drawing.Image)componentResourceManager.GetObject("pf2BackLeft.Image");
			location = new System.Drawing.Point(436, 344);
			this.pf2BackLeft.Location = location;
			this.pf2BackLeft.Name = "pf2BackLeft";
			size = new System.Drawing.Size(40, 46);
			this.pf2BackLeft.Size = size;
			this.pf2BackLeft.SizeMode = PictureBoxSizeMode.AutoSize;
			this.pf2BackLeft.TabIndex = 14;
			this.pf2BackLeft.TabStop = false;
			this.pf2BackRight.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.pf2BackRight.BackColor = Color.Transparent;
			this.pf2BackRight.Image = (System.Drawing.Image)componentResourceManager.GetObject("pf2BackRight.Image");
			location = new System.Drawing.Point(518, 344);
			this.pf2BackRight.Location = location;
			this.pf2BackRight.Name = "pf2BackRight";
			size = new System.Drawing.Size(40, 46);
			this.pf2BackRight.Size = size;
			this.pf2BackRight.SizeMode = PictureBoxSizeMode.AutoSize;
			this.pf2BackRight.TabIndex = 15;
			this.pf2BackRight.TabStop = false;
			this.pf27SurroundLeft.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.pf27SurroundLeft.BackColor = Color.Transparent;
			this.pf27SurroundLeft.Image = (System.Drawing.Image)componentResourceManager.GetObject("pf27SurroundLeft.Image");
			location = new System.Drawing.Point(328, 250);
			this.pf27SurroundLeft.Location = location;
			this.pf27SurroundLeft.Name = "pf27SurroundLeft";
			size = new System.Drawing.Size(42, 38);
			this.pf27SurroundLeft.Size = size;
			this.pf27SurroundLeft.SizeMode = PictureBoxSizeMode.AutoSize;
			this.pf27SurroundLeft.TabIndex = 16;
			this.pf27SurroundLeft.TabStop = false;
			this.pictureBox18.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.pictureBox18.BackColor = Color.Transparent;
			this.pictureBox18.Image = (System.Drawing.Image)componentResourceManager.GetObject("pictureBox18.Image");
			location = new System.Drawing.Point(366, 36);
			this.pictureBox18.Location = location;
			this.pictureBox18.Name = "pictureBox18";
			size = new System.Drawing.Size(50, 52);
			this.pictureBox18.Size = size;
			this.pictureBox18.SizeMode = PictureBoxSizeMode.AutoSize;
			this.pictureBox18.TabIndex = 17;
			this.pictureBox18.TabStop = false;
			this.pf2Subwoofer.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.pf2Subwoofer.BackColor = Color.Transparent;
			this.pf2Subwoofer.Image = (System.Drawing.Image)componentResourceManager.GetObject("pf2Subwoofer.Image");
			location = new System.Drawing.Point(295, 37);
			this.pf2Subwoofer.Location = location;
			this.pf2Subwoofer.Name = "pf2Subwoofer";
			size = new System.Drawing.Size(64, 58);
			this.pf2Subwoofer.Size = size;
			this.pf2Subwoofer.SizeMode = PictureBoxSizeMode.AutoSize;
			this.pf2Subwoofer.TabIndex = 18;
			this.pf2Subwoofer.TabStop = false;
			this.pictureBox20.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.pictureBox20.BackColor = Color.Transparent;
			this.pictureBox20.Image = (System.Drawing.Image)componentResourceManager.GetObject("pictureBox20.Image");
			location = new System.Drawing.Point(583, 36);
			this.pictureBox20.Location = location;
			this.pictureBox20.Name = "pictureBox20";
			size = new System.Drawing.Size(44, 52);
			this.pictureBox20.Size = size;
			this.pictureBox20.SizeMode = PictureBoxSizeMode.AutoSize;
			this.pictureBox20.TabIndex = 19;
			this.pictureBox20.TabStop = false;
			this.pf2CenterImage.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.pf2CenterImage.BackColor = Color.Transparent;
			this.pf2CenterImage.Image = (System.Drawing.Image)componentResourceManager.GetObject("pf2CenterImage.Image");
			location = new System.Drawing.Point(468, 47);
			this.pf2CenterImage.Location = location;
			this.pf2CenterImage.Name = "pf2CenterImage";
			size = new System.Drawing.Size(60, 34);
			this.pf2CenterImage.Size = size;
			this.pf2CenterImage.SizeMode = PictureBoxSizeMode.AutoSize;
			this.pf2CenterImage.TabIndex = 20;
			this.pf2CenterImage.TabStop = false;
			this.pictureBox22.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.pictureBox22.BackColor = Color.Transparent;
			this.pictureBox22.Image = (System.Drawing.Image)componentResourceManager.GetObject("pictureBox22.Image");
			location = new System.Drawing.Point(397, 222);
			this.pictureBox22.Location = location;
			this.pictureBox22.Name = "pictureBox22";
			size = new System.Drawing.Size(200, 96);
			this.pictureBox22.Size = size;
			this.pictureBox22.SizeMode = PictureBoxSizeMode.AutoSize;
			this.pictureBox22.TabIndex = 21;
			this.pictureBox22.TabStop = false;
			this.profile2SameAs1.AutoSize = true;
			location = new System.Drawing.Point(6, 27);
			this.profile2SameAs1.Location = location;
			this.profile2SameAs1.Name = "profile2SameAs1";
			size = new System.Drawing.Size(129, 17);
			this.profile2SameAs1.Size = size;
			this.profile2SameAs1.TabIndex = 4;
			this.profile2SameAs1.Text = "Profile #2 same as #1";
			this.profile2SameAs1.UseVisualStyleBackColor = true;
			this.profile2SameAs1.CheckedChanged += new System.EventHandler(this.pr2SameAs1_Click);
			this.pf2SubwooferEnable.AutoSize = true;
			location = new System.Drawing.Point(6, 142);
			this.pf2SubwooferEnable.Location = location;
			this.pf2SubwooferEnable.Name = "pf2SubwooferEnable";
			size = new System.Drawing.Size(77, 17);
			this.pf2SubwooferEnable.Size = size;
			this.pf2SubwooferEnable.TabIndex = 7;
			this.pf2SubwooferEnable.Text = "Subwoofer";
			this.pf2SubwooferEnable.UseVisualStyleBackColor = true;
			this.pf2SubwooferEnable.CheckedChanged += new System.EventHandler(this.pf2Subwoofer_Click);
			this.pf2BacksEnable.AutoSize = true;
			location = new System.Drawing.Point(6, 119);
			this.pf2BacksEnable.Location = location;
			this.pf2BacksEnable.Name = "pf2BacksEnable";
			size = new System.Drawing.Size(56, 17);
			this.pf2BacksEnable.Size = size;
			this.pf2BacksEnable.TabIndex = 8;
			this.pf2BacksEnable.Text = "Backs";
			this.pf2BacksEnable.UseVisualStyleBackColor = true;
			this.pf2BacksEnable.CheckedChanged += new System.EventHandler(this.pf2Backs_Click);
			this.pf2SurroundsEnable.AutoSize = true;
			location = new System.Drawing.Point(6, 96);
			this.pf2SurroundsEnable.Location = location;
			this.pf2SurroundsEnable.Name = "pf2SurroundsEnable";
			size = new System.Drawing.Size(74, 17);
			this.pf2SurroundsEnable.Size = size;
			this.pf2SurroundsEnable.TabIndex = 9;
			this.pf2SurroundsEnable.Text = "Surrounds";
			this.pf2SurroundsEnable.UseVisualStyleBackColor = true;
			this.pf2SurroundsEnable.CheckedChanged += new System.EventHandler(this.pf2Surrounds_Click);
			this.checkBox2.AutoSize = true;
			this.checkBox2.Checked = true;
			this.checkBox2.CheckState = CheckState.Checked;
			this.checkBox2.Enabled = false;
			location = new System.Drawing.Point(6, 50);
			this.checkBox2.Location = location;
			this.checkBox2.Name = "checkBox2";
			size = new System.Drawing.Size(55, 17);
			this.checkBox2.Size = size;
			this.checkBox2.TabIndex = 10;
			this.checkBox2.Text = "Fronts";
			this.checkBox2.UseVisualStyleBackColor = true;
			this.checkBox2.CheckedChanged += new System.EventHandler(this.pf2Center_Click);
			this.pf2CenterEnable.AutoSize = true;
			location = new System.Drawing.Point(6, 73);
			this.pf2CenterEnable.Location = location;
			this.pf2CenterEnable.Name = "pf2CenterEnable";
			size = new System.Drawing.Size(57, 17);
			this.pf2CenterEnable.Size = size;
			this.pf2CenterEnable.TabIndex = 10;
			this.pf2CenterEnable.Text = "Center";
			this.pf2CenterEnable.UseVisualStyleBackColor = true;
			this.pf2CenterEnable.CheckedChanged += new System.EventHandler(this.pf2Center_Click);
			this.button1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			location = new System.Drawing.Point(645, 441);
			this.button1.Location = location;
			this.button1.Name = "button1";
			size = new System.Drawing.Size(75, 23);
			this.button1.Size = size;
			this.button1.TabIndex = 0;
			this.button1.Text = "Cancel";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.cancelBtn_Click);
			System.Drawing.SizeF sizeF = new System.Drawing.SizeF((float)96, (float)96);
			this.AutoScaleDimensions = sizeF;
			this.AutoScaleMode = AutoScaleMode.Dpi;
			size = new System.Drawing.Size(724, 470);
			base.ClientSize = size;
			base.Controls.Add(this.tabControl1);
			base.Controls.Add(this.button1);
			base.Controls.Add(this.okBtn);
			this.MinimizeBox = false;
			this.Name = "MrxX10MeasurementPrompt";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Which speakers are you using?";
			this.tabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabPage1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)this.pf1PositionCount).EndInit();
			((System.ComponentModel.ISupportInitialize)this.pf15SurroundLeft).EndInit();
			((System.ComponentModel.ISupportInitialize)this.pf15SurroundRight).EndInit();
			((System.ComponentModel.ISupportInitialize)this.pf17SurroundRight).EndInit();
			((System.ComponentModel.ISupportInitialize)this.pf1BackLeft).EndInit();
			((System.ComponentModel.ISupportInitialize)this.pf1BackRight).EndInit();
			((System.ComponentModel.ISupportInitialize)this.pf17SurroundLeft).EndInit();
			((System.ComponentModel.ISupportInitialize)this.pictureBox7).EndInit();
			((System.ComponentModel.ISupportInitialize)this.pf1Subwoofer).EndInit();
			((System.ComponentModel.ISupportInitialize)this.pictureBox2).EndInit();
			((System.ComponentModel.ISupportInitialize)this.pf1CenterImage).EndInit();
			((System.ComponentModel.ISupportInitialize)this.pictureBox4).EndInit();
			this.tabPage2.ResumeLayout(false);
			this.tabPage2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)this.pf2PositionCount).EndInit();
			((System.ComponentModel.ISupportInitialize)this.pf25SurroundLeft).EndInit();
			((System.ComponentModel.ISupportInitialize)this.pf25SurroundRight).EndInit();
			((System.ComponentModel.ISupportInitialize)this.pf27SurroundRight).EndInit();
			((System.ComponentModel.ISupportInitialize)this.pf2BackLeft).EndInit();
			((System.ComponentModel.ISupportInitialize)this.pf2BackRight).EndInit();
			((System.ComponentModel.ISupportInitialize)this.pf27SurroundLeft).EndInit();
			((System.ComponentModel.ISupportInitialize)this.pictureBox18).EndInit();
			((System.ComponentModel.ISupportInitialize)this.pf2Subwoofer).EndInit();
			((System.ComponentModel.ISupportInitialize)this.pictureBox20).EndInit();
			((System.ComponentModel.ISupportInitialize)this.pf2CenterImage).EndInit();
			((System.ComponentModel.ISupportInitialize)this.pictureBox22).EndInit();
			base.ResumeLayout(false);
		}
		/// <summary>
		/// Only sets DialogResult; info already holds every edit made while the dialog was open.
		/// </summary>
		private void okBtn_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.Close();
		}
		private void cancelBtn_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Close();
		}
		/// <summary>
		/// Every handler below follows one pattern: copy a single control value into info, then let
		/// updateControls apply check and the mirroring rule and bring the rest of the form in
		/// line.
		/// </summary>
		private void pf1Center_Click(object sender, System.EventArgs e)
		{
			this.info.pf1.center = this.pf1CenterEnable.Checked;
			this.updateControls();
		}
		private void pf1Surrounds_Click(object sender, System.EventArgs e)
		{
			this.info.pf1.surrounds = this.pf1SurroundsEnable.Checked;
			this.updateControls();
		}
		private void pf1Backs_Click(object sender, System.EventArgs e)
		{
			this.info.pf1.backs = this.pf1BacksEnable.Checked;
			this.updateControls();
		}
		private void pf1Subwoofer_Click(object sender, System.EventArgs e)
		{
			this.info.pf1.subwoofer = this.pf1SubwooferEnable.Checked;
			this.updateControls();
		}
		private void pf2Center_Click(object sender, System.EventArgs e)
		{
			this.info.pf2.center = this.pf2CenterEnable.Checked;
			this.updateControls();
		}
		private void pf2Surrounds_Click(object sender, System.EventArgs e)
		{
			this.info.pf2.surrounds = this.pf2SurroundsEnable.Checked;
			this.updateControls();
		}
		private void pf2Backs_Click(object sender, System.EventArgs e)
		{
			this.info.pf2.backs = this.pf2BacksEnable.Checked;
			this.updateControls();
		}
		private void pf2Subwoofer_Click(object sender, System.EventArgs e)
		{
			this.info.pf2.subwoofer = this.pf2SubwooferEnable.Checked;
			this.updateControls();
		}
		private void pr2SameAs1_Click(object sender, System.EventArgs e)
		{
			this.info.pf2SameAs1 = this.profile2SameAs1.Checked;
			this.updateControls();
		}
		/// <summary>
		/// The spinner keeps Value within 5..10, so the uint cast never sees a negative number; for
		/// example, 7 becomes 7.
		/// </summary>
		private void pf1PositionCount_ValueChanged(object sender, System.EventArgs e)
		{
			decimal value = this.pf1PositionCount.Value;
			this.info.pf1.numberOfPositions = (uint)value;
			this.updateControls();
		}
		private void pf2PositionCount_ValueChanged(object sender, System.EventArgs e)
		{
			decimal value = this.pf2PositionCount.Value;
			this.info.pf2.numberOfPositions = (uint)value;
			this.updateControls();
		}
		private void backAmpSelection_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.info.backAmpSelection = (MrxX10.BACK_AMP_SELECTION)this.backAmpSelection.SelectedIndex;
			this.updateControls();
		}
		/// <summary>
		/// Order matters here. check runs on both profiles before mirroring, so a mirrored pf2 gets
		/// pf1's already-checked values, and the controls are written only after that. Each control
		/// is set only when it differs from info, so a handler fired by a write re-enters once,
		/// finds matching values and stops instead of recursing.
		/// </summary>
		private void updateControls()
		{
			this.info.pf1.check(this.info.backAmpSelection);
			this.info.pf2.check(this.info.backAmpSelection);
			if (this.info.pf2SameAs1)
			{
				this.info.pf2.op_Assign(this.info.pf1);
			}
			MrxX10.BACK_AMP_SELECTION selection = this.info.backAmpSelection;
			if (this.backAmpSelection.SelectedIndex != (int)selection)
			{
				this.backAmpSelection.SelectedIndex = (int)selection;
			}
			bool center = this.info.pf1.center;
			if (this.pf1CenterEnable.Checked != center)
			{
				this.pf1CenterEnable.Checked = center;
			}
			bool surrounds = this.info.pf1.surrounds;
			if (this.pf1SurroundsEnable.Checked != surrounds)
			{
				this.pf1SurroundsEnable.Checked = surrounds;
			}
			bool backs = this.info.pf1.backs;
			if (this.pf1BacksEnable.Checked != backs)
			{
				this.pf1BacksEnable.Checked = backs;
			}
			bool subwoofer = this.info.pf1.subwoofer;
			if (this.pf1SubwooferEnable.Checked != subwoofer)
			{
				this.pf1SubwooferEnable.Checked = subwoofer;
			}
			decimal pf1Value = this.pf1PositionCount.Value;
			decimal d = (decimal)this.info.pf1.numberOfPositions;
			if (pf1Value != d)
			{
				d = (decimal)this.info.pf1.numberOfPositions;
				this.pf1PositionCount.Value = d;
			}
			bool center2 = this.info.pf2.center;
			if (this.pf2CenterEnable.Checked != center2)
			{
				this.pf2CenterEnable.Checked = center2;
			}
			bool surrounds2 = this.info.pf2.surrounds;
			if (this.pf2SurroundsEnable.Checked != surrounds2)
			{
				this.pf2SurroundsEnable.Checked = surrounds2;
			}
			bool backs2 = this.info.pf2.backs;
			if (this.pf2BacksEnable.Checked != backs2)
			{
				this.pf2BacksEnable.Checked = backs2;
			}
			bool subwoofer2 = this.info.pf2.subwoofer;
			if (this.pf2SubwooferEnable.Checked != subwoofer2)
			{
				this.pf2SubwooferEnable.Checked = subwoofer2;
			}
			decimal pf2Value = this.pf2PositionCount.Value;
			d = (decimal)this.info.pf2.numberOfPositions;
			if (pf2Value != d)
			{
				d = (decimal)this.info.pf2.numberOfPositions;
				this.pf2PositionCount.Value = d;
			}
			bool pf2SameAs = this.info.pf2SameAs1;
			if (this.profile2SameAs1.Checked != pf2SameAs)
			{
				this.profile2SameAs1.Checked = pf2SameAs;
			}
			// Both backs checkboxes are hidden for NXA120, and no code in this form shows them
			// again.
			if (this.info.type == MrxX10.TYPE.NXA120)
			{
				this.pf1BacksEnable.Hide();
				this.pf2BacksEnable.Hide();
			}
			// Profile 2 inputs are greyed out while mirroring, since any change there would be
			// overwritten by pf1 on the very next updateControls.
			this.pf2CenterEnable.Enabled = !this.info.pf2SameAs1;
			this.pf2SurroundsEnable.Enabled = !this.info.pf2SameAs1;
			this.pf2SubwooferEnable.Enabled = !this.info.pf2SameAs1;
			this.pf2PositionCount.Enabled = !this.info.pf2SameAs1;
			MrxX10.MrxX10MeasInfo mrxX10MeasInfo = this.info;
			// Backs can be toggled only when surrounds are on and the back amp is MainBack. For
			// example, choosing Zone 2 disables both backs checkboxes, while their checked state
			// still comes from info after check.
			if (mrxX10MeasInfo.pf2.surrounds && mrxX10MeasInfo.backAmpSelection == MrxX10.BACK_AMP_SELECTION.MainBack)
			{
				this.pf2BacksEnable.Enabled = !mrxX10MeasInfo.pf2SameAs1;
			}
			else
			{
				this.pf2BacksEnable.Enabled = false;
			}
			MrxX10.MrxX10MeasInfo mrxX10MeasInfo2 = this.info;
			this.pf1BacksEnable.Enabled = (mrxX10MeasInfo2.pf1.surrounds && mrxX10MeasInfo2.backAmpSelection == MrxX10.BACK_AMP_SELECTION.MainBack);
			// Images follow the checkbox states just synced from info. The back pair shows with
			// backs; surrounds use the pf15 pair without backs and the pf17 pair with backs, so at
			// most one surround pair is visible per tab.
			this.pf1BackLeft.Visible = this.pf1BacksEnable.Checked;
			this.pf1BackRight.Visible = this.pf1BacksEnable.Checked;
			this.pf15SurroundLeft.Visible = (!this.pf1BacksEnable.Checked && this.pf1SurroundsEnable.Checked);
			this.pf15SurroundRight.Visible = (!this.pf1BacksEnable.Checked && this.pf1SurroundsEnable.Checked);
			this.pf17SurroundLeft.Visible = (this.pf1BacksEnable.Checked && this.pf1SurroundsEnable.Checked);
			this.pf17SurroundRight.Visible = (this.pf1BacksEnable.Checked && this.pf1SurroundsEnable.Checked);
			this.pf1CenterImage.Visible = this.pf1CenterEnable.Checked;
			this.pf1Subwoofer.Visible = this.pf1SubwooferEnable.Checked;
			this.pf2BackLeft.Visible = this.pf2BacksEnable.Checked;
			this.pf2BackRight.Visible = this.pf2BacksEnable.Checked;
			this.pf25SurroundLeft.Visible = (!this.pf2BacksEnable.Checked && this.pf2SurroundsEnable.Checked);
			this.pf25SurroundRight.Visible = (!this.pf2BacksEnable.Checked && this.pf2SurroundsEnable.Checked);
			this.pf27SurroundLeft.Visible = (this.pf2BacksEnable.Checked && this.pf2SurroundsEnable.Checked);
			this.pf27SurroundRight.Visible = (this.pf2BacksEnable.Checked && this.pf2SurroundsEnable.Checked);
			this.pf2CenterImage.Visible = this.pf2CenterEnable.Checked;
			this.pf2Subwoofer.Visible = this.pf2SubwooferEnable.Checked;
		}
		/// <summary>
		/// The container is disposed inside try so base.Dispose(true) still runs if that throws;
		/// the finalizer path skips the container entirely.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					this.DisposeComponents();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
	}
}
