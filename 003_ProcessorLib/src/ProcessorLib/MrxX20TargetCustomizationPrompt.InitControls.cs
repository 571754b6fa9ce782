/*
 * Connects each profile's crossover, high-pass, level and subwoofer controls on the dialog to that
 * profile's customization data and keeps the two in step. initControls runs first: it fills pfs,
 * spkrInfo and subInfo for each profile, hides controls for speaker combinations the profile's
 * custInfo lacks, and writes the stored levels into the level boxes. After that, each event
 * handler reads the changed control for curProfileView and writes to custInfo only when the value
 * differs. It then calls updateControls to refresh the form. When soundbar is set, only config1 is
 * registered, and the other three profiles' controls stay unwired.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CGraph;

namespace ProcessorLib
{
    internal partial class MrxX20TargetCustomizationPrompt : Form
    {
        /// <summary>
        /// Setting DialogResult before Close lets the caller of ShowDialog see OK and read the
        /// edited custInfo.
        /// </summary>
        private void okBtn_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Closing with Cancel writes nothing back; any edits already made to custInfo stay in
        /// place, and it is up to the caller to discard them.
        /// </summary>
        private void cancelBtn_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Registers one crossover combo for combination s in profile p when custInfo[p] contains
        /// s. Otherwise it hides the combo and whichever optional controls were passed. comboBox
        /// must be non-null, because the hidden path uses it unconditionally; label, checkBox and
        /// order may be null. A second call with the same p and s throws from Dictionary.Add.
        /// </summary>
        private void AddComboInfo(Profile p, SpeakerCombination s, Label label, ComboBox comboBox, GenericCrossoverList data, GenericCrossoverList extended, uint defaultValue, CheckBox checkBox, ComboBox order, GenericSpkrOrderList orderData)
        {
            if (custInfo[p].contains(s))
            {
                // The inner map for a profile is created lazily by the first combination
                // registered for it.
                if (!spkrInfo.ContainsKey(p))
                {
                    spkrInfo.Add(p, new Dictionary<SpeakerCombination, SpkrComboInfo>());
                }
                SpkrComboInfo spkrComboInfo = new SpkrComboInfo();
                spkrComboInfo.combo = comboBox;
                spkrComboInfo.check = checkBox;
                spkrComboInfo.label = label;
                spkrComboInfo.dropData = data;
                spkrComboInfo.dropDataExtended = extended;
                // Subwoofer combinations are never treated as full range; for the others the flag
                // comes from the stored customization.
                spkrComboInfo.isFullRange = ((!s.IsSub) ? custInfo[p].get_IsFullRange(s) : false);
                // A default the list lacks (80 Hz where a soundbar offers only 120 Hz, or any of
                // them in the low extended list) falls back to the list's first entry.
                spkrComboInfo.defaultDropData = data.FindByValueT(defaultValue) ?? data.Data()[0];
                spkrComboInfo.defaultDropDataExtended = extended.FindByValueT(defaultValue) ?? extended.Data()[0];
                spkrComboInfo.order = order;
                spkrComboInfo.orderData = orderData;
                // The front combination passes a null label, so it keeps whatever text the
                // designer gave it.
                if (label != null)
                {
                    label.Text = s.Name;
                }
                // The bundle is registered under spkrInfo[p][s], where updateComboRange,
                // UpdateComboValue and the handlers look it up later.
                spkrInfo[p].Add(s, spkrComboInfo);
                // Only fronts, centers, surrounds and backs pass an order combo; heights and
                // subwoofers pass null and get no order entries.
                if (order != null)
                {
                    AddComboStrings(order, orderData);
                }
                // The stored crossover is pushed into the controls only after every field of the
                // bundle, defaults included, has been set.
                spkrComboInfo.updateComboValues(custInfo[p].get_Crossover(s));
                return;
            }
            comboBox.Visible = false;
            if (checkBox != null)
            {
                checkBox.Visible = false;
            }
            if (label != null)
            {
                label.Visible = false;
            }
            if (order != null)
            {
                order.Visible = false;
            }
        }

        /// <summary>
        /// Adds the entry objects themselves, so SelectedItem is an entry and the combo shows each
        /// entry's ToString. Clearing first lets the same box be filled again without duplicates.
        /// </summary>
        private void AddComboStrings(ComboBox box, GenericSpkrOrderList strings)
        {
            box.Items.Clear();
            foreach (GenericSpkrOrderList.Entry item in strings.Data())
            {
                box.Items.Add(item);
            }
        }

        /// <summary>
        /// Same as the speaker overload but for subwoofer high-pass orders; both are chosen by the
        /// static type of the list passed in.
        /// </summary>
        private void AddComboStrings(ComboBox box, GenericSubOrderList strings)
        {
            box.Items.Clear();
            foreach (GenericSubOrderList.Entry item in strings.Data())
            {
                box.Items.Add(item);
            }
        }

        /// <summary>
        /// Registers the high-pass order, high-pass frequency and minimum-EQ controls for subwoofer
        /// combination s when custInfo[p] contains it. Unlike AddComboInfo, the hiding path touches
        /// all six controls without null checks, so every control must be supplied.
        /// </summary>
        private void AddSubInfo(Profile p, SpeakerCombination s, Label mainlabel, Label hplabel, Label minEqLabel, NumericUpDown hpOrderFreq, ComboBox hpOrder, NumericUpDown minEqFreq, GenericSubOrderList hpStrings)
        {
            if (custInfo[p].contains(s))
            {
                if (!subInfo.ContainsKey(p))
                {
                    subInfo.Add(p, new Dictionary<SpeakerCombination, SubComboInfo>());
                }
                SubComboInfo subComboInfo = new SubComboInfo(mainlabel, hplabel, minEqLabel, hpOrderFreq, hpOrder, minEqFreq, hpStrings);
                if (mainlabel != null)
                {
                    // The main label gets the combination's name followed by a colon.
                    mainlabel.Text = s.Name + ":";
                }
                subInfo[p].Add(s, subComboInfo);
                // The order combo is filled after registration; SetSubInfo later selects an entry
                // in it by index.
                AddComboStrings(hpOrder, hpStrings);
                return;
            }
            minEqLabel.Visible = false;
            mainlabel.Visible = false;
            hplabel.Visible = false;
            hpOrderFreq.Visible = false;
            hpOrder.Visible = false;
            minEqFreq.Visible = false;
        }

        /// <summary>
        /// Looks up the profile's control set in pfs, then the level box and label for speaker s in
        /// it. The profile must already be in pfs, or the indexer throws KeyNotFoundException.
        /// </summary>
        private void SetText(Profile p, Speaker s)
        {
            MrxX20ProfileEnables mrxX20ProfileEnables = pfs[p];
            SetText(mrxX20ProfileEnables.LevelBox(s), mrxX20ProfileEnables.LevelLabel(s), p, s);
        }

        /// <summary>
        /// For a speaker, shows the stored level. For a subwoofer, the profile's RoomGain is added:
        /// a stored -3.5 with room gain 2 shows "-1.5". A null speaker shows the profile's
        /// refLevelOffset instead. If no value is found, the box and any label are hidden.
        /// </summary>
        private void SetText(TextBox box, Label label, Profile pf, Speaker spkr)
        {
            if (spkr != null)
            {
                if (spkrLevels.ContainsKey(pf))
                {
                    // Non-sub speakers add 0, so their box shows the stored level unchanged.
                    double addedRoomGain = (spkr.IsSub ? custInfo[pf].RoomGain : 0.0);
                    Dictionary<Speaker, double> dictionary = spkrLevels[pf];
                    if (dictionary.ContainsKey(spkr))
                    {
                        box.Text = (dictionary[spkr] + addedRoomGain).ToString();
                        return;
                    }
                }
            }
            else
            {
                if (refLevelOffset.ContainsKey(pf))
                {
                    box.Text = refLevelOffset[pf].ToString();
                    return;
                }
            }
            // Reached when the profile or speaker has no stored level, or when no offset is stored
            // for a null speaker.
            box.Visible = false;
            if (label != null)
            {
                label.Visible = false;
            }
        }

        /// <summary>
        /// Does nothing unless subs is non-null and was registered by AddSubInfo for p. A zero
        /// crossover, or a combination missing from custInfo, disables all three sub controls.
        /// Otherwise the order combo is enabled, the high-pass frequency is enabled unless the
        /// order is FLAT, and the minimum-EQ frequency is always enabled.
        /// </summary>
        private void SetSubInfo(Profile p, SpeakerCombination subs)
        {
            if (subs == null || !subInfo.ContainsKey(p) || !subInfo[p].ContainsKey(subs))
            {
                return;
            }
            SubComboInfo subComboInfo = subInfo[p][subs];
            TargetCustomizationInfo targetCustomizationInfo = custInfo[p];
            if (targetCustomizationInfo.contains(subs) && targetCustomizationInfo.get_Crossover(subs) != 0)
            {
                SubInfo.ORDER order = targetCustomizationInfo.get_SubInfo(subs).Order;
                // The stored order is looked up in the list shared by all sub order combos; the
                // entry's index then drives the combo selection.
                GenericSubOrderList.Entry entry = (GenericSubOrderList.Entry)subComboInfo.hpStrings.FindByValueT(order);
                // SelectedIndex is set only when the combo's current value is not that same entry
                // object.
                if (subComboInfo.hpOrderCombo.SelectedValue != (object)entry)
                {
                    subComboInfo.hpOrderCombo.SelectedIndex = entry.index;
                }
                subComboInfo.hpOrderCombo.Enabled = true;
                if (order == SubInfo.ORDER.FLAT)
                {
                    subComboInfo.hpOrderFreq.Enabled = false;
                    subComboInfo.minEqFreq.Enabled = true;
                }
                else
                {
                    subComboInfo.hpOrderFreq.Enabled = true;
                    subComboInfo.minEqFreq.Enabled = true;
                }
                // The maximum is the crossover but never below 20: a crossover of 15 gives 20, and
                // 80 gives 80. The stored frequencies are then clamped into [Minimum, val], so a
                // stored HpFreq of 120 with crossover 80 shows 80. This keeps NumericUpDown from
                // throwing for a value outside its range.
                uint val = Math.Max(20u, targetCustomizationInfo.get_Crossover(subs));
                // The Maximum is set before the stored frequencies are written into Value, so each
                // value is limited by this profile's crossover and not by the previous one.
                subComboInfo.hpOrderFreq.Maximum = val;
                subComboInfo.minEqFreq.Maximum = val;
                subComboInfo.hpOrderFreq.Value = Math.Max(subComboInfo.hpOrderFreq.Minimum, Math.Min(val, targetCustomizationInfo.get_SubInfo(subs).HpFreq));
                subComboInfo.minEqFreq.Value = Math.Max(subComboInfo.minEqFreq.Minimum, Math.Min(val, targetCustomizationInfo.get_SubInfo(subs).MinSubEqFreq));
            }
            else
            {
                subComboInfo.hpOrderCombo.Enabled = false;
                subComboInfo.hpOrderFreq.Enabled = false;
                subComboInfo.minEqFreq.Enabled = false;
            }
        }

        /// <summary>
        /// Returns the profile's first subwoofer speaker, or null when none is mapped. Callers pass
        /// the null on to SetText and to MrxX20ProfileEnables.Add.
        /// </summary>
        private Speaker GetSubwoofer1(Profile p)
        {
            if (subwoofer1.ContainsKey(p))
            {
                return subwoofer1[p];
            }
            return null;
        }

        private Speaker GetSubwoofer2(Profile p)
        {
            if (subwoofer2.ContainsKey(p))
            {
                return subwoofer2[p];
            }
            return null;
        }

        /// <summary>
        /// The combination getters return null for a profile without that subwoofer. SetSubInfo
        /// checks for null, while the handlers and AddComboInfo use the value directly.
        /// </summary>
        private SpeakerCombination GetSubwoofers1(Profile p)
        {
            if (subwoofers1.ContainsKey(p))
            {
                return subwoofers1[p];
            }
            return null;
        }

        private SpeakerCombination GetSubwoofers2(Profile p)
        {
            if (subwoofers2.ContainsKey(p))
            {
                return subwoofers2[p];
            }
            return null;
        }

        /// <summary>
        /// Builds the four profiles' level-control sets, registers them in pfs, and registers
        /// crossover and sub controls per profile. Last, it fills every level box. pfs must be
        /// filled before the final loop, because SetText reads pfs[p].
        /// </summary>
        private void initControls()
        {
            // Each set's first Add takes only a box and label, with no speaker. The remaining Adds
            // pair a speaker with its level box and label.
            MrxX20ProfileEnables mrxX20ProfileEnables = default(MrxX20ProfileEnables);
            mrxX20ProfileEnables.Add(pf1CalLevel, pf1CalLevelLabel);
            mrxX20ProfileEnables.Add(frontLeft, pf1FlLevel, pf1FlLevelLabel);
            mrxX20ProfileEnables.Add(frontRight, pf1FrLevel, pf1FrLevelLabel);
            mrxX20ProfileEnables.Add(center, pf1CLevel, pf1CLevelLabel);
            mrxX20ProfileEnables.Add(surroundLeft, pf1SlLevel, pf1SlLevelLabel);
            mrxX20ProfileEnables.Add(surroundRight, pf1SrLevel, pf1SrLevelLabel);
            mrxX20ProfileEnables.Add(backLeft, pf1BlLevel, pf1BlLevelLabel);
            mrxX20ProfileEnables.Add(backRight, pf1BrLevel, pf1BrLevelLabel);
            mrxX20ProfileEnables.Add(height1Left, pf1H1lLevel, pf1H1lLevelLabel);
            mrxX20ProfileEnables.Add(height1Right, pf1H1rLevel, pf1H1rLevelLabel);
            mrxX20ProfileEnables.Add(height2Left, pf1H2lLevel, pf1H2lLevelLabel);
            mrxX20ProfileEnables.Add(height2Right, pf1H2rLevel, pf1H2rLevelLabel);
            // A profile without a second subwoofer hands a null speaker here; the subwoofer
            // lookups use BasicProfile.Config1 to Config4 as keys.
            mrxX20ProfileEnables.Add(GetSubwoofer1(BasicProfile.Config1), pf1Sub1Level, pf1Sub1LevelLabel);
            mrxX20ProfileEnables.Add(GetSubwoofer2(BasicProfile.Config1), pf1Sub2Level, pf1Sub2LevelLabel);
            MrxX20ProfileEnables mrxX20ProfileEnables2 = default(MrxX20ProfileEnables);
            mrxX20ProfileEnables2.Add(pf2CalLevel, pf2CalLevelLabel);
            mrxX20ProfileEnables2.Add(frontLeft, pf2FlLevel, pf2FlLevelLabel);
            mrxX20ProfileEnables2.Add(frontRight, pf2FrLevel, pf2FrLevelLabel);
            mrxX20ProfileEnables2.Add(center, pf2CLevel, pf2CLevelLabel);
            mrxX20ProfileEnables2.Add(surroundLeft, pf2SlLevel, pf2SlLevelLabel);
            mrxX20ProfileEnables2.Add(surroundRight, pf2SrLevel, pf2SrLevelLabel);
            mrxX20ProfileEnables2.Add(backLeft, pf2BlLevel, pf2BlLevelLabel);
            mrxX20ProfileEnables2.Add(backRight, pf2BrLevel, pf2BrLevelLabel);
            mrxX20ProfileEnables2.Add(height1Left, pf2H1lLevel, pf2H1lLevelLabel);
            mrxX20ProfileEnables2.Add(height1Right, pf2H1rLevel, pf2H1rLevelLabel);
            mrxX20ProfileEnables2.Add(height2Left, pf2H2lLevel, pf2H2lLevelLabel);
            mrxX20ProfileEnables2.Add(height2Right, pf2H2rLevel, pf2H2rLevelLabel);
            mrxX20ProfileEnables2.Add(GetSubwoofer1(BasicProfile.Config2), pf2Sub1Level, pf2Sub1LevelLabel);
            mrxX20ProfileEnables2.Add(GetSubwoofer2(BasicProfile.Config2), pf2Sub2Level, pf2Sub2LevelLabel);
            MrxX20ProfileEnables mrxX20ProfileEnables3 = default(MrxX20ProfileEnables);
            mrxX20ProfileEnables3.Add(pf3CalLevel, pf3CalLevelLabel);
            mrxX20ProfileEnables3.Add(frontLeft, pf3FlLevel, pf3FlLevelLabel);
            mrxX20ProfileEnables3.Add(frontRight, pf3FrLevel, pf3FrLevelLabel);
            mrxX20ProfileEnables3.Add(center, pf3CLevel, pf3CLevelLabel);
            mrxX20ProfileEnables3.Add(surroundLeft, pf3SlLevel, pf3SlLevelLabel);
            mrxX20ProfileEnables3.Add(surroundRight, pf3SrLevel, pf3SrLevelLabel);
            mrxX20ProfileEnables3.Add(backLeft, pf3BlLevel, pf3BlLevelLabel);
            mrxX20ProfileEnables3.Add(backRight, pf3BrLevel, pf3BrLevelLabel);
            mrxX20ProfileEnables3.Add(height1Left, pf3H1lLevel, pf3H1lLevelLabel);
            mrxX20ProfileEnables3.Add(height1Right, pf3H1rLevel, pf3H1rLevelLabel);
            mrxX20ProfileEnables3.Add(height2Left, pf3H2lLevel, pf3H2lLevelLabel);
            mrxX20ProfileEnables3.Add(height2Right, pf3H2rLevel, pf3H2rLevelLabel);
            mrxX20ProfileEnables3.Add(GetSubwoofer1(BasicProfile.Config3), pf3Sub1Level, pf3Sub1LevelLabel);
            mrxX20ProfileEnables3.Add(GetSubwoofer2(BasicProfile.Config3), pf3Sub2Level, pf3Sub2LevelLabel);
            MrxX20ProfileEnables mrxX20ProfileEnables4 = default(MrxX20ProfileEnables);
            mrxX20ProfileEnables4.Add(pf4CalLevel, pf4CalLevelLabel);
            mrxX20ProfileEnables4.Add(frontLeft, pf4FlLevel, pf4FlLevelLabel);
            mrxX20ProfileEnables4.Add(frontRight, pf4FrLevel, pf4FrLevelLabel);
            mrxX20ProfileEnables4.Add(center, pf4CLevel, pf4CLevelLabel);
            mrxX20ProfileEnables4.Add(surroundLeft, pf4SlLevel, pf4SlLevelLabel);
            mrxX20ProfileEnables4.Add(surroundRight, pf4SrLevel, pf4SrLevelLabel);
            mrxX20ProfileEnables4.Add(backLeft, pf4BlLevel, pf4BlLevelLabel);
            mrxX20ProfileEnables4.Add(backRight, pf4BrLevel, pf4BrLevelLabel);
            mrxX20ProfileEnables4.Add(height1Left, pf4H1lLevel, pf4H1lLevelLabel);
            mrxX20ProfileEnables4.Add(height1Right, pf4H1rLevel, pf4H1rLevelLabel);
            mrxX20ProfileEnables4.Add(height2Left, pf4H2lLevel, pf4H2lLevelLabel);
            mrxX20ProfileEnables4.Add(height2Right, pf4H2rLevel, pf4H2rLevelLabel);
            mrxX20ProfileEnables4.Add(GetSubwoofer1(BasicProfile.Config4), pf4Sub1Level, pf4Sub1LevelLabel);
            mrxX20ProfileEnables4.Add(GetSubwoofer2(BasicProfile.Config4), pf4Sub2Level, pf4Sub2LevelLabel);
            // When soundbar is set, only config1 enters pfs; the other three sets are built but
            // never stored.
            pfs.Add(config1, mrxX20ProfileEnables);
            if (!soundbar)
            {
                pfs.Add(config2, mrxX20ProfileEnables2);
                pfs.Add(config3, mrxX20ProfileEnables3);
                pfs.Add(config4, mrxX20ProfileEnables4);
            }
            // Fronts get their own crossover lists and no label. Centers, surrounds and backs
            // share the generic lists. Heights and subwoofers get no full-range box or order
            // combo. Subwoofers default to 120 instead of 80.
            AddComboInfo(config1, fronts, null, pf1FrontCrossover, crossoverStringsFronts, crossoverStringsFrontsExtended, 80u, pf1FrontFullRange, pf1FrontHpOrder, hpOrderSpkr);
            AddComboInfo(config1, centers, pf1CenterLabel, pf1CenterCrossover, crossoverStrings, crossoverStringsExtended, 80u, pf1CenterFullRange, pf1CenterHpOrder, hpOrderSpkr);
            AddComboInfo(config1, surrounds, pf1SurroundLabel, pf1SurroundCrossover, crossoverStrings, crossoverStringsExtended, 80u, pf1SurroundsFullRange, pf1SurroundHpOrder, hpOrderSpkr);
            AddComboInfo(config1, backs, pf1BackLabel, pf1BackCrossover, crossoverStrings, crossoverStringsExtended, 80u, pf1BacksFullRange, pf1BackHpOrder, hpOrderSpkr);
            AddComboInfo(config1, heights1, pf1Height1Label, pf1Height1Crossover, crossoverStrings, crossoverStringsExtended, 80u, null, null, null);
            AddComboInfo(config1, heights2, pf1Height2Label, pf1Height2Crossover, crossoverStrings, crossoverStringsExtended, 80u, null, null, null);
            // A null subwoofer combination from GetSubwoofers1 or GetSubwoofers2 is passed
            // straight into AddComboInfo.
            AddComboInfo(config1, GetSubwoofers1(config1), pf1Subwoofer1Label, pf1Subwoofer1Crossover, crossoverStrings, crossoverStringsExtended, 120u, null, null, null);
            AddComboInfo(config1, GetSubwoofers2(config1), pf1Subwoofer2Label, pf1Subwoofer2Crossover, crossoverStrings, crossoverStringsExtended, 120u, null, null, null);
            // Sub high-pass controls are registered after the sub's crossover combo; all of them
            // share the one hpOrderSub order list.
            AddSubInfo(config1, GetSubwoofers1(config1), pf1Sub1Label, pf1Sub1HighPassLabel, pf1Sub1MinEqLabel, pf1Subwoofer1HighPassFrequency, pf1Subwoofer1HighPassOrder, pf1Subwoofer1MinimumEqFrequency, hpOrderSub);
            AddSubInfo(config1, GetSubwoofers2(config1), pf1Sub2Label, pf1Sub2HighPassLabel, pf1Sub2MinEqLabel, pf1Subwoofer2HighPassFrequency, pf1Subwoofer2HighPassOrder, pf1Subwoofer2MinimumEqFrequency, hpOrderSub);
            // These maps tie each profile to its own name, room gain and maximum-EQ controls.
            name[config1] = pf1Name;
            roomGain[config1] = pf1RoomGain;
            maximumEqFrequency[config1] = pf1MaximumEqFrequency;
            // The blocks for config2, config3 and config4 repeat config1's registrations with
            // their own controls, and only when soundbar is not set.
            if (!soundbar)
            {
                AddComboInfo(config2, fronts, null, pf2FrontCrossover, crossoverStringsFronts, crossoverStringsFrontsExtended, 80u, pf2FrontFullRange, pf2FrontHpOrder, hpOrderSpkr);
                AddComboInfo(config2, centers, pf2CenterLabel, pf2CenterCrossover, crossoverStrings, crossoverStringsExtended, 80u, pf2CenterFullRange, pf2CenterHpOrder, hpOrderSpkr);
                AddComboInfo(config2, surrounds, pf2SurroundLabel, pf2SurroundCrossover, crossoverStrings, crossoverStringsExtended, 80u, pf2SurroundsFullRange, pf2SurroundHpOrder, hpOrderSpkr);
                AddComboInfo(config2, backs, pf2BackLabel, pf2BackCrossover, crossoverStrings, crossoverStringsExtended, 80u, pf2BacksFullRange, pf2BackHpOrder, hpOrderSpkr);
                AddComboInfo(config2, heights1, pf2Height1Label, pf2Height1Crossover, crossoverStrings, crossoverStringsExtended, 80u, null, null, null);
                AddComboInfo(config2, heights2, pf2Height2Label, pf2Height2Crossover, crossoverStrings, crossoverStringsExtended, 80u, null, null, null);
                AddComboInfo(config2, GetSubwoofers1(config2), pf2Subwoofer1Label, pf2Subwoofer1Crossover, crossoverStrings, crossoverStringsExtended, 120u, null, null, null);
                AddComboInfo(config2, GetSubwoofers2(config2), pf2Subwoofer2Label, pf2Subwoofer2Crossover, crossoverStrings, crossoverStringsExtended, 120u, null, null, null);
                AddSubInfo(config2, GetSubwoofers1(config2), pf2Sub1Label, pf2Sub1HighPassLabel, pf2Sub1MinEqLabel, pf2Subwoofer1HighPassFrequency, pf2Subwoofer1HighPassOrder, pf2Subwoofer1MinimumEqFrequency, hpOrderSub);
                AddSubInfo(config2, GetSubwoofers2(config2), pf2Sub2Label, pf2Sub2HighPassLabel, pf2Sub2MinEqLabel, pf2Subwoofer2HighPassFrequency, pf2Subwoofer2HighPassOrder, pf2Subwoofer2MinimumEqFrequency, hpOrderSub);
                name[config2] = pf2Name;
                roomGain[config2] = pf2RoomGain;
                maximumEqFrequency[config2] = pf2MaximumEqFrequency;
            }
            if (!soundbar)
            {
                AddComboInfo(config3, fronts, null, pf3FrontCrossover, crossoverStringsFronts, crossoverStringsFrontsExtended, 80u, pf3FrontFullRange, pf3FrontHpOrder, hpOrderSpkr);
                AddComboInfo(config3, centers, pf3CenterLabel, pf3CenterCrossover, crossoverStrings, crossoverStringsExtended, 80u, pf3CenterFullRange, pf3CenterHpOrder, hpOrderSpkr);
                AddComboInfo(config3, surrounds, pf3SurroundLabel, pf3SurroundCrossover, crossoverStrings, crossoverStringsExtended, 80u, pf3SurroundsFullRange, pf3SurroundHpOrder, hpOrderSpkr);
                AddComboInfo(config3, backs, pf3BackLabel, pf3BackCrossover, crossoverStrings, crossoverStringsExtended, 80u, pf3BacksFullRange, pf3BackHpOrder, hpOrderSpkr);
                AddComboInfo(config3, heights1, pf3Height1Label, pf3Height1Crossover, crossoverStrings, crossoverStringsExtended, 80u, null, null, null);
                AddComboInfo(config3, heights2, pf3Height2Label, pf3Height2Crossover, crossoverStrings, crossoverStringsExtended, 80u, null, null, null);
                AddComboInfo(config3, GetSubwoofers1(config3), pf3Subwoofer1Label, pf3Subwoofer1Crossover, crossoverStrings, crossoverStringsExtended, 120u, null, null, null);
                AddComboInfo(config3, GetSubwoofers2(config3), pf3Subwoofer2Label, pf3Subwoofer2Crossover, crossoverStrings, crossoverStringsExtended, 120u, null, null, null);
                AddSubInfo(config3, GetSubwoofers1(config3), pf3Sub1Label, pf3Sub1HighPassLabel, pf3Sub1MinEqLabel, pf3Subwoofer1HighPassFrequency, pf3Subwoofer1HighPassOrder, pf3Subwoofer1MinimumEqFrequency, hpOrderSub);
                AddSubInfo(config3, GetSubwoofers2(config3), pf3Sub2Label, pf3Sub2HighPassLabel, pf3Sub2MinEqLabel, pf3Subwoofer2HighPassFrequency, pf3Subwoofer2HighPassOrder, pf3Subwoofer2MinimumEqFrequency, hpOrderSub);
                name[config3] = pf3Name;
                roomGain[config3] = pf3RoomGain;
                maximumEqFrequency[config3] = pf3MaximumEqFrequency;
            }
            if (!soundbar)
            {
                AddComboInfo(config4, fronts, null, pf4FrontCrossover, crossoverStringsFronts, crossoverStringsFrontsExtended, 80u, pf4FrontFullRange, pf4FrontHpOrder, hpOrderSpkr);
                AddComboInfo(config4, centers, pf4CenterLabel, pf4CenterCrossover, crossoverStrings, crossoverStringsExtended, 80u, pf4CenterFullRange, pf4CenterHpOrder, hpOrderSpkr);
                AddComboInfo(config4, surrounds, pf4SurroundLabel, pf4SurroundCrossover, crossoverStrings, crossoverStringsExtended, 80u, pf4SurroundsFullRange, pf4SurroundHpOrder, hpOrderSpkr);
                AddComboInfo(config4, backs, pf4BackLabel, pf4BackCrossover, crossoverStrings, crossoverStringsExtended, 80u, pf4BacksFullRange, pf4BackHpOrder, hpOrderSpkr);
                AddComboInfo(config4, heights1, pf4Height1Label, pf4Height1Crossover, crossoverStrings, crossoverStringsExtended, 80u, null, null, null);
                AddComboInfo(config4, heights2, pf4Height2Label, pf4Height2Crossover, crossoverStrings, crossoverStringsExtended, 80u, null, null, null);
                AddComboInfo(config4, GetSubwoofers1(config4), pf4Subwoofer1Label, pf4Subwoofer1Crossover, crossoverStrings, crossoverStringsExtended, 120u, null, null, null);
                AddComboInfo(config4, GetSubwoofers2(config4), pf4Subwoofer2Label, pf4Subwoofer2Crossover, crossoverStrings, crossoverStringsExtended, 120u, null, null, null);
                AddSubInfo(config4, GetSubwoofers1(config4), pf4Sub1Label, pf4Sub1HighPassLabel, pf4Sub1MinEqLabel, pf4Subwoofer1HighPassFrequency, pf4Subwoofer1HighPassOrder, pf4Subwoofer1MinimumEqFrequency, hpOrderSub);
                AddSubInfo(config4, GetSubwoofers2(config4), pf4Sub2Label, pf4Sub2HighPassLabel, pf4Sub2MinEqLabel, pf4Subwoofer2HighPassFrequency, pf4Subwoofer2HighPassOrder, pf4Subwoofer2MinimumEqFrequency, hpOrderSub);
                name[config4] = pf4Name;
                roomGain[config4] = pf4RoomGain;
                maximumEqFrequency[config4] = pf4MaximumEqFrequency;
            }
            // For each profile, the null speaker first fills the reference-offset box, and then
            // every speaker, subwoofers included, fills its level box.
            foreach (Profile profile in profiles)
            {
                SetText(profile, null);
                SetText(profile, frontLeft);
                SetText(profile, frontRight);
                SetText(profile, center);
                SetText(profile, surroundLeft);
                SetText(profile, surroundRight);
                SetText(profile, backLeft);
                SetText(profile, backRight);
                SetText(profile, height1Left);
                SetText(profile, height1Right);
                SetText(profile, height2Left);
                SetText(profile, height2Right);
                SetText(profile, GetSubwoofer1(profile));
                SetText(profile, GetSubwoofer2(profile));
            }
        }

        /// <summary>
        /// Reapplies the stored full-range flag to the registered combo; p and s must have been
        /// registered by AddComboInfo.
        /// </summary>
        private void updateComboRange(Profile p, SpeakerCombination s)
        {
            spkrInfo[p][s].UpdateFullRange(custInfo[p].get_IsFullRange(s));
        }

        private void updateControls()
        {
            updateControls_impl(false);
        }

        /// <summary>
        /// The selected crossover is stored, and the form refreshed, only when it differs from the
        /// stored one, so reselecting the same value changes nothing.
        /// </summary>
        private void UpdateComboValue(Profile pf, SpeakerCombination spkrCombo)
        {
            uint selectedValue = spkrInfo[pf][spkrCombo].GetSelectedValue();
            if (custInfo[pf].get_Crossover(spkrCombo) != selectedValue)
            {
                custInfo[pf].set_Crossover(spkrCombo, selectedValue);
                updateControls();
            }
        }

        /// <summary>
        /// Mirrors the full-range checkbox into custInfo and refreshes the form only when the flag
        /// actually changes.
        /// </summary>
        private void UpdateFullRangeCheckboxValue(Profile pf, SpeakerCombination spkrCombo)
        {
            bool @checked = spkrInfo[pf][spkrCombo].check.Checked;
            if (custInfo[pf].get_IsFullRange(spkrCombo) != @checked)
            {
                custInfo[pf].set_IsFullRange(spkrCombo, @checked);
                // The flag is stored before updateComboRange runs, because updateComboRange reads
                // the flag back from custInfo.
                updateComboRange(pf, spkrCombo);
                updateControls();
            }
        }

        /// <summary>
        /// The entry is read, given the new order, and assigned back through the custInfo indexer;
        /// that assignment is what stores the order.
        /// </summary>
        private void UpdateOrderValue(Profile pf, SpeakerCombination spkrCombo)
        {
            SpkrInfo.ORDER hpOrder = spkrInfo[pf][spkrCombo].GetHpOrder();
            SpkrInfo speakerInfo = custInfo[pf][spkrCombo];
            if (speakerInfo.hpOrder != hpOrder)
            {
                speakerInfo.hpOrder = hpOrder;
                custInfo[pf][spkrCombo] = speakerInfo;
                updateControls();
            }
        }

        /// <summary>
        /// Marks spkrCombo as the profile's current combination and refreshes, so updateControls
        /// can act on the combination the user entered.
        /// </summary>
        private void Focus(Profile pf, SpeakerCombination spkrCombo)
        {
            curCombination[pf] = spkrCombo;
            updateControls();
        }

        private void frontCrossover_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Every handler ignores events while updatingControls is set, so filling the controls
            // at setup does not write back into custInfo.
            if (!updatingControls)
            {
                UpdateComboValue(curProfileView, fronts);
            }
        }

        /// <summary>
        /// Checkbox changes for the fronts go through the same compare-then-store path as the
        /// crossover selection.
        /// </summary>
        private void frontFullRange_CheckedChanged(object sender, EventArgs e)
        {
            if (!updatingControls)
            {
                UpdateFullRangeCheckboxValue(curProfileView, fronts);
            }
        }

        /// <summary>
        /// Entering the front crossover combo makes fronts the current combination of the visible
        /// profile.
        /// </summary>
        private void frontCrossover_FocusEnter(object sender, EventArgs e)
        {
            if (!updatingControls)
            {
                Focus(curProfileView, fronts);
            }
        }

        private void centerCrossover_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!updatingControls)
            {
                UpdateComboValue(curProfileView, centers);
            }
        }

        private void centerFullRange_CheckedChanged(object sender, EventArgs e)
        {
            if (!updatingControls)
            {
                UpdateFullRangeCheckboxValue(curProfileView, centers);
            }
        }

        private void centerCrossover_FocusEnter(object sender, EventArgs e)
        {
            if (!updatingControls)
            {
                Focus(curProfileView, centers);
            }
        }

        private void surroundCrossover_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!updatingControls)
            {
                UpdateComboValue(curProfileView, surrounds);
            }
        }

        private void surroundsFullRange_CheckedChanged(object sender, EventArgs e)
        {
            if (!updatingControls)
            {
                UpdateFullRangeCheckboxValue(curProfileView, surrounds);
            }
        }

        private void surroundCrossover_FocusEnter(object sender, EventArgs e)
        {
            if (!updatingControls)
            {
                Focus(curProfileView, surrounds);
            }
        }

        private void backCrossover_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!updatingControls)
            {
                UpdateComboValue(curProfileView, backs);
            }
        }

        private void backsFullRange_CheckedChanged(object sender, EventArgs e)
        {
            if (!updatingControls)
            {
                UpdateFullRangeCheckboxValue(curProfileView, backs);
            }
        }

        private void backCrossover_FocusEnter(object sender, EventArgs e)
        {
            if (!updatingControls)
            {
                Focus(curProfileView, backs);
            }
        }

        /// <summary>
        /// Heights have only a crossover and a focus handler, because AddComboInfo gives them no
        /// full-range box or order combo.
        /// </summary>
        private void height1Crossover_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!updatingControls)
            {
                UpdateComboValue(curProfileView, heights1);
            }
        }

        private void height1Crossover_Enter(object sender, EventArgs e)
        {
            if (!updatingControls)
            {
                Focus(curProfileView, heights1);
            }
        }

        private void height2Crossover_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!updatingControls)
            {
                UpdateComboValue(curProfileView, heights2);
            }
        }

        private void height2Crossover_Enter(object sender, EventArgs e)
        {
            if (!updatingControls)
            {
                Focus(curProfileView, heights2);
            }
        }

        /// <summary>
        /// After the sub's crossover is stored, the front combo's full range is reapplied from the
        /// stored front flag. This step runs after UpdateComboValue's own refresh.
        /// </summary>
        private void subwoofer1Crossover_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!updatingControls)
            {
                UpdateComboValue(curProfileView, GetSubwoofers1(curProfileView));
                updateComboRange(curProfileView, fronts);
            }
        }

        /// <summary>
        /// Maps the selected index back to an order through hpOrderSub. It stores the order only
        /// when it differs, marking the sub as current first. A fresh SubInfo is read, modified and
        /// written through set_SubInfo before the refresh.
        /// </summary>
        private void subwoofer1HighPassOrder_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (updatingControls)
            {
                return;
            }
            SubComboInfo subComboInfo = subInfo[curProfileView][GetSubwoofers1(curProfileView)];
            SubInfo.ORDER order = hpOrderSub.ValueFromIndex(subComboInfo.hpOrderCombo.SelectedIndex);
            SubInfo currentInfo = custInfo[curProfileView].get_SubInfo(GetSubwoofers1(curProfileView));
            if (currentInfo.Order != order)
            {
                curCombination[curProfileView] = GetSubwoofers1(curProfileView);
                SubInfo updatedInfo = custInfo[curProfileView].get_SubInfo(GetSubwoofers1(curProfileView));
                updatedInfo.Order = order;
                custInfo[curProfileView].set_SubInfo(GetSubwoofers1(curProfileView), updatedInfo);
                updateControls();
            }
        }

        /// <summary>
        /// Runs once the frequency box has been validated. The decimal Value is cast to uint, which
        /// drops any fraction, so 45.7 becomes 45.
        /// </summary>
        private void subwoofer1HighPassFrequency_Validated(object sender, EventArgs e)
        {
            if (updatingControls)
            {
                return;
            }
            uint frequency = (uint)subInfo[curProfileView][GetSubwoofers1(curProfileView)].hpOrderFreq.Value;
            SubInfo currentInfo = custInfo[curProfileView].get_SubInfo(GetSubwoofers1(curProfileView));
            // The value is stored, and the controls refreshed, only when the box's frequency
            // differs from the stored one.
            if (currentInfo.HpFreq != frequency)
            {
                // Marking the sub as current before storing makes the following refresh treat it
                // as the focused combination.
                curCombination[curProfileView] = GetSubwoofers1(curProfileView);
                SubInfo updatedInfo = custInfo[curProfileView].get_SubInfo(GetSubwoofers1(curProfileView));
                updatedInfo.HpFreq = frequency;
                custInfo[curProfileView].set_SubInfo(GetSubwoofers1(curProfileView), updatedInfo);
                updateControls();
            }
        }

        /// <summary>
        /// Same pattern as the high-pass frequency, applied to the sub's minimum-EQ frequency box.
        /// </summary>
        private void subwoofer1MinimumEqFrequency_Validated(object sender, EventArgs e)
        {
            if (updatingControls)
            {
                return;
            }
            // The value is compared with MinSubEqFreq before storing.
            uint frequency = (uint)subInfo[curProfileView][GetSubwoofers1(curProfileView)].minEqFreq.Value;
            SubInfo currentInfo = custInfo[curProfileView].get_SubInfo(GetSubwoofers1(curProfileView));
            if (currentInfo.MinSubEqFreq != frequency)
            {
                curCombination[curProfileView] = GetSubwoofers1(curProfileView);
                SubInfo updatedInfo = custInfo[curProfileView].get_SubInfo(GetSubwoofers1(curProfileView));
                updatedInfo.MinSubEqFreq = frequency;
                custInfo[curProfileView].set_SubInfo(GetSubwoofers1(curProfileView), updatedInfo);
                updateControls();
            }
        }

        /// <summary>
        /// Entering the first sub's crossover combo makes that sub the current combination; a null
        /// combination is recorded as is.
        /// </summary>
        private void subwoofer1Crossover_FocusEnter(object sender, EventArgs e)
        {
            if (!updatingControls)
            {
                Focus(curProfileView, GetSubwoofers1(curProfileView));
            }
        }

        /// <summary>
        /// Same as the first subwoofer: the crossover is stored, then the fronts' range is
        /// reapplied from their stored full-range flag.
        /// </summary>
        private void subwoofer2Crossover_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!updatingControls)
            {
                UpdateComboValue(curProfileView, GetSubwoofers2(curProfileView));
                updateComboRange(curProfileView, fronts);
            }
        }
    }
}
