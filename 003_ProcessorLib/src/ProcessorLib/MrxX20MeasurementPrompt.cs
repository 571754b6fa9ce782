/*
 * Shows a modal form that edits the caller's MrxX20MeasInfo in place. It has a drop-down for each
 * amp or height selection that is not NA. For each profile it has speaker check boxes, a position
 * count, a "same as" choice after the first profile, and a sub mode on STR. The controls are kept
 * in fields and in dictionaries keyed by profile, so the OK handler can write them back, run
 * info.check and close. Cancel writes nothing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ProcessorLib
{
	/// <summary>
	/// Modal prompt that edits the caller's MrxX20MeasInfo: the amp and height selections the model
	/// has, and per profile the speakers to measure, the number of positions and the profile it is
	/// the same as. OK writes the controls back and applies MrxX20MeasInfo.check.
	/// </summary>
	internal class MrxX20MeasurementPrompt : Form
	{
		private MrxX20MeasInfo info;
		private List<Profile> profiles;
		private ComboBox backAmpSelection;
		private ComboBox height2AmpSelection;
		private ComboBox height1Selection;
		private ComboBox height2Selection;
		private readonly Dictionary<Profile, CheckBox[]> speakers = new Dictionary<Profile, CheckBox[]>();
		private readonly Dictionary<Profile, NumericUpDown> positions = new Dictionary<Profile, NumericUpDown>();
		private readonly Dictionary<Profile, ComboBox> sameAs = new Dictionary<Profile, ComboBox>();
		private readonly Dictionary<Profile, ComboBox> subMode = new Dictionary<Profile, ComboBox>();
		private Button okBtn;
		private Button cancelBtn;

		public MrxX20MeasurementPrompt(MrxX20MeasInfo info)
		{
			this.info = info;
			// This order fixes the indexes: "same as" item k stands for profiles[k-1].
			this.profiles = new List<Profile>(info.pfs.Keys);
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			TableLayoutPanel table = new TableLayoutPanel();
			table.Dock = DockStyle.Fill;
			table.AutoScroll = true;
			table.ColumnCount = 2;
			backAmpSelection = AddSelection(table, "Back amp", (int)info.backAmpSelection, (int)X20BackAmpSelection.NA,
				// Only the MRX 720 gives its back amp to height 1; the context is read back so.
				info.type == X20ModelType.MRX720 ? new int[] { (int)X20BackAmpSelection.MainBack, (int)X20BackAmpSelection.Zone2, (int)X20BackAmpSelection.Height1 }
					: new int[] { (int)X20BackAmpSelection.MainBack, (int)X20BackAmpSelection.Zone2 },
				v => MrxX20MeasInfo.ToString((X20BackAmpSelection)v));
			height2AmpSelection = AddSelection(table, "Height 2 amp", (int)info.height2AmpSelection, (int)X20Height2AmpSelection.NA,
				new int[] { (int)X20Height2AmpSelection.Height2, (int)X20Height2AmpSelection.Zone2 },
				v => MrxX20MeasInfo.ToString((X20Height2AmpSelection)v));
			List<int> h1 = new List<int>();
			for (X20Height1Selection v = X20Height1Selection.FirstValid; v < X20Height1Selection.NA; v++)
				if (v != X20Height1Selection.MiddleOnWall_removed)
					h1.Add((int)v);
			height1Selection = AddSelection(table, "Height 1", (int)info.height1Selection, (int)X20Height1Selection.NA, h1.ToArray(),
				v => MrxX20MeasInfo.ToString((X20Height1Selection)v));
			List<int> h2 = new List<int>();
			for (X20Height2Selection v = X20Height2Selection.FirstValid; v < X20Height2Selection.NA; v++)
				if (v != X20Height2Selection.MiddleOnWall_removed)
					h2.Add((int)v);
			height2Selection = AddSelection(table, "Height 2", (int)info.height2Selection, (int)X20Height2Selection.NA, h2.ToArray(),
				v => MrxX20MeasInfo.ToString((X20Height2Selection)v));
			string[] names = new string[] { "Center", "Surrounds", "Backs", "Heights 1", "Heights 2", "Subwoofer" };
			foreach (Profile p in profiles)
			{
				MrxX20ProfileMeasInfo pf = info.get_PF(p);
				table.Controls.Add(new Label { Text = p.Name, AutoSize = true, Font = new Font(Font, FontStyle.Bold) });
				if (profiles.IndexOf(p) > 0)
				{
					ComboBox same = new ComboBox { Name = "sameAs" + profiles.IndexOf(p), DropDownStyle = ComboBoxStyle.DropDownList };
					same.Items.Add("Measure this profile");
					for (int i = 0; i < profiles.IndexOf(p); i++)
						same.Items.Add("Same as " + profiles[i].Name);
					same.SelectedIndex = info[p] == null ? 0 : profiles.IndexOf(info[p]) + 1;
					sameAs[p] = same;
					table.Controls.Add(same);
				}
				else
					table.Controls.Add(new Label());
				FlowLayoutPanel flow = new FlowLayoutPanel { AutoSize = true };
				bool[] values = new bool[] { pf.center, pf.surrounds, pf.backs, pf.heights1, pf.heights2, pf.subwoofer };
				CheckBox[] boxes = new CheckBox[names.Length];
				for (int i = 0; i < names.Length; i++)
				{
					boxes[i] = new CheckBox { Text = names[i], Checked = values[i], AutoSize = true };
					// Only the speaker groups the model has are offered.
					boxes[i].Visible = i == 5 || (info.type != X20ModelType.STR && (i < 2 || (i == 2 ? info.type != X20ModelType.MRX520 : info.height1Selection != X20Height1Selection.NA)));
					flow.Controls.Add(boxes[i]);
				}
				speakers[p] = boxes;
				table.Controls.Add(new Label { Text = "Speakers", AutoSize = true });
				table.Controls.Add(flow);
				NumericUpDown count = new NumericUpDown { Name = "positions" + profiles.IndexOf(p), Minimum = 5, Maximum = 10 };
				count.Value = Math.Max(5, Math.Min(10, pf.numberOfPositions));
				positions[p] = count;
				table.Controls.Add(new Label { Text = "Positions", AutoSize = true });
				table.Controls.Add(count);
				if (info.type == X20ModelType.STR)
				{
					ComboBox mode = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
					foreach (StrSubModeSelection m in new StrSubModeSelection[] { StrSubModeSelection.OneSub, StrSubModeSelection.TwoSub, StrSubModeSelection.TwoSubStereo })
						mode.Items.Add(MrxX20MeasInfo.ToString(m));
					mode.SelectedIndex = (int)pf.sub_mode;
					subMode[p] = mode;
					table.Controls.Add(new Label { Text = "Subwoofers", AutoSize = true });
					table.Controls.Add(mode);
				}
			}
			okBtn = new Button { Name = "okBtn", Text = "OK" };
			okBtn.Click += okBtn_Click;
			cancelBtn = new Button { Name = "cancelBtn", Text = "Cancel", DialogResult = DialogResult.Cancel };
			FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
			buttons.Controls.Add(cancelBtn);
			buttons.Controls.Add(okBtn);
			Controls.Add(table);
			Controls.Add(buttons);
			AcceptButton = okBtn;
			CancelButton = cancelBtn;
			ClientSize = new Size(560, 640);
			StartPosition = FormStartPosition.CenterParent;
			Text = "Measurement";
		}

		/// <summary>
		/// A selection the model does not have (NA) gets no control.
		/// </summary>
		private ComboBox AddSelection(TableLayoutPanel table, string label, int current, int na, int[] values, Func<int, string> text)
		{
			if (current == na)
				return null;
			// The item index maps back to the enum value through Tag, because removed values leave
			// gaps in the list.
			ComboBox box = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200, Tag = values };
			foreach (int v in values)
				box.Items.Add(text(v));
			// A current value missing from the list falls back to the first item.
			box.SelectedIndex = Math.Max(0, Array.IndexOf(values, current));
			table.Controls.Add(new Label { Text = label, AutoSize = true });
			table.Controls.Add(box);
			return box;
		}

		private static int Selected(ComboBox box)
		{
			return ((int[])box.Tag)[box.SelectedIndex];
		}

		private void okBtn_Click(object sender, EventArgs e)
		{
			// A null box means the selection was NA, so that field is kept.
			if (backAmpSelection != null)
				info.backAmpSelection = (X20BackAmpSelection)Selected(backAmpSelection);
			if (height2AmpSelection != null)
				info.height2AmpSelection = (X20Height2AmpSelection)Selected(height2AmpSelection);
			if (height1Selection != null)
				info.height1Selection = (X20Height1Selection)Selected(height1Selection);
			if (height2Selection != null)
				info.height2Selection = (X20Height2Selection)Selected(height2Selection);
			foreach (Profile p in profiles)
			{
				MrxX20ProfileMeasInfo pf = info.get_PF(p);
				CheckBox[] boxes = speakers[p];
				pf.center = boxes[0].Checked;
				pf.surrounds = boxes[1].Checked;
				pf.backs = boxes[2].Checked;
				pf.heights1 = boxes[3].Checked;
				pf.heights2 = boxes[4].Checked;
				pf.subwoofer = boxes[5].Checked;
				pf.numberOfPositions = (uint)positions[p].Value;
				if (subMode.ContainsKey(p))
					pf.sub_mode = (StrSubModeSelection)subMode[p].SelectedIndex;
				if (sameAs.ContainsKey(p))
					info[p] = sameAs[p].SelectedIndex == 0 ? null : profiles[sameAs[p].SelectedIndex - 1];
			}
			// Runs after every write, so it sees the final values.
			info.check();
			DialogResult = DialogResult.OK;
			Close();
		}
	}
}
