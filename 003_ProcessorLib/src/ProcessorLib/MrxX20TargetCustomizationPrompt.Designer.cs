#region

using System.Diagnostics;
using System.Windows.Forms;

#endregion

namespace ProcessorLib
{
    internal partial class MrxX20TargetCustomizationPrompt : Form
    {
        #region Nested type: SubOrderComboItems

        private partial class SubOrderComboItems
        {
            public System.ValueType FindByValueT(SubInfo.ORDER value)
            {
                foreach (Entry entry in data)
                {
                    if (entry.value != value)
                    {
                        continue;
                    }
                    return entry;
                }

                System.Diagnostics.Debug.Assert(false, "Failed to find a value in the combo box");
                return null;
            }
        }


        #endregion

        #region Nested type: SpeakerOrderComboItems

        private partial class SpeakerOrderComboItems
        {
            public System.ValueType FindByValueT(SpkrInfo.ORDER value)
            {
                foreach (Entry entry in data)
                {
                    if (entry.value != value)
                    {
                        continue;
                    }
                    return entry;
                }

                System.Diagnostics.Debug.Assert(false, "Failed to find a value in the combo box");
                return null;
            }
        }


        #endregion
    }
}
