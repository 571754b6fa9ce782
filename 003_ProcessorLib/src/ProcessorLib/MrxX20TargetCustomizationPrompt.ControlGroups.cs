/*
 * Holds the customization dialog's helper types and event handlers. Control handlers read the
 * edited value for the profile shown (curProfileView), store it in that profile's custInfo entry
 * only when needed, and call updateControls to refresh the form. Each handler skips work while
 * updatingControls is set. SpkrComboInfo swaps a crossover combo between a normal list and an
 * extended list. MrxX20ProfileEnables maps speakers to their level boxes and labels, with a null
 * speaker standing for the calibration level. Auto-detect rebuilds every profile's settings, and
 * tab changes pick which profile is shown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using DropData = ProcessorLib.GenericCrossoverList;
using DataOrder = ProcessorLib.GenericSpkrOrderList;

namespace ProcessorLib
{
    internal partial class MrxX20TargetCustomizationPrompt : Form
    {

        /// <summary>
        /// Short aliases of the basic profiles; these values key custInfo, spkrList and refLevel.
        /// </summary>
        private static Profile config1 = BasicProfile.Config1, config2 = BasicProfile.Config2, config3 = BasicProfile.Config3, config4 = BasicProfile.Config4;

        /// <summary>
        /// Speaker groups; the high-pass order handlers pass these to UpdateOrderValue.
        /// </summary>
        private static SpeakerCombination
          fronts = BasicSpeakerCombination.Fronts,
          centers = BasicSpeakerCombination.Center,
          surrounds = BasicSpeakerCombination.Surrounds,
          backs = BasicSpeakerCombination.Backs,
          heights1 = BasicSpeakerCombination.Heights1,
          heights2 = BasicSpeakerCombination.Heights2;

        private static Speaker frontLeft = BasicSpeaker.FrontLeft, frontRight = BasicSpeaker.FrontRight, center = BasicSpeaker.Center,
          surroundLeft = BasicSpeaker.SurroundLeft, surroundRight = BasicSpeaker.SurroundRight, backLeft = BasicSpeaker.BackLeft, backRight = BasicSpeaker.BackRight,
          height1Left = BasicSpeaker.Height1Left, height1Right = BasicSpeaker.Height1Right, height2Left = BasicSpeaker.Height2Left, height2Right = BasicSpeaker.Height2Right;

        /// <summary>
        /// Bundles one subwoofer group's controls, so handlers can reach them through
        /// subInfo[profile][combination].
        /// </summary>
        private class SubComboInfo
        {

            public SubComboInfo(Label mainlabel, Label hplabel, Label minEqLabel, NumericUpDown hpOrderFreq, ComboBox hpOrderCombo, NumericUpDown minEqFreq, GenericSubOrderList hpStrings)
            {
                this.mainlabel = mainlabel;
                this.hplabel = hplabel;
                this.minEqLabel = minEqLabel;
                this.hpOrderFreq = hpOrderFreq;
                this.hpOrderCombo = hpOrderCombo;
                this.minEqFreq = minEqFreq;
                this.hpStrings = hpStrings;
            }

            public Label mainlabel;
            public Label hplabel;
            public Label minEqLabel;
            public NumericUpDown hpOrderFreq;
            public ComboBox hpOrderCombo;
            public NumericUpDown minEqFreq;
            public GenericSubOrderList hpStrings;
        }


        /// <summary>
        /// Drives one speaker group's crossover combo. isFullRange selects which list and default
        /// apply, and it also decides whether the order combo is shown.
        /// </summary>
        private class SpkrComboInfo
        {

            /// <summary>
            /// Returns the extended list when the group is full range and the normal list
            /// otherwise. GetSelectedValue and updateComboValues both read through this switch.
            /// </summary>
            public DropData Data
            {
                get
                {
                    return isFullRange ? dropDataExtended : dropData;
                }
            }


            public ValueType Default
            {
                get
                {
                    return isFullRange ? defaultDropDataExtended : defaultDropData;
                }
            }


            /// <summary>
            /// Refills the combo from the current list and selects the entry whose value equals
            /// prefValue. If no entry matches, it selects the list default's index, so a value
            /// missing from the new list falls back to the default.
            /// </summary>
            public void updateComboValues(uint prefValue)
            {
                int index = -1;
                combo.Items.Clear();
                foreach (ValueType value in Data.Data())
                {
                    combo.Items.Add(value);
                    // A later entry with the same value replaces an earlier match, so when values
                    // repeat, the last one is selected.
                    if (((DropData.Entry)value).value == prefValue)
                        index = combo.Items.Count - 1;
                }
                if (index == -1)
                    index = ((DropData.Entry)Default).index;
                combo.SelectedIndex = index;
                if (order != null)
                    order.Visible = isFullRange;
            }


            /// <summary>
            /// Searches orderData whatever isFullRange is.
            /// </summary>
            public ValueType FindByValue(SpkrInfo.ORDER value)
            {
                return orderData.FindByValueT(value);
            }


            public ValueType FindByValue(uint value)
            {
                return isFullRange ? dropDataExtended.FindByValueT(value) : dropData.FindByValueT(value);
            }


            /// <summary>
            /// Reads the selected value before changing isFullRange, because GetSelectedValue maps
            /// the index through the current list. If isFullRange changed first, the old index
            /// would be read against the new list. Does nothing when the flag is unchanged, so the
            /// selection is left alone.
            /// </summary>
            public void UpdateFullRange(bool newFr)
            {
                if (isFullRange != newFr)
                {
                    uint prefValue = GetSelectedValue();
                    isFullRange = newFr;
                    updateComboValues(prefValue);
                }
            }


            public uint GetSelectedValue()
            {
                int index = combo.SelectedIndex;
                return Data.ValueFromIndex(index);
            }


            /// <summary>
            /// Maps the order combo's index through orderData. It throws ArgumentException for a
            /// group built without an order combo or without order data.
            /// </summary>
            public SpkrInfo.ORDER GetHpOrder()
            {
                if (order != null && orderData != null)
                    return orderData.ValueFromIndex(order.SelectedIndex);
                else
                    throw new ArgumentException("Can't get high pass order when order and orderData are null");
            }


            public DropData dropData;
            public ValueType defaultDropData;
            public DropData dropDataExtended;
            public ValueType defaultDropDataExtended;
            public Label label;
            public ComboBox combo;
            public CheckBox check;
            public bool isFullRange;
            public ComboBox order;
            public DataOrder orderData;
        }


        /// <summary>
        /// Being a struct, it must be changed where it is stored. Add on a copy changes only the
        /// copy, including a dictionary that the copy creates lazily.
        /// </summary>
        private struct MrxX20ProfileEnables
        {
            public Dictionary<Speaker, TextBox> levelBox;
            public Dictionary<Speaker, Label> levelLabel;
            public TextBox calLevel;
            public Label calLevelLabel;

            //Add values for speakers
            public void Add(Speaker s, TextBox t, Label l)
            {
                if (s != null)
                {
                    Add(s, t);
                    Add(s, l);
                }
                else
                {
                    t.Visible = false;
                    l.Visible = false;
                }
            }

            public void Add(TextBox t, Label l)
            {
                calLevel = t;
                calLevelLabel = l;
            }
            public void Add(Label l)
            {
                calLevelLabel = l;
            }

            public void Add(TextBox t)
            {
                calLevel = t;
            }

            /// <summary>
            /// Creates the dictionary on first use. Adding the same speaker again replaces its
            /// label and sets the text to the speaker's name. A null speaker sets only
            /// calLevelLabel and leaves its text unchanged.
            /// </summary>
            public void Add(Speaker s, Label l)
            {
                if (s != null)
                {
                    if (levelLabel == null)
                        levelLabel = new Dictionary<Speaker, Label>();
                    levelLabel[s] = l;
                    l.Text = s.Name;
                }
                else
                    calLevelLabel = l;
            }
            /// <summary>
            /// Same rules as the label overload; adding a speaker again replaces its box.
            /// </summary>
            public void Add(Speaker s, TextBox t)
            {
                if (s != null)
                {
                    if (levelBox == null)
                        levelBox = new Dictionary<Speaker, TextBox>();
                    levelBox[s] = t;
                }
                else
                    calLevel = t;
            }

            /// <summary>
            /// Returns null for a speaker that was never added, including when no speaker was added
            /// at all, so callers must check for null.
            /// </summary>
            public TextBox LevelBox(Speaker s)
            {
                if (s == null)
                    return calLevel;
                else if (levelBox != null && levelBox.ContainsKey(s))
                    return levelBox[s];
                else
                    return null;
            }
            public Label LevelLabel(Speaker s)
            {
                if (s == null)
                    return calLevelLabel;
                else if (levelLabel != null && levelLabel.ContainsKey(s))
                    return levelLabel[s];
                else
                    return null;
            }
        }

        /// <summary>
        /// Handlers ignore events while updatingControls is set, so the dialog filling its own
        /// controls is not taken as a user edit.
        /// </summary>
        private void subwoofer2HighPassOrder_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!updatingControls)
            {
                // Maps the order combo's index through hpOrderSub; the combo belongs to the second
                // subwoofer group of the profile shown.
                SubInfo.ORDER hpOrder = hpOrderSub.ValueFromIndex(subInfo[curProfileView][GetSubwoofers2(curProfileView)].hpOrderCombo.SelectedIndex);
                SubInfo si = custInfo[curProfileView].get_SubInfo(GetSubwoofers2(curProfileView));
                // Writes only on a real change. The edited SubInfo is stored back through
                // set_SubInfo.
                if (si.Order != hpOrder)
                {
                    // Makes the second subwoofer group the current combination before
                    // updateControls redraws the form.
                    curCombination[curProfileView] = GetSubwoofers2(curProfileView);
                    si = custInfo[curProfileView].get_SubInfo(GetSubwoofers2(curProfileView));
                    si.Order = hpOrder;
                    custInfo[curProfileView].set_SubInfo(GetSubwoofers2(curProfileView), si);
                    updateControls();
                }
            }
        }


        private void subwoofer2HighPassFrequency_Validated(object sender, EventArgs e)
        {
            if (!updatingControls)
            {
                // Converting decimal to uint truncates, so a value of 80.6 is stored as 80.
                uint frequency = (uint)subInfo[curProfileView][GetSubwoofers2(curProfileView)].hpOrderFreq.Value;
                SubInfo si = custInfo[curProfileView].get_SubInfo(GetSubwoofers2(curProfileView));
                if (si.HpFreq != frequency)
                {
                    curCombination[curProfileView] = GetSubwoofers2(curProfileView);
                    si = custInfo[curProfileView].get_SubInfo(GetSubwoofers2(curProfileView));
                    si.HpFreq = frequency;
                    custInfo[curProfileView].set_SubInfo(GetSubwoofers2(curProfileView), si);
                    updateControls();
                }
            }
        }

        private void subwoofer2MinimumEqFrequency_Validated(object sender, EventArgs e)
        {
            if (!updatingControls)
            {
                // Follows the high-pass frequency handler's steps, but for the minimum EQ
                // frequency.
                uint frequency = (uint)subInfo[curProfileView][GetSubwoofers2(curProfileView)].minEqFreq.Value;
                SubInfo si = custInfo[curProfileView].get_SubInfo(GetSubwoofers2(curProfileView));
                if (si.MinSubEqFreq != frequency)
                {
                    curCombination[curProfileView] = GetSubwoofers2(curProfileView);
                    si = custInfo[curProfileView].get_SubInfo(GetSubwoofers2(curProfileView));
                    si.MinSubEqFreq = frequency;
                    custInfo[curProfileView].set_SubInfo(GetSubwoofers2(curProfileView), si);
                    updateControls();
                }
            }
        }

        private void subwoofer2Crossover_FocusEnter(object sender, EventArgs e)
        {
            // Moves focus to the second subwoofer group of the profile shown.
            if (!updatingControls)
                Focus(curProfileView, GetSubwoofers2(curProfileView));
        }

        private void roomGain_Validated(object sender, EventArgs e)
        {
            if (!updatingControls)
            {
                // The box's Value, not its text: an emptied box keeps its last value.
                double newValue = (double)roomGain[curProfileView].Value;
                // Comparing first avoids a redraw when the value is unchanged.
                if (custInfo[curProfileView].RoomGain != newValue)
                {
                    custInfo[curProfileView].RoomGain = newValue;
                    updateControls();
                }
            }
        }


        private void maximumEqFrequency_Validated(object sender, EventArgs e)
        {
            if (!updatingControls)
            {
                // Unlike room gain, this stores the value and redraws even when nothing changed.
                custInfo[curProfileView].MaxEqFs = (uint)maximumEqFrequency[curProfileView].Value;
                updateControls();
            }
        }


        private void name_Validated(object sender, EventArgs e)
        {
            if (!updatingControls)
            {
                // Takes the raw text, so an empty name is stored as empty.
                custInfo[curProfileView].Name = name[curProfileView].Text;
                updateControls();
            }
        }


        private void autoDetectButton_Click(object sender, EventArgs e)
        {
            // A new dictionary replaces custInfo, so earlier edits to every profile are dropped.
            // Because the dictionary starts empty, the Add calls cannot hit a duplicate key.
            custInfo = new Dictionary<Profile, TargetCustomizationInfo>();
            TargetCustomizationInfo pf = MrxX20Helper.MakeDefaultCustomizationInfo(spkrList[config1], config1.Name, soundbar);
            pf1 = pf;
            custInfo.Add(config1, pf);
            // config1 is always detected, with crossover ranges chosen according to soundbar. pf1
            // refers to the same object that custInfo holds.
            autoDetector.autoDetect(this, config1, GetMrxX20ValidCrossoverRange(type, soundbar), GetMrxX20ExtendedCrossoverRange(soundbar), pf1, refLevel[config1]);
            if (!soundbar)
            {
                // Only without a soundbar are the other three profiles built and detected; their
                // range calls take no soundbar argument.
                pf2 = MrxX20Helper.MakeDefaultCustomizationInfo(spkrList[config2], config2.Name, false);
                pf3 = MrxX20Helper.MakeDefaultCustomizationInfo(spkrList[config3], config3.Name, soundbar);
                pf4 = MrxX20Helper.MakeDefaultCustomizationInfo(spkrList[config4], config4.Name, soundbar);
                custInfo.Add(config2, pf2);
                custInfo.Add(config3, pf3);
                custInfo.Add(config4, pf4);
                autoDetector.autoDetect(this, config2, GetMrxX20ValidCrossoverRange(type), GetMrxX20ExtendedCrossoverRange(), pf2, refLevel[config2]);
                autoDetector.autoDetect(this, config3, GetMrxX20ValidCrossoverRange(type), GetMrxX20ExtendedCrossoverRange(), pf3, refLevel[config3]);
                autoDetector.autoDetect(this, config4, GetMrxX20ValidCrossoverRange(type), GetMrxX20ExtendedCrossoverRange(), pf4, refLevel[config4]);
            }
            // One redraw after all detection is done shows the new settings.
            updateControls();
        }


        private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!soundbar)
            {
                // Tabs 0–3 and 4–7 both map to config1–config4, so tab 5 shows config2. Any other
                // index leaves curProfileView unchanged.
                switch (tabControl.SelectedIndex)
                {
                    case 0:
                    case 4:
                        curProfileView = config1;
                        break;
                    case 1:
                    case 5:
                        curProfileView = config2;
                        break;
                    case 2:
                    case 6:
                        curProfileView = config3;
                        break;
                    case 3:
                    case 7:
                        curProfileView = config4;
                        break;
                }
            }
            else
                curProfileView = config1;
            updateControls();
        }


        private void frontHighPassOrder_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Each order handler passes the profile shown and its own speaker group to
            // UpdateOrderValue.
            if (!updatingControls)
                UpdateOrderValue(curProfileView, fronts);
        }

        private void centerHighPassOrder_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!updatingControls)
                UpdateOrderValue(curProfileView, centers);
        }

        private void surroundHighPassOrder_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!updatingControls)
                UpdateOrderValue(curProfileView, surrounds);
        }

        private void backHighPassOrder_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!updatingControls)
                UpdateOrderValue(curProfileView, backs);
        }


        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // DisposeComponents runs only when disposing is true; with false, only the base form
            // is disposed.
            if (disposing)
            {
                // The finally block makes sure the base form is disposed even if
                // DisposeComponents() throws.
                try
                {
                    DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }

    }
}
