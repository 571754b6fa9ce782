/*
 * Keeps a combo box in step with one of two entry lists, chosen by isFullRange, together with that
 * list's default entry. updateComboValues refills the box, and UpdateFullRange switches lists
 * while carrying the selected value across.
 */
using System;
using System.Windows.Forms;

namespace ProcessorLib {
	// a drop-down list of optional speakers to set
	// an associated check box to indicate whether we are setting the optional speakers
	internal class SpkrComboInfo {
		public GenericCrossoverList dropData;
		public ValueType defaultDropData;

		public GenericCrossoverList dropDataExtended;
		public ValueType defaultDropDataExtended;

		public ComboBox combo;
		public CheckBox check;
		public bool isFullRange;

		public GenericCrossoverList DropData {
			get {
				if (isFullRange) {
					return dropDataExtended;
				}
				return dropData;
			}
		}

		public ValueType Default {
			get {
				if (isFullRange) {
					return defaultDropDataExtended;
				}
				return defaultDropData;
			}
		}

		public void updateComboValues(uint prefValue) {
			var idx = -1;
			combo.Items.Clear();
			foreach (var i in DropData.Data()) {
				combo.Items.Add(i);
				if (i.value == prefValue) {
					idx = combo.Items.Count - 1;
				}
			}
			// No entry had prefValue, so the default's index is used; Default must be a boxed
			// Entry from the active list, or the cast or the selection fails.
			if (idx == -1) {
				idx = ((GenericCrossoverList.Entry)this.Default).index;
			}
			combo.SelectedIndex = idx;
		}

		public ValueType FindByValue(uint value) {
			ValueType retval;
			if (isFullRange) {
				retval = dropDataExtended.FindByValueT(value);
			} else {
				retval = dropData.FindByValueT(value);
			}
			return retval;
		}

		public void UpdateFullRange(bool newFr) {
			if (isFullRange != newFr) {
				// Read before the flag flips, because GetSelectedValue indexes the list still
				// shown.
				uint selValue = GetSelectedValue();
				isFullRange = newFr;
				updateComboValues(selValue);
			}
		}

		public uint GetSelectedValue() {
			int idx = combo.SelectedIndex;
			return DropData.ValueFromIndex(idx);
		}
	}
}
