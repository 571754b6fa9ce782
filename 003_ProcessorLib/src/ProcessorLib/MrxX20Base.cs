/*
 * Implements the Processor behaviour shared by the X20 model family, with each concrete model
 * supplying its names and its capability set through getCaps. The model type given at construction
 * decides which measurement-context attributes are read and written in XML, while most command
 * building and XML parsing is passed on to ProcessorHelpers. Measurement setup runs a modal
 * prompt, turns its choices into a measurement list and setup commands, then stores the amp and
 * height selections plus per-profile mappings in an MrxX20MeasurementContext. That context later
 * drives getSimilarProfile and the XML round trip, and ReadXmlMeasurementContext must be called
 * with the reader on the context element.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;


namespace ProcessorLib
{
    abstract class MrxX20Base : Processor
    {
		/// <summary>
		/// Fixed at construction; it chooses which context attributes the XML reader and writer
		/// handle, and it is passed to the prompts and the auto-target helper.
		/// </summary>
		protected X20ModelType type;
		
		protected MrxX20Base (X20ModelType type)
		{
			this.type = type;
		}
		

        public X20ModelType GetBaseType()
		{
			return type;
		}
		
		/// <summary>
		/// Returning false tells the caller there is no pre-measurement step for these models;
		/// PwSoundbarBase overrides this to supply its connection queries.
		/// </summary>
		public override bool getPreMeasCommands (ref List<Command> preSetupCommands, ref PreMeasurementInfo info)
		{
			return false;
		}
		
		public override bool getMeasurementInfoFromUser (IWin32Window parent, ref List<MeasurementInfo> measurementList, ref List<Command> setupCommands, ref MeasurementContext context, PreMeasurementInfo info)
		{
			MrxX20MeasInfo x20MeasInfo;
			MrxX20MeasurementContext mrxX20context;
			MrxX20MeasurementPrompt measurementPrompt = null;

			// The same caps profile list feeds the prompt and the mapping copy below, so both work
			// over one set of profiles.
			EqCaps caps = getCaps();
			List<Profile> profiles = caps.profiles;
						
			x20MeasInfo = new MrxX20MeasInfo(type, profiles);
			measurementPrompt = new MrxX20MeasurementPrompt(x20MeasInfo);
			try
			{
				// A cancelled dialog returns false before any ref argument is assigned, so the
				// caller's list, commands and context stay as they were passed in.
				if (DialogResult.OK != measurementPrompt.ShowDialog(parent))
				{
					return false;
				}
				
				
				// Converts the prompt's choices into per-speaker measurement entries;
				// setupCommands is passed by ref so the conversion can fill it.
				measurementList = MrxX20SpeakerMeasInfo.FromMrxX20MeasInfo(x20MeasInfo, ref setupCommands, this);
				
				mrxX20context = new MrxX20MeasurementContext();
				mrxX20context.BackAmpSelection = x20MeasInfo.backAmpSelection;
				mrxX20context.Height2AmpSelection = x20MeasInfo.height2AmpSelection;
				mrxX20context.Height1Selection = x20MeasInfo.height1Selection;
				mrxX20context.Height2Selection = x20MeasInfo.height2Selection;
				// Copies, for every profile in caps, the profile it is treated as similar to;
				// getSimilarProfile later reads this mapping.
				foreach (Profile curProfile in profiles)
				{
					mrxX20context[curProfile] = x20MeasInfo[curProfile];
				}
				
				context = mrxX20context;
				
				return true;
			}
			finally
			{
				// Runs on every exit, including cancel and exceptions, so the dialog is disposed
				// once.
				measurementPrompt.Dispose();
			}
		}
		
		public override bool getTargetCustomizationInfoFromUser (IWin32Window parent, Dictionary<Profile, List<SpeakerCombination>> spkrList, AutoDetector autoDetector, ref Dictionary<Profile, TargetCustomizationInfo> custInfo, Dictionary<Profile, double> refLevel, Dictionary<Profile, double> refLevelOffset, Dictionary<Profile, Dictionary<Speaker, double>> spkrLevels)
		{
			// The second argument is true when this instance is a PwSoundbarBase, so one prompt
			// serves both kinds of processor.
			MrxX20TargetCustomizationPrompt prompt = new MrxX20TargetCustomizationPrompt(type, this is PwSoundbarBase, spkrList, autoDetector, custInfo, refLevel, refLevelOffset, spkrLevels);
			try
			{
				// Cancelling leaves the caller's customisations as they were.
				if (DialogResult.OK != prompt.ShowDialog(parent))
				{
					return false;
				}
				custInfo = prompt.GetCustInfo();
				return true;
			}
			finally
			{
				prompt.Dispose();
			}
		}
		
		public override void getAutoTargetCustomizationInfo (IWin32Window parent, Dictionary<Profile, List<SpeakerCombination>> spkrList, AutoDetector autoDetector, ref Dictionary<Profile, TargetCustomizationInfo> custInfo, Dictionary<Profile, double> refLevel)
		{
			// Passes false for pwReducedCommands; PwSoundbarBase overrides this method to pass
			// true.
			AutoTargetForm.ask(type, parent, spkrList, autoDetector, ref custInfo, refLevel, false);
		}
		
		public override ProcessorFirmware GetFirmwareReprogrammer ()
		{
			return null;
		}
		
		public override List<Processor> getFamily ()
		{
			// A new list is built on each call, so callers may change it while the singletons
			// inside keep their identity.
			List<Processor> retVal = new List<Processor>();
			retVal.Add(Mrx1120.singleton);
			retVal.Add(Mrx720.singleton);
			retVal.Add(Mrx520.singleton);
			retVal.Add(Avm60.singleton);
				
			return retVal;
		}
		
		

		public override List<Command> getUploadCommands (SystemEq eq, SpeakerConfiguration spkrConfig, MeasurementContext context)
		{ 	
			// Uses getUploadCaps rather than getCaps, so a model that overrides it, such as
			// Mrx520, builds uploads from its upload-specific capability set.
			EqCaps caps = getUploadCaps();
			return getUploadCommandsX20Gen(eq, spkrConfig, context, caps, false);
		}
		
		public override List<Command> getEraseARCCommands ()
		{
			return getEraseARCCommandsX20Gen();
		}
		
		public override List<Command> getArcModeEnterCommand (bool measuring)
		{
			// The same enter commands are returned whatever the value of measuring.
			return getArcModeEnterCommandX20Gen();
		}
		
		public override List<Command> getArcModeExitCommand ()
		{
			return getArcModeExitCommandX20Gen();
		}
		
		public override List<Command> getStopArcChirpCommand ()
		{
			return getStopArcChirpCommandX20Gen();
		}
		
		public override List<Command> getArcChirpCommand (Speaker s)
		{
			return getArcChirpCommandX20Gen(s);
		}
		
		public override List<Profile> getSimilarProfiles(List<Profile> p)
		{
			// The argument is not consulted; every profile in the model's caps is returned.
			EqCaps caps = getCaps();
			return caps.profiles;
		}
		
		public override Profile getSimilarProfile (Profile p, MeasurementContext context)
		{
			// context must be an MrxX20MeasurementContext; the result is the profile stored for p,
			// which is null when p was given no SameAs target.
			return (context as MrxX20MeasurementContext)[p];
		}
		
		public override bool isDolbyAtmosSpeaker (Profile p, Speaker s, MeasurementContext context)
		{
			return isDolbyAtmosSpeakerX20Gen(p, s, context);
		}
				
		public override uint filterBiquadCount (Profile p, Speaker s, MeasurementContext context)
		{
			uint retVal;
			
			// Speakers that isDolbyAtmosSpeaker reports as height speakers get two fewer biquads
			// than caps.biqCount. With a count of 10, such a speaker gets 8 and any other speaker
			// gets 10.
			EqCaps caps = getCaps();
			retVal = caps.biqCount;
			
			if (isDolbyAtmosSpeaker(p, s, context)) {
				retVal -= 2;
			}
			
			return retVal;
		}
		
		public override CommandWithResult getRefLevelQuery ()
		{
			return new GetRefLevelCommand();
		}
		
		public override bool GetCanAudioStreamIp ()
		{
			return false;
		}
		
		public override Profile ReadXmlProfile (XmlReader reader)
		{
			// Reads the profile from the nP attribute, the same name WriteXmlProfile writes, so
			// profiles round-trip by name.
			return (ReadXmlProfileX20Gen(reader, "nP"));
		}
		
		public override void WriteXmlProfile (XmlWriter writer, Profile p)
		{
			writer.WriteAttributeString ("nP", p.Name);
		}
		
		public override Frequency ReadXmlFrequency (XmlReader reader)
		{
			return (ReadXmlFrequencyX20Gen(reader, "F"));
		}
		
		public override void WriteXmlFrequency (XmlWriter writer, Frequency p)
		{
            // XmlConvert writes the hertz value in culture-invariant form, so the F attribute does
            // not depend on the machine's locale.
            writer.WriteAttributeString("F", System.Xml.XmlConvert.ToString(p.Hertz));
		}
		
		public override Speaker ReadXmlSpeaker (XmlReader reader)
		{
			return (ReadXmlSpeakerX20Gen(reader, "nS"));
		}
		
		public override void WriteXmlSpeaker (XmlWriter writer, Speaker p)
		{
			writer.WriteAttributeString ("nS", p.Name);
		}	
		
		public override SpeakerCombination ReadXmlSpeakerCombination(XmlReader reader)
		{
			return ReadXmlSpeakerCombinationGen(reader, "nC");
		}
		
		public override void WriteXmlSpeakerCombination(XmlWriter writer, SpeakerCombination p)
		{
			writer.WriteAttributeString("nC", p.Name);
		}
		
		public override MeasurementInfo ReadXmlMeasurementInfo (XmlReader reader)
		{
			MrxX20SpeakerMeasInfo retVal;
			BasicSpeaker speaker;
			BasicProfile profile;
			uint listenerPosition = 0;
			
			// Attributes are read from the current element in the order Pos, nP, nS;
			// listenerPosition starts at 0 and is handed to the helper by ref.
			ReadXmlMrxX20MeasInfo (reader, "Pos", ref listenerPosition);
			// These casts throw InvalidCastException if the helpers return anything other than a
			// BasicProfile or a BasicSpeaker.
			profile = (BasicProfile)ReadXmlProfile (reader);
			speaker = (BasicSpeaker)ReadXmlSpeaker (reader);
			
			retVal = new MrxX20SpeakerMeasInfo (speaker, profile, listenerPosition, this);
			
			return retVal;
		}
		
		public override void WriteXmlMeasurementInfo (XmlWriter writer, MeasurementInfo p)
		{
			MrxX20SpeakerMeasInfo measInfo = (MrxX20SpeakerMeasInfo)p;
			string elementString;
			uint value;
			string description;
			
			// Desc counts the position from one while Pos stores it from zero, so stored position
			// 0 is described as Position #1. Only Pos, nP and nS are read back.
			uint position = measInfo.getListenerPosition ()+1;
			description = "Position #" + position.ToString() + " " + measInfo.getProfile().ToString() + " " + measInfo.getSpeaker().ToString();
			writer.WriteAttributeString ("Desc", description);
			
			value = measInfo.getListenerPosition ();
			elementString = "Pos";
			writer.WriteAttributeString (elementString, System.Xml.XmlConvert.ToString(value));
			
			WriteXmlProfile (writer, measInfo.getProfile ());
			WriteXmlSpeaker (writer, measInfo.getSpeaker ());
		}

		public override MeasurementContext ReadXmlMeasurementContext (XmlReader reader)
		{
			MrxX20MeasurementContext retVal;
			X20Height2Selection height2;
			X20Height1Selection height1;
			X20BackAmpSelection backAmp;
			X20Height2AmpSelection height2Amp;

			// The depth of the context element is recorded before any read, so the loop below
			// reads only the elements inside it.
			int depth = reader.Depth;
			
			retVal = new MrxX20MeasurementContext();
			
			// Only MRX720 and MRX1120 carry BackAmpSelection. MainBack and Zone2 are accepted for
			// both, Height1 only for MRX720, and any other value throws ArgumentException; other
			// models get NA.
			switch (type) {
			case X20ModelType.MRX720:
			case X20ModelType.MRX1120:
				backAmp = (X20BackAmpSelection)ReadXmlMrxX20MeasInfoEnum(reader, "BackAmpSelection");
				switch (backAmp) {
				case X20BackAmpSelection.MainBack:
				case X20BackAmpSelection.Zone2:
					break;
				default:
					if (type != X20ModelType.MRX720 || backAmp != X20BackAmpSelection.Height1) {
					    throw new ArgumentException("BackAmpSelection is out of range");
					}
					break;
				}
				retVal.BackAmpSelection = backAmp;
				break;	
			default:
				retVal.BackAmpSelection = X20BackAmpSelection.NA;
				break;
			}
			
			// Height2AmpSelection exists only for MRX1120 and must be Height2 or Zone2; other
			// models get NA.
			switch (type) {
			case X20ModelType.MRX1120:
				height2Amp = (X20Height2AmpSelection)ReadXmlMrxX20MeasInfoEnum(reader, "Height2AmpSelection");
				switch (height2Amp) {
				case X20Height2AmpSelection.Height2:
				case X20Height2AmpSelection.Zone2:
					retVal.Height2AmpSelection = height2Amp;
					break;
				default:
					throw new ArgumentException("Height2AmpSelection is out of range");
				}
				break;
			default:
				retVal.Height2AmpSelection = X20Height2AmpSelection.NA;
				break;
			}
			
			// MRX720, MRX1120 and AVM60 carry both height selections; the MRX520 type, which
			// PwSoundbarBase also uses, gets NA for both.
			switch (type) {
			case X20ModelType.MRX720:
			case X20ModelType.MRX1120:
			case X20ModelType.AVM60:
				height1 = (X20Height1Selection)ReadXmlMrxX20MeasInfoEnum(reader, "Height1Selection");
				// A stored MiddleOnWall_removed value is read as MiddleInCeiling, so files that
				// hold it still load.
				height1 = (height1==X20Height1Selection.MiddleOnWall_removed)?X20Height1Selection.MiddleInCeiling:height1;
				height2 = (X20Height2Selection)ReadXmlMrxX20MeasInfoEnum(reader, "Height2Selection");
				height2 = (height2==X20Height2Selection.MiddleOnWall_removed)?X20Height2Selection.MiddleInCeiling:height2;
				// check takes both selections by ref, so the values stored below are the ones it
				// leaves after validating the pair.
				if (!MrxX20MeasInfo.check(ref height1, ref height2)) {
					throw new ArgumentException("Height1Selection or Height2Selection is out of range");
				}
				retVal.Height1Selection = height1;
				retVal.Height2Selection = height2;
				break;
			default:
				retVal.Height1Selection = X20Height1Selection.NA;
				retVal.Height2Selection = X20Height2Selection.NA;
				break;
			}
			
			// now read the elements
			reader.ReadStartElement ();
			
			
			EqCaps eq = getCaps ();
			// by default, all of the profiles will map to null
			foreach (Profile similarTo in eq.profiles) {
				retVal [similarTo] = null;
			}
			// Child elements are read while the reader stays deeper than the context element. Each
			// SameAs child maps its nP profile to its target profile, and any other child is
			// stepped over.
			if (reader.NodeType == XmlNodeType.Element) {
				while (reader.Depth > depth) {
					if (reader.Name.Equals("SameAs")) {
						int innerDepth = reader.Depth;
						Profile target;
						Profile similarTo;

						similarTo = this.ReadXmlProfile(reader);
						target = this.ReadXmlProfileX20Gen(reader,"target");
						
						// For an empty SameAs, the start read already moves past it, and the depth
						// test keeps the context's own end tag from being consumed here; for a
						// non-empty one, the matching end tag is read.
						reader.ReadStartElement();
						if (reader.NodeType == XmlNodeType.EndElement && innerDepth <= reader.Depth) {
							reader.ReadEndElement();
						}

						retVal [similarTo] = target;
					} else {
						int curDepth = reader.Depth;
						reader.ReadStartElement();
						if (reader.NodeType == XmlNodeType.EndElement && curDepth <= reader.Depth) {
							reader.ReadEndElement();
						}
					}
					// Stops at the first non-element node, such as the context's end tag.
					if (reader.NodeType != XmlNodeType.Element) {
						break;
					}
				}
			}
			// Consumes the context's end tag when present, leaving the reader past the whole
			// context.
			if (reader.NodeType == XmlNodeType.EndElement && depth <= reader.Depth) {
				reader.ReadEndElement();
			}
			return retVal;
		}
		
		public override void WriteXmlMeasurementContext (XmlWriter writer, MeasurementContext eq)
		{
			MrxX20MeasurementContext context = (MrxX20MeasurementContext)eq;
			
			// These switches mirror the reader's, so each model writes exactly the attributes
			// ReadXmlMeasurementContext expects for it; the MRX520 type writes none.
			switch (type) {
			case X20ModelType.MRX720:
			case X20ModelType.MRX1120:
				writer.WriteAttributeString("BackAmpSelection", XmlConvert.ToString((int)context.BackAmpSelection));
				break;
			}
			switch (type) {
			case X20ModelType.MRX1120:
				writer.WriteAttributeString("Height2AmpSelection", XmlConvert.ToString((int)context.Height2AmpSelection));
				break;
			}
			switch (type) {
			case X20ModelType.MRX720:
			case X20ModelType.MRX1120:
			case X20ModelType.AVM60:
				writer.WriteAttributeString("Height1Selection", XmlConvert.ToString((int)context.Height1Selection));
				break;
			}
			switch (type) {
			case X20ModelType.MRX720:
			case X20ModelType.MRX1120:
			case X20ModelType.AVM60:
				writer.WriteAttributeString("Height2Selection", XmlConvert.ToString((int)context.Height2Selection));
				break;
			}
			
			EqCaps caps = getCaps();
			// Only non-null mappings become SameAs elements; the reader's null default restores
			// the rest as null.
			foreach (Profile similarTo in caps.profiles) {
				if (context[similarTo] != null) {
					writer.WriteStartElement("SameAs");
					WriteXmlProfile(writer,similarTo);
					writer.WriteAttributeString("target",context[similarTo].Name);
					writer.WriteEndElement();
				}
			}
		}
				
		/// <summary>
		/// The base upload caps equal the normal caps; Mrx520 overrides this with its upload
		/// variant.
		/// </summary>
		public virtual EqCaps getUploadCaps()
		{
			return getCaps();
		}

		// The X20 bodies stand in ProcessorHelpers; these members give them the names this family calls.
		protected EqCaps getMrxX20Caps(bool is520Style, bool isPwSoundbarStyle, bool isUpload)
		{
			// Mrx520 and PwSoundbarBase pass is520Style true, PwSoundbarBase passes
			// isPwSoundbarStyle true, and Mrx520's getUploadCaps passes isUpload true.
			return ProcessorHelpers.MakeX20EqCaps(is520Style, isPwSoundbarStyle, isUpload);
		}

		protected List<Command> getUploadCommandsX20Gen(SystemEq eq, SpeakerConfiguration spkrConfig, MeasurementContext context, EqCaps caps, bool pwReducedCommands)
		{
			return ProcessorHelpers.MakeX20UploadCommands(eq, spkrConfig, context, caps, pwReducedCommands);
		}

		protected List<Command> getEraseARCCommandsX20Gen()
		{
			return ProcessorHelpers.MakeX20CoefficientsInvalidCommands();
		}

		protected List<Command> getArcModeEnterCommandX20Gen()
		{
			return ProcessorHelpers.MakeX20EnterArcCommands();
		}

		protected List<Command> getArcModeExitCommandX20Gen()
		{
			return ProcessorHelpers.MakeX20ExitArcCommands();
		}

		protected List<Command> getStopArcChirpCommandX20Gen()
		{
			return ProcessorHelpers.MakeX20StopSweepCommands();
		}

		protected List<Command> getArcChirpCommandX20Gen(Speaker s)
		{
			return ProcessorHelpers.MakeX20SpeakerMeasurementCommands(s);
		}

		protected bool isDolbyAtmosSpeakerX20Gen(Profile p, Speaker s, MeasurementContext context)
		{
			return ProcessorHelpers.IsDolbyHeight(p, s, context);
		}

		protected Profile ReadXmlProfileX20Gen(XmlReader reader, string name)
		{
			return ProcessorHelpers.ReadBasicProfile(reader, name);
		}

		protected Frequency ReadXmlFrequencyX20Gen(XmlReader reader, string name)
		{
			return ProcessorHelpers.ReadBasicFrequency(reader, name);
		}

		protected Speaker ReadXmlSpeakerX20Gen(XmlReader reader, string name)
		{
			return ProcessorHelpers.ReadBasicSpeaker(reader, name);
		}

		protected SpeakerCombination ReadXmlSpeakerCombinationGen(XmlReader reader, string name)
		{
			return ProcessorHelpers.ReadBasicSpeakerCombination(reader, name);
		}

		/// <summary>
		/// value is passed by ref, so the caller sets its starting value before the read.
		/// </summary>
		protected void ReadXmlMrxX20MeasInfo(XmlReader reader, string name, ref uint value)
		{
			ProcessorHelpers.ReadUInt32Attribute(reader, name, ref value);
		}

		protected int ReadXmlMrxX20MeasInfoEnum(XmlReader reader, string name)
		{
			// Callers cast the returned int to an X20 enum and range-check it themselves.
			return ProcessorHelpers.ReadIntAttribute(reader, name);
		}

		/// <summary>
		/// Static wrapper used by both auto-target overrides: the base passes pwReducedCommands
		/// false and PwSoundbarBase passes true.
		/// </summary>
		protected static class AutoTargetForm
		{
			public static void ask(X20ModelType type, IWin32Window parent, Dictionary<Profile, List<SpeakerCombination>> spkrList, AutoDetector autoDetector, ref Dictionary<Profile, TargetCustomizationInfo> custInfo, Dictionary<Profile, double> refLevel, bool pwReducedCommands)
			{
				ProcessorHelpers.AutoDetectX20Customizations(type, parent, spkrList, autoDetector, ref custInfo, refLevel, pwReducedCommands);
			}
		}
	}
}
