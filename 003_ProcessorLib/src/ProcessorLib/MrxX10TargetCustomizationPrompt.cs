using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MrxX10;

namespace ProcessorLib
{
    /// <summary>
    /// The X10 target customisation dialog: one tab per profile with its name, room gain and
    /// maximum EQ frequency, and per speaker combination its crossover and full-range choice. It
    /// edits copies of the caller's settings; GetCustInfo hands them back.
    /// </summary>
    internal class MrxX10TargetCustomizationPrompt : Form
    {
        private readonly Dictionary<Profile, TargetCustomizationInfo> custInfo;
        private readonly Dictionary<Profile, Dictionary<SpeakerCombination, SpkrComboInfo>> spkrInfo;
        private readonly GenericCrossoverList crossoverStrings;
        /// <summary>
        /// Set while controls are filled or refreshed from the stored values, so the change
        /// handlers ignore the events this raises and only user edits write back.
        /// </summary>
        private bool updatingControls;
        private TabControl tabControl;
        private Button okBtn;
        private Button cancelBtn;

        /// <summary>
        /// The crossovers offered for every combination: 40 to 160 Hz in steps of 10.
        /// </summary>
        public static List<uint> GetMrxX10ValidCrossoverRange()
        {
            List<uint> crossovers = new List<uint>();
            for (uint f = 40; f <= 160; f += 10)
                crossovers.Add(f);
            return crossovers;
        }

        /// <summary>
        /// Profiles of spkrList without an entry in custInfo (which may be null) start from the X10
        /// defaults; entries of custInfo are copied, so Cancel leaves them untouched.
        /// </summary>
        public MrxX10TargetCustomizationPrompt(Dictionary<Profile, List<SpeakerCombination>> spkrList, Dictionary<Profile, TargetCustomizationInfo> custInfo)
        {
            this.custInfo = new Dictionary<Profile, TargetCustomizationInfo>();
            if (custInfo != null)
            {
                foreach (KeyValuePair<Profile, TargetCustomizationInfo> entry in custInfo)
                    this.custInfo[entry.Key] = entry.Value.Clone();
            }
            spkrInfo = new Dictionary<Profile, Dictionary<SpeakerCombination, SpkrComboInfo>>();
            crossoverStrings = new GenericCrossoverList();
            foreach (uint crossover in GetMrxX10ValidCrossoverRange())
                crossoverStrings.Add(crossover, FormatHelper.Format("{0} Hz", crossover));
            // Stays set until every page is built; updateControls then runs once over all of them.
            updatingControls = true;
            InitializeComponent();
            EqCaps caps = ProcessorHelpers.MakeX10EqCaps(false);
            // Only profiles that are both in caps.profiles and in spkrList get a page, in the
            // order of caps.profiles. Copies of other custInfo entries are still returned
            // unchanged.
            foreach (Profile p in caps.profiles)
            {
                if (!spkrList.ContainsKey(p))
                    continue;
                if (!this.custInfo.ContainsKey(p))
                    this.custInfo[p] = MrxX10Helper.MakeDefaultCustomizationInfo(spkrList[p], p.Name);
                // Runs before the page is built, so its controls start from values that already
                // meet the X10 rules.
                MrxX10Checker.CheckValues(this.custInfo[p]);
                AddProfilePage(p, caps.combinations);
            }
            updatingControls = false;
            updateControls();
        }

        /// <summary>
        /// The edits are written into these copies as the user makes them, so after Cancel this
        /// still holds them; the caller must check DialogResult.
        /// </summary>
        public Dictionary<Profile, TargetCustomizationInfo> GetCustInfo()
        {
            return custInfo;
        }

        private void InitializeComponent()
        {
            tabControl = new TabControl();
            okBtn = new Button();
            cancelBtn = new Button();
            SuspendLayout();
            tabControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tabControl.Location = new System.Drawing.Point(0, 0);
            tabControl.Name = "tabControl";
            tabControl.Size = new System.Drawing.Size(420, 300);
            okBtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            okBtn.Location = new System.Drawing.Point(258, 306);
            okBtn.Name = "okBtn";
            okBtn.Size = new System.Drawing.Size(75, 23);
            okBtn.Text = "OK";
            okBtn.Click += new EventHandler(okBtn_Click);
            cancelBtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            cancelBtn.Location = new System.Drawing.Point(339, 306);
            cancelBtn.Name = "cancelBtn";
            cancelBtn.Size = new System.Drawing.Size(75, 23);
            cancelBtn.Text = "Cancel";
            cancelBtn.Click += new EventHandler(cancelBtn_Click);
            AcceptButton = okBtn;
            CancelButton = cancelBtn;
            ClientSize = new System.Drawing.Size(420, 335);
            Controls.Add(tabControl);
            Controls.Add(okBtn);
            Controls.Add(cancelBtn);
            MinimizeBox = false;
            MaximizeBox = false;
            Name = "MrxX10TargetCustomizationPrompt";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Target customization";
            ResumeLayout(false);
        }

        /// <summary>
        /// Controls are named "pf{n}{what}" (n = profile number from 1), e.g. pf1Name,
        /// pf1FrontsCrossover, pf1FrontsFullRange.
        /// </summary>
        private void AddProfilePage(Profile p, List<SpeakerCombination> combinations)
        {
            TargetCustomizationInfo info = custInfo[p];
            // Number counts from 0 while names count from 1, so Number 0 gives "pf1". A Profile
            // that is not an MrxX10Profile throws InvalidCastException here.
            string prefix = "pf" + (((MrxX10Profile)p).Number + 1);
            TabPage page = new TabPage(p.Name);
            page.Name = prefix + "Page";
            int y = 10;
            TextBox name = new TextBox();
            name.Name = prefix + "Name";
            name.MaxLength = 8;
            name.Text = info.Name;
            name.TextChanged += delegate { info.Name = name.Text; };
            AddRow(page, "Name", name, ref y);
            NumericUpDown roomGain = new NumericUpDown();
            roomGain.Name = prefix + "RoomGain";
            roomGain.Minimum = 0;
            roomGain.Maximum = 12;
            roomGain.DecimalPlaces = 3;
            roomGain.Increment = 0.125m;
            // NumericUpDown.Value throws outside Minimum..Maximum, so the stored value is clamped
            // for display only. A stored 15 dB shows as 12, but stays 15 until the user changes
            // it.
            roomGain.Value = Math.Min(roomGain.Maximum, Math.Max(roomGain.Minimum, (decimal)info.RoomGain));
            roomGain.ValueChanged += delegate { info.RoomGain = (double)roomGain.Value; };
            AddRow(page, "Room gain (dB)", roomGain, ref y);
            NumericUpDown maxEq = new NumericUpDown();
            maxEq.Name = prefix + "MaximumEqFrequency";
            maxEq.Minimum = 20;
            maxEq.Maximum = 20000;
            // Same clamp: a stored 0 Hz shows as 20 Hz.
            maxEq.Value = Math.Min(maxEq.Maximum, Math.Max(maxEq.Minimum, info.MaxEqFs));
            maxEq.ValueChanged += delegate { info.MaxEqFs = (uint)maxEq.Value; };
            AddRow(page, "Maximum EQ frequency (Hz)", maxEq, ref y);
            foreach (SpeakerCombination s in combinations)
            {
                // Each delegate below captures its own combination.
                SpeakerCombination combination = s;
                string what = prefix + s.Name.Replace(" ", "");
                ComboBox combo = new ComboBox();
                combo.Name = what + "Crossover";
                combo.DropDownStyle = ComboBoxStyle.DropDownList;
                CheckBox check = null;
                // Subwoofers get no full-range box and their combo is the low pass, so check stays
                // null for them.
                if (!s.IsSub)
                {
                    check = new CheckBox();
                    check.Name = what + "FullRange";
                    check.Text = "Full range";
                    // A combination that info does not contain starts unchecked.
                    check.Checked = info.contains(s) && info.get_IsFullRange(s);
                    // Placed before AddRow advances y, so it shares the combo's row, to the right
                    // of it (the combo ends at x 290).
                    check.Location = new System.Drawing.Point(300, y);
                    check.Size = new System.Drawing.Size(100, 21);
                    page.Controls.Add(check);
                }
                // The handlers are attached only after this call, so setting up combo and check
                // here fires none of them. The handlers then read spkrInfo[p][s].
                ProcessorHelpers.SetupX10CrossoverCombo(custInfo, spkrInfo, p, s, combo, crossoverStrings, crossoverStrings, 80u, check);
                AddRow(page, s.IsSub ? s.Name + " low pass" : s.Name + " crossover", combo, ref y);
                combo.SelectedIndexChanged += delegate { crossover_SelectedIndexChanged(p, combination); };
                if (check != null)
                    check.CheckedChanged += delegate { fullRange_CheckedChanged(p, combination); };
            }
            tabControl.TabPages.Add(page);
        }

        private static void AddRow(TabPage page, string text, Control control, ref int y)
        {
            // The label sits 3 px lower so its text lines up with the 21 px control. Rows are 28
            // px apart.
            Label label = new Label();
            label.Text = text;
            label.Location = new System.Drawing.Point(10, y + 3);
            label.Size = new System.Drawing.Size(170, 18);
            control.Location = new System.Drawing.Point(185, y);
            control.Size = new System.Drawing.Size(105, 21);
            page.Controls.Add(label);
            page.Controls.Add(control);
            y += 28;
        }

        private void crossover_SelectedIndexChanged(Profile p, SpeakerCombination s)
        {
            if (updatingControls)
                return;
            uint selectedValue = spkrInfo[p][s].GetSelectedValue();
            // An unchanged selection does not rerun updateControls.
            if (custInfo[p].get_Crossover(s) != selectedValue)
            {
                custInfo[p].set_Crossover(s, selectedValue);
                updateControls();
            }
        }

        private void fullRange_CheckedChanged(Profile p, SpeakerCombination s)
        {
            if (updatingControls)
                return;
            // This is only reached for non-sub combinations, which always have a check.
            bool @checked = spkrInfo[p][s].check.Checked;
            if (custInfo[p].get_IsFullRange(s) != @checked)
            {
                custInfo[p].set_IsFullRange(s, @checked);
                spkrInfo[p][s].UpdateFullRange(@checked);
                updateControls();
            }
        }

        /// <summary>
        /// Applies the X10 rules (MrxX10Checker) to the stored values and to which controls are
        /// enabled.
        /// </summary>
        private unsafe void updateControls()
        {
            updatingControls = true;
            foreach (KeyValuePair<Profile, Dictionary<SpeakerCombination, SpkrComboInfo>> profile in spkrInfo)
            {
                TargetCustomizationInfo info = custInfo[profile.Key];
                MrxX10Checker.CheckValues(info);
                foreach (KeyValuePair<SpeakerCombination, SpkrComboInfo> entry in profile.Value)
                {
                    bool comboEnable, checkEnable;
                    // EnabledState writes through pointers to these stack locals, which need no
                    // fixed; this is why the method is unsafe.
                    MrxX10Checker.EnabledState(info, entry.Key, &comboEnable, &checkEnable);
                    entry.Value.combo.Enabled = comboEnable;
                    if (entry.Value.check != null)
                    {
                        entry.Value.check.Enabled = checkEnable;
                        // Setting Checked raises CheckedChanged, and updatingControls makes that
                        // handler return instead of recursing. CheckValues may have changed the
                        // value, so it is reread from info.
                        entry.Value.check.Checked = info.get_IsFullRange(entry.Key);
                    }
                }
            }
            updatingControls = false;
        }

        private void okBtn_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void cancelBtn_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
