/*
 * Models several soundbar variants as four static instances that share the X20 base under the
 * MRX520 type and are told apart by their name and model strings. Before measurement, two query
 * commands fill a shared pre-measurement object with whether a subwoofer and wireless surrounds
 * are present. getMeasurementInfoFromUser then reads those flags to build the speaker list without
 * a dialog. Uploads and auto target customization pass the reduced-command flag as true, and each
 * profile is treated as similar only to itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ProcessorLib
{
	partial class PwSoundbarBase : MrxX20Base
	{
        private string name;
        private string model;
		/// <summary>
		/// The MRX520 type means the base XML context code reads and writes no amp or height
		/// attributes for these instances and sets them to NA.
		/// </summary>
		private PwSoundbarBase(string name, string model) : base(X20ModelType.MRX520)  {
            this.name = name;
            this.model = model;
        }

        public static PwSoundbarBase PWSoundbar;
        public static PwSoundbarBase Soundplay;
        public static PwSoundbarBase Cadence;
        public static PwSoundbarBase Verse;

        /// <summary>
        /// Runs once, before first use of the class, so each variant is a single shared instance.
        /// </summary>
        static PwSoundbarBase()
        {
            PWSoundbar = new PwSoundbarBase("PW Soundbar", "PW Soundbar");
            Soundplay = new PwSoundbarBase("Soundplay", "Soundplay");
            Cadence = new PwSoundbarBase("Cadence", "Cadence");
            Verse = new PwSoundbarBase("Verse", "Verse");
        }
		

		public override Profile getSimilarProfile (Profile p, MeasurementContext context)
		{
			// Returns p itself and ignores context, so no profile is mapped to another.
			return p;
		}
		
		public override string Name {
			get {
				return name;
			}
		}
		public override string Model {
			get {
				return model;
			}
		}
		
		public override CommandWithResult getRefLevelQuery() {
			// Returns null: these variants offer no reference-level query.
			return null;
		}
		

		public override EqCaps getCaps ()
		{
			return getMrxX20Caps(true,true,false);
		}
		
		/// <summary>
		/// Both flags start false and are set only by the two query commands below.
		/// </summary>
		private class PwSoundbarBase_PreMeasurementInfo : PreMeasurementInfo {
			private bool m_hasSubConnected;
			private bool m_wirelessSurrounds;
			public bool hasSubConnected{get { return m_hasSubConnected; } set { m_hasSubConnected = value; }}
			public bool wirelessSurrounds { get { return m_wirelessSurrounds; } set { m_wirelessSurrounds = value; } }
			
			public PwSoundbarBase_PreMeasurementInfo ()
			{
				m_hasSubConnected = false;
				m_wirelessSurrounds = false;
			}
		}
		
		public override bool getPreMeasCommands (ref List<Command> preSetupCommands, ref PreMeasurementInfo info)
		{
			// The new object replaces info and is shared with both commands, so their responses
			// write into the object the caller receives.
			PwSoundbarBase_PreMeasurementInfo p = new PwSoundbarBase_PreMeasurementInfo();
			info = p;
			
			preSetupCommands = new List<Command>();
			preSetupCommands.Add(new CheckIfSubConnectedCommand(p));
			preSetupCommands.Add(new CheckIfSurroundConnectedCommand(p));
			return true;
		}
		
		private partial class CheckIfSubConnectedCommand : Command
		{
			/// <summary>
			/// Toggles on each getter call, so tries alternate between the plain query and the x
			/// form, starting with the plain one.
			/// </summary>
			bool old_try;
			PwSoundbarBase_PreMeasurementInfo info;
			public CheckIfSubConnectedCommand (PwSoundbarBase_PreMeasurementInfo info)
			{
				this.info = info;
			}
			public override string setter ()
			{
				return null;
			}
			
			public override string getter ()
			{
				bool retVal = old_try;
				old_try = !retVal;
				if (retVal) {
                    return "ARCSES07x?";
				} else {
                    return "ARCSES07?";
				}
			}
			
			public override Result isRespOk (string response)
			{
				// Accepts replies to either query form: 1 or 2 means connected and 0 means not.
				// Any other reply asks for a retry and leaves the flag unchanged.
				if (response.Equals("ARCSES07x1") || response.Equals("ARCSES07x2")) {
					info.hasSubConnected = true;
				} else if (response.Equals("ARCSES07x0")) {
					info.hasSubConnected = false;
				} else if (response.Equals("ARCSES071") || response.Equals("ARCSES072")) {
					info.hasSubConnected = true;
				} else if (response.Equals("ARCSES070")) {
					info.hasSubConnected = false;
				} else {
					return Result.RETRY;
				}
				return Result.OK;
			}

            public override string userDescription()
            {
                return "check if subwoofer is enabled/connected...";
            }
		}
		private partial class CheckIfSurroundConnectedCommand : Command
		{
			bool old_try;
			PwSoundbarBase_PreMeasurementInfo info;
			public CheckIfSurroundConnectedCommand (PwSoundbarBase_PreMeasurementInfo info)
			{
				this.info = info;
			}
			public override string setter ()
			{
				return null;
			}
			
			public override string getter ()
			{
				// Same alternation as the subwoofer query, starting with the plain form.
				bool retVal = old_try;
				old_try = !retVal;
				if (retVal) {
                    return "ARCSES02x?";
				} else {
                    return "ARCSES02?";
				}
			}
			
			public override Result isRespOk (string response)
			{
				// Only 1 and 0 are accepted here, in either form; anything else asks for a retry.
				if (response.Equals("ARCSES02x1")) {
					info.wirelessSurrounds = true;
				} else if (response.Equals("ARCSES02x0")) {
					info.wirelessSurrounds = false;
                } else if (response.Equals("ARCSES021")) {
					info.wirelessSurrounds = true;
				} else if (response.Equals("ARCSES020")) {
					info.wirelessSurrounds = false;
				} else {
					return Result.RETRY;
				}
				return Result.OK;
			}
			
			public override string userDescription ()
			{
                return "check if wireless surrounds are paired...";
			}
		}

		public override bool getMeasurementInfoFromUser(IWin32Window parent, ref List<MeasurementInfo> measurementList, ref List<Command> setupCommands, ref MeasurementContext context, PreMeasurementInfo info)
		{
			// Builds entries for listener positions 0 to 4 with no user prompt. With both flags
			// true each position gets six speakers, 30 entries in all; with neither flag set it
			// gets three, 15 in all.
			measurementList = new List<MeasurementInfo>();
			BasicProfile profile = BasicProfile.Config1;
			foreach (uint position in Enumerable.Range(0,5)) {
				measurementList.Add (new MrxX20SpeakerMeasInfo(BasicSpeaker.FrontLeft, profile, position, this));
				measurementList.Add (new MrxX20SpeakerMeasInfo(BasicSpeaker.Center, profile, position, this));
				measurementList.Add (new MrxX20SpeakerMeasInfo(BasicSpeaker.FrontRight, profile, position, this));
				// info must be the object from getPreMeasCommands; any other type makes this cast
				// throw InvalidCastException.
				if (((PwSoundbarBase_PreMeasurementInfo)info).wirelessSurrounds) {
					measurementList.Add (new MrxX20SpeakerMeasInfo(BasicSpeaker.SurroundRight, profile, position, this));
					measurementList.Add (new MrxX20SpeakerMeasInfo(BasicSpeaker.SurroundLeft, profile, position, this));
					
				}
				if (((PwSoundbarBase_PreMeasurementInfo)info).hasSubConnected) {
					measurementList.Add (new MrxX20SpeakerMeasInfo(BasicSpeaker.Subwoofer, profile, position, this));
				}
			}
			// No setup commands are needed, and context is not assigned, so it stays as the caller
			// passed it.
			setupCommands = new List<Command>();
			return true;
		}
		
		public override void getAutoTargetCustomizationInfo (IWin32Window parent, Dictionary<Profile, List<SpeakerCombination>> spkrList, AutoDetector autoDetector, ref Dictionary<Profile, TargetCustomizationInfo> custInfo, Dictionary<Profile, double> refLevel)
		{
			AutoTargetForm.ask(type, parent, spkrList, autoDetector, ref custInfo, refLevel, true);
		}
		
		public override List<Processor> getFamily ()
		{
			// A new list of the four static variants is built on each call.
			List<Processor> retVal = new List<Processor>();
			retVal.Add(PWSoundbar);
			retVal.Add(Soundplay);
			retVal.Add(Cadence);
			retVal.Add(Verse);
			return retVal;
		}
		
		public override List<Command> getUploadCommands (SystemEq eq, SpeakerConfiguration spkrConfig, MeasurementContext context)
		{ 	
			EqCaps caps = getUploadCaps();
			// Passes true for pwReducedCommands to the shared upload builder.
			return getUploadCommandsX20Gen(eq, spkrConfig, context, caps, true);
		}

	}
}
