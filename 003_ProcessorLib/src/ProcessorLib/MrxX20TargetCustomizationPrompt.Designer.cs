#region

using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

#endregion

namespace ProcessorLib
{
    internal partial class MrxX20TargetCustomizationPrompt : Form
    {
        /// <summary>
        /// One row per line of a profile page: the row's label (a Label field, "=text" for a
        /// fixed caption, or "field=text" for a Label field with a fixed caption) followed by the
        /// fields of its controls, all named without the "pfN" prefix.
        /// </summary>
        private static readonly string[][] profileRows = new string[][]
        {
            new string[] { "=Name", "Name" },
            new string[] { "=Room gain", "RoomGain" },
            new string[] { "=Max. EQ frequency", "MaximumEqFrequency" },
            new string[] { "=Fronts", "FrontCrossover", "FrontFullRange", "FrontHpOrder" },
            new string[] { "CenterLabel", "CenterCrossover", "CenterFullRange", "CenterHpOrder" },
            new string[] { "SurroundLabel", "SurroundCrossover", "SurroundsFullRange", "SurroundHpOrder" },
            new string[] { "BackLabel", "BackCrossover", "BacksFullRange", "BackHpOrder" },
            new string[] { "Height1Label", "Height1Crossover" },
            new string[] { "Height2Label", "Height2Crossover" },
            new string[] { "Subwoofer1Label", "Subwoofer1Crossover" },
            new string[] { "Subwoofer2Label", "Subwoofer2Crossover" },
            new string[] { "Sub1Label" },
            new string[] { "Sub1HighPassLabel=High-pass", "Subwoofer1HighPassFrequency", "Subwoofer1HighPassOrder" },
            new string[] { "Sub1MinEqLabel=Min. EQ frequency", "Subwoofer1MinimumEqFrequency" },
            new string[] { "Sub2Label" },
            new string[] { "Sub2HighPassLabel=High-pass", "Subwoofer2HighPassFrequency", "Subwoofer2HighPassOrder" },
            new string[] { "Sub2MinEqLabel=Min. EQ frequency", "Subwoofer2MinimumEqFrequency" },
            new string[] { "CalLevelLabel=Calibration level", "CalLevel" },
            new string[] { "FlLevelLabel", "FlLevel" },
            new string[] { "FrLevelLabel", "FrLevel" },
            new string[] { "CLevelLabel", "CLevel" },
            new string[] { "SlLevelLabel", "SlLevel" },
            new string[] { "SrLevelLabel", "SrLevel" },
            new string[] { "BlLevelLabel", "BlLevel" },
            new string[] { "BrLevelLabel", "BrLevel" },
            new string[] { "H1lLevelLabel", "H1lLevel" },
            new string[] { "H1rLevelLabel", "H1rLevel" },
            new string[] { "H2lLevelLabel", "H2lLevel" },
            new string[] { "H2rLevelLabel", "H2rLevel" },
            new string[] { "Sub1LevelLabel", "Sub1Level" },
            new string[] { "Sub2LevelLabel", "Sub2Level" },
        };

        /// <summary>
        /// The four profile pages are built from profileRows, each control stored in its pfN
        /// field; a soundbar shows only the first page. The graph fills the rest of the dialog.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            tabControl = new TabControl();
            graph = new CGraph.CGraphControl();
            okBtn = new Button();
            cancelBtn = new Button();
            autoDetectButton = new Button();
            FlowLayoutPanel buttons = new FlowLayoutPanel();
            SuspendLayout();
            tabControl.Dock = DockStyle.Left;
            tabControl.Width = 520;
            for (int n = 1; n <= 4; n++)
            {
                TabPage page = new TabPage("Profile " + n);
                TableLayoutPanel table = new TableLayoutPanel();
                table.Dock = DockStyle.Fill;
                table.AutoScroll = true;
                table.ColumnCount = 4;
                table.RowCount = profileRows.Length;
                for (int row = 0; row < profileRows.Length; row++)
                {
                    string[] spec = profileRows[row];
                    string[] label = spec[0].Split('=');
                    if (spec[0].StartsWith("="))
                        table.Controls.Add(new Label { Text = spec[0].Substring(1), AutoSize = true }, 0, row);
                    else
                    {
                        Label l = MakeControl<Label>("pf" + n + label[0], table, 0, row);
                        l.AutoSize = true;
                        if (label.Length > 1)
                            l.Text = label[1];
                    }
                    for (int col = 1; col < spec.Length; col++)
                        MakeProfileControl("pf" + n + spec[col], spec[col], table, col, row);
                }
                page.Controls.Add(table);
                if (n == 1 || !soundbar)
                    tabControl.TabPages.Add(page);
            }
            tabPage1 = tabControl.TabPages[0];
            tabControl.SelectedIndexChanged += tabControl_SelectedIndexChanged;
            graph.Dock = DockStyle.Fill;
            okBtn.Name = "okBtn";
            okBtn.Text = "OK";
            okBtn.Click += okBtn_Click;
            cancelBtn.Name = "cancelBtn";
            cancelBtn.Text = "Cancel";
            cancelBtn.Click += cancelBtn_Click;
            autoDetectButton.Name = "autoDetectButton";
            autoDetectButton.Text = "Auto Detect";
            autoDetectButton.AutoSize = true;
            autoDetectButton.Click += autoDetectButton_Click;
            buttons.Dock = DockStyle.Bottom;
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.Height = 36;
            buttons.Controls.Add(cancelBtn);
            buttons.Controls.Add(okBtn);
            buttons.Controls.Add(autoDetectButton);
            Controls.Add(graph);
            Controls.Add(tabControl);
            Controls.Add(buttons);
            AcceptButton = okBtn;
            CancelButton = cancelBtn;
            ClientSize = new Size(1100, 720);
            StartPosition = FormStartPosition.CenterParent;
            Text = "Target Customization";
            ResumeLayout(false);
        }

        /// <summary>
        /// Mono's WM_CLOSE validates every selectable control, also those hidden for a profile
        /// without that sub (whose handlers then find no sub); as on Windows only shown ones are.
        /// </summary>
        public override bool ValidateChildren()
        {
            return ValidateChildren(ValidationConstraints.Selectable | ValidationConstraints.Visible);
        }

        private T MakeControl<T>(string field, TableLayoutPanel table, int col, int row) where T : Control, new()
        {
            T c = new T();
            c.Name = field;
            GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(this, c);
            table.Controls.Add(c, col, row);
            return c;
        }

        /// <summary>
        /// The control's kind follows from its name, and each kind gets the handler the class has
        /// for it; the handlers act on the profile of the current page.
        /// </summary>
        private void MakeProfileControl(string field, string kind, TableLayoutPanel table, int col, int row)
        {
            if (kind.EndsWith("FullRange"))
            {
                CheckBox check = MakeControl<CheckBox>(field, table, col, row);
                check.Text = "Full range";
                check.CheckedChanged += kind.StartsWith("Front") ? frontFullRange_CheckedChanged : kind.StartsWith("Center") ? centerFullRange_CheckedChanged : kind.StartsWith("Surround") ? surroundsFullRange_CheckedChanged : (System.EventHandler)backsFullRange_CheckedChanged;
            }
            else if (kind.EndsWith("Crossover") || kind.EndsWith("Order"))
            {
                ComboBox combo = MakeControl<ComboBox>(field, table, col, row);
                combo.DropDownStyle = ComboBoxStyle.DropDownList;
                switch (kind)
                {
                    case "FrontCrossover": combo.SelectedIndexChanged += frontCrossover_SelectedIndexChanged; combo.Enter += frontCrossover_FocusEnter; break;
                    case "CenterCrossover": combo.SelectedIndexChanged += centerCrossover_SelectedIndexChanged; combo.Enter += centerCrossover_FocusEnter; break;
                    case "SurroundCrossover": combo.SelectedIndexChanged += surroundCrossover_SelectedIndexChanged; combo.Enter += surroundCrossover_FocusEnter; break;
                    case "BackCrossover": combo.SelectedIndexChanged += backCrossover_SelectedIndexChanged; combo.Enter += backCrossover_FocusEnter; break;
                    case "Height1Crossover": combo.SelectedIndexChanged += height1Crossover_SelectedIndexChanged; combo.Enter += height1Crossover_Enter; break;
                    case "Height2Crossover": combo.SelectedIndexChanged += height2Crossover_SelectedIndexChanged; combo.Enter += height2Crossover_Enter; break;
                    case "Subwoofer1Crossover": combo.SelectedIndexChanged += subwoofer1Crossover_SelectedIndexChanged; combo.Enter += subwoofer1Crossover_FocusEnter; break;
                    case "Subwoofer2Crossover": combo.SelectedIndexChanged += subwoofer2Crossover_SelectedIndexChanged; combo.Enter += subwoofer2Crossover_FocusEnter; break;
                    case "FrontHpOrder": combo.SelectedIndexChanged += frontHighPassOrder_SelectedIndexChanged; break;
                    case "CenterHpOrder": combo.SelectedIndexChanged += centerHighPassOrder_SelectedIndexChanged; break;
                    case "SurroundHpOrder": combo.SelectedIndexChanged += surroundHighPassOrder_SelectedIndexChanged; break;
                    case "BackHpOrder": combo.SelectedIndexChanged += backHighPassOrder_SelectedIndexChanged; break;
                    case "Subwoofer1HighPassOrder": combo.SelectedIndexChanged += subwoofer1HighPassOrder_SelectedIndexChanged; break;
                    case "Subwoofer2HighPassOrder": combo.SelectedIndexChanged += subwoofer2HighPassOrder_SelectedIndexChanged; break;
                }
            }
            else if (kind.EndsWith("Frequency") || kind == "RoomGain")
            {
                NumericUpDown number = MakeControl<NumericUpDown>(field, table, col, row);
                EqCaps caps = ProcessorHelpers.MakeX20EqCaps(type == X20ModelType.MRX520, soundbar, false);
                number.Minimum = kind == "RoomGain" ? -20 : kind.EndsWith("EqFrequency") ? caps.absMinEqFreq : 0;
                number.Maximum = kind == "RoomGain" ? 20 : kind.EndsWith("EqFrequency") ? caps.absMaxEqFreq : 20000;
                if (kind == "RoomGain")
                {
                    number.DecimalPlaces = 3;
                    number.Increment = 0.125m;
                    number.Validated += roomGain_Validated;
                }
                else if (kind == "MaximumEqFrequency")
                    number.Validated += maximumEqFrequency_Validated;
                else if (kind == "Subwoofer1HighPassFrequency")
                    number.Validated += subwoofer1HighPassFrequency_Validated;
                else if (kind == "Subwoofer1MinimumEqFrequency")
                    number.Validated += subwoofer1MinimumEqFrequency_Validated;
                else if (kind == "Subwoofer2HighPassFrequency")
                    number.Validated += subwoofer2HighPassFrequency_Validated;
                else
                    number.Validated += subwoofer2MinimumEqFrequency_Validated;
            }
            else
            {
                TextBox box = MakeControl<TextBox>(field, table, col, row);
                if (kind == "Name")
                    box.Validated += name_Validated;
                else
                    box.ReadOnly = true;
            }
        }
    }
}
