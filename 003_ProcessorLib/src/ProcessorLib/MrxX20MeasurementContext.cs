/*
 * Holds the X20 settings chosen for a measurement: the back amp, height 2 amp, height 1 and height
 * 2 selections, plus a map from one profile to another. Clone copies the four selections and
 * builds a fresh map with Helper.CloneTrivialDictionary, so changing the clone's map does not
 * touch the source's map.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace ProcessorLib
{
    class MrxX20MeasurementContext : MeasurementContext
    {
	    public X20BackAmpSelection BackAmpSelection
	    {
		    get
		    {
			    return this.backAmpSelection;
		    }
		    set
		    {
			    this.backAmpSelection = value;
		    }
	    }

	    public X20Height2AmpSelection Height2AmpSelection
	    {
		    get
		    {
			    return this.height2AmpSelection;
		    }
		    set
		    {
			    this.height2AmpSelection = value;
		    }
	    }

	    public X20Height1Selection Height1Selection
	    {
		    get
		    {
			    return this.height1Selection;
		    }
		    set
		    {
			    this.height1Selection = value;
		    }
	    }

	    public X20Height2Selection Height2Selection
	    {
		    get
		    {
			    return this.height2Selection;
		    }
		    set
		    {
			    this.height2Selection = value;
		    }
	    }

	    /// <summary>
	    /// Reading a profile that was never set throws KeyNotFoundException, as Dictionary does.
	    /// Writing adds the entry or replaces an existing one.
	    /// </summary>
	    [IndexerName("SameAsPf")]
	    public Profile this[Profile indx]
	    {
		    get
		    {
			    return this.sameAsPfs[indx];
		    }
		    set
		    {
			    this.sameAsPfs[indx] = value;
		    }
	    }

	    public override object Clone()
	    {
		    return new MrxX20MeasurementContext
		    {
			    backAmpSelection = this.backAmpSelection,
			    height2AmpSelection = this.height2AmpSelection,
			    height1Selection = this.height1Selection,
			    height2Selection = this.height2Selection,
			    sameAsPfs = Helper.CloneTrivialDictionary<Profile, Profile>(this.sameAsPfs)
		    };
	    }

        private X20BackAmpSelection backAmpSelection;
	    private X20Height2AmpSelection height2AmpSelection;
	    private X20Height1Selection height1Selection;
	    private X20Height2Selection height2Selection;
	    /// <summary>
	    /// The map is created at construction, so the indexer works on a new instance without any
	    /// setup.
	    /// </summary>
	    private Dictionary<Profile, Profile> sameAsPfs = new Dictionary<Profile, Profile>();
    }
}
