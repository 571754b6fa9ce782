/*
 * Holds measurement options for two profiles. Each profile records which speaker groups to measure
 * (center, surrounds, backs, subwoofer) and how many listener positions. A container pairs two
 * such profiles with a back-amp selection and a TYPE. Profile settings are copied field by field
 * through op_Assign, and check brings them into range against a given back-amp choice.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MrxX10
{
    internal class MrxX10ProfileMeasInfo
    {
        public bool center;

        public bool surrounds;

        public bool backs;

        public bool subwoofer;

        public uint numberOfPositions;

        public MrxX10ProfileMeasInfo([MarshalAs(UnmanagedType.U1)] bool disableBacks)
        {
            this.center = true;
            this.surrounds = true;
            this.backs = (disableBacks ? false : true);
            this.subwoofer = true;
            this.numberOfPositions = 1u;
        }

        /// <summary>
        /// Backs stay enabled only when surrounds are on and backAmp is MainBack. The position
        /// count is clamped to 5..10, so the constructor's default of 1 becomes 5 and 12 becomes
        /// 10.
        /// </summary>
        public void check(BACK_AMP_SELECTION backAmp)
        {
            if ((!this.surrounds || backAmp != BACK_AMP_SELECTION.MainBack))
            {
                this.backs = false;
            }
            if (this.numberOfPositions < 5)
            {
                this.numberOfPositions = 5u;
            }
            if (this.numberOfPositions > 10)
            {
                this.numberOfPositions = 10u;
            }
        }

        [SpecialName]
        public void op_Assign(MrxX10ProfileMeasInfo o)
        {
            this.center = o.center;
            this.surrounds = o.surrounds;
            this.backs = o.backs;
            this.subwoofer = o.subwoofer;
            this.numberOfPositions = o.numberOfPositions;
        }
    }

    internal class MrxX10MeasInfo
    {
        public readonly MrxX10ProfileMeasInfo pf1;

        public readonly MrxX10ProfileMeasInfo pf2;

        public bool pf2SameAs1;

        public BACK_AMP_SELECTION backAmpSelection;

        public TYPE type;

        public MrxX10MeasInfo(TYPE type)
        {
            // Both profiles start with backs off only for TYPE.A3D. pf1 and pf2 are readonly
            // references, but their fields stay writable.
            bool disableBacks = (type == TYPE.A3D);
            this.pf1 = new MrxX10ProfileMeasInfo(disableBacks);
            this.pf2 = new MrxX10ProfileMeasInfo(disableBacks);
            this.pf2SameAs1 = true;
            this.backAmpSelection = BACK_AMP_SELECTION.MainBack;
            this.type = type;
        }
    }
}
