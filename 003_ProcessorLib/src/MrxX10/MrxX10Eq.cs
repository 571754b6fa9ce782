/*
 * Adapts one family of audio processors to the generic ProcessorLib.Processor contract: an
 * abstract base holds the shared behaviour, and three sealed singleton subclasses supply the model
 * type, display strings and the flag passed to MakeX10EqCaps. The measurement and
 * target-customization steps show modal dialogs and write results back through ref parameters only
 * when the user confirms. Command-producing methods hand off to ProcessorHelpers, and the XML
 * methods write and read profiles, frequencies, speakers, speaker combinations, measurement info
 * and measurement context as short attributes. Speakers and combinations are written both by name
 * and by number, and reading tries the name first.
 */
using ProcessorLib.Properties;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
 
namespace MrxX10
{
    abstract class MrxX10Base : ProcessorLib.Processor
    {
        /// <summary>
        /// Set once by the subclass constructor and only read to build the MrxX10MeasInfo that
        /// seeds the measurement dialog.
        /// </summary>
        private TYPE type;
        protected MrxX10Base(TYPE type)
        {
            this.type = type;
        }
        /// <summary>
        /// U1 marshals the bool as a single byte for native callers; the same attribute appears on
        /// every bool override here.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool getPreMeasCommands(ref List<ProcessorLib.Command> preSetupCommands, ref ProcessorLib.PreMeasurementInfo info)
        {
            // Returns false without touching preSetupCommands or info, so no pre-measurement step
            // is supplied.
            return false;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool getMeasurementInfoFromUser(IWin32Window parent, ref List<ProcessorLib.MeasurementInfo> measurementList, ref List<ProcessorLib.Command> setupCommands, ref ProcessorLib.MeasurementContext context, ProcessorLib.PreMeasurementInfo info)
        {
            // The dialog edits measInfo in place, and its fields are read back only after OK.
            MrxX10MeasInfo measInfo = new MrxX10MeasInfo(type);
            using (ProcessorLib.MrxX10MeasurementPrompt dlg = new ProcessorLib.MrxX10MeasurementPrompt(measInfo))
            {
                if (DialogResult.OK == dlg.ShowDialog(parent))
                {
                    // setupCommands goes by ref so FromMrxX10MeasInfo can replace or extend it
                    // before the mute and sweep commands are appended after whatever it holds.
                    measurementList = MrxX10SpeakerMeasInfo.FromMrxX10MeasInfo(measInfo, ref setupCommands);
                    MrxX10MeasurementContext c = new MrxX10MeasurementContext();
                    c.BackAmpSelection = measInfo.backAmpSelection;
                    context = c;
                    // Appended in a fixed order: mute, start sweep, stop sweep, unmute, so the
                    // unmute comes after the sweep commands in the list.
                    setupCommands.AddRange(ProcessorHelpers.MakeX10MuteCommands(true));
                    setupCommands.AddRange(ProcessorHelpers.MakeX10StartSweepCommands(2000));
                    setupCommands.AddRange(ProcessorHelpers.MakeX10StopSweepCommands(500));
                    setupCommands.AddRange(ProcessorHelpers.MakeX10MuteCommands(false));                    
                    return true;
                }
            }
            // On cancel, measurementList, setupCommands and context keep their incoming values,
            // and any edits made to measInfo are dropped.
            return false;
        }
        /// <summary>
        /// Needs no dialog; the helper fills custInfo from the auto detector and reference levels.
        /// </summary>
        public override void getAutoTargetCustomizationInfo(IWin32Window parent, Dictionary<ProcessorLib.Profile, List<ProcessorLib.SpeakerCombination>> spkrList, ProcessorLib.AutoDetector autoDetector, ref Dictionary<ProcessorLib.Profile, ProcessorLib.TargetCustomizationInfo> custInfo, Dictionary<ProcessorLib.Profile, double> refLevel)
        {
            ProcessorHelpers.AutoDetectX10Customizations(parent, spkrList, autoDetector, ref custInfo, refLevel);
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool getTargetCustomizationInfoFromUser(IWin32Window parent, Dictionary<ProcessorLib.Profile, List<ProcessorLib.SpeakerCombination>> spkrList, ProcessorLib.AutoDetector autoDetector, ref Dictionary<ProcessorLib.Profile, ProcessorLib.TargetCustomizationInfo> custInfo, Dictionary<ProcessorLib.Profile, double> refLevel, Dictionary<ProcessorLib.Profile, double> refLevelOffset, Dictionary<ProcessorLib.Profile, Dictionary<ProcessorLib.Speaker, double>> spkrLevels)
        {
            // The dialog edits copies; custInfo is replaced only when the user presses OK.
            using (ProcessorLib.MrxX10TargetCustomizationPrompt dlg = new ProcessorLib.MrxX10TargetCustomizationPrompt(spkrList, custInfo))
            {
                if (DialogResult.OK == dlg.ShowDialog(parent))
                {
                    custInfo = dlg.GetCustInfo();
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Null here means this family offers no firmware reprogrammer.
        /// </summary>
        public override ProcessorLib.ProcessorFirmware GetFirmwareReprogrammer()
        {
            return null;
        }

        /// <summary>
        /// Builds a new list on each call, ordered 710, 510, 310, from the static singletons.
        /// </summary>
        public override List<ProcessorLib.Processor> getFamily()
        {
            List<ProcessorLib.Processor> ret = new List<ProcessorLib.Processor>();
            ret.Add(Mrx710.singleton);
            ret.Add(Mrx510.singleton);
            ret.Add(Mrx310.singleton);
            return ret;
        }
        public override List<ProcessorLib.Command> getUploadCommands(ProcessorLib.SystemEq eq, ProcessorLib.SpeakerConfiguration spkrConfig, ProcessorLib.MeasurementContext context)
        {
            return ProcessorHelpers.MakeX10UploadCommands(eq, spkrConfig, context);
        }
        public override List<ProcessorLib.Command> getEraseARCCommands()
        {
            return ProcessorHelpers.MakeX10CoefficientsInvalidCommands();
        }
        public override List<ProcessorLib.Command> getArcModeEnterCommand([MarshalAs(UnmanagedType.U1)] bool measuring)
        {
            return ProcessorHelpers.MakeX10EnterArcCommands();
        }
        public override List<ProcessorLib.Command> getArcModeExitCommand()
        {
            return ProcessorHelpers.MakeX10ExitArcCommands();
        }
        /// <summary>
        /// Passes 0 to the stop-sweep helper, whereas the measurement setup passes 500.
        /// </summary>
        public override List<ProcessorLib.Command> getStopArcChirpCommand()
        {
            return ProcessorHelpers.MakeX10StopSweepCommands(0);
        }
        public override List<ProcessorLib.Command> getArcChirpCommand(ProcessorLib.Speaker s)
        {
            return ProcessorHelpers.MakeX10SpeakerMeasurementCommands(s);
        }
        /// <summary>
        /// Ignores the given list and returns every profile in this model's caps.
        /// </summary>
        public override List<ProcessorLib.Profile> getSimilarProfiles(List<ProcessorLib.Profile> p)
        {
            ProcessorLib.EqCaps caps = getCaps();
            return caps.profiles;
        }
        /// <summary>
        /// Ignores both arguments and always answers with the first profile in the caps.
        /// </summary>
        public override ProcessorLib.Profile getSimilarProfile(ProcessorLib.Profile p, ProcessorLib.MeasurementContext context)
        {
            ProcessorLib.EqCaps caps = getCaps();
            return caps.profiles[0];
        }
        public override ProcessorLib.CommandWithResult getRefLevelQuery()
        {
            return new GetRefLevelCommand();
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool GetCanAudioStreamIp()
        {
            return false;
        }
        /// <summary>
        /// Reads the "P" attribute that WriteXmlProfile writes.
        /// </summary>
        public override ProcessorLib.Profile ReadXmlProfile(XmlReader reader)
        {
            return ProcessorHelpers.ReadX10Profile(reader, "P");
        }
        public override void WriteXmlProfile(XmlWriter writer, ProcessorLib.Profile p)
        {
            // The cast means only MrxX10Profile instances can be written; any other Profile throws
            // InvalidCastException.
            writer.WriteAttributeString("P", XmlConvert.ToString(((MrxX10Profile)p).Number));
        }
        public override ProcessorLib.Frequency ReadXmlFrequency(XmlReader reader)
        {
            return ProcessorHelpers.ReadBasicFrequency(reader, "F");
        }
        public override void WriteXmlFrequency(XmlWriter writer, ProcessorLib.Frequency p)
        {
            writer.WriteAttributeString("F", XmlConvert.ToString(p.Hertz));
        }
        /// <summary>
        /// Tries the "nS" name attribute first; if that lookup yields null, falls back to the
        /// numeric "S" attribute, so files carrying only "S" still load.
        /// </summary>
        public override ProcessorLib.Speaker ReadXmlSpeaker(XmlReader reader)
        {
            ProcessorLib.Speaker rslt = null;
            rslt = ProcessorHelpers.ReadX10SpeakerByName(reader, "nS");
            if (rslt == null)
                rslt = ProcessorHelpers.ReadX10SpeakerByIndex(reader, "S");
            return rslt;
        }
        public override void WriteXmlSpeaker(XmlWriter writer, ProcessorLib.Speaker p)
        {
            // Both attributes are written so that either lookup path in ReadXmlSpeaker can resolve
            // the speaker.
            writer.WriteAttributeString("nS", p.Name);
            writer.WriteAttributeString("S", XmlConvert.ToString(((MrxX10Speaker)p).Number));
        }

        /// <summary>
        /// Same name-then-number order as ReadXmlSpeaker, using "nC" and then "C".
        /// </summary>
        public override ProcessorLib.SpeakerCombination ReadXmlSpeakerCombination(XmlReader reader)
        {
            ProcessorLib.SpeakerCombination rslt = null;
            rslt = ProcessorHelpers.ReadX10SpeakerCombinationByName(reader, "nC");
            if (rslt == null)
                rslt = ProcessorHelpers.ReadX10SpeakerCombinationByIndex(reader, "C");
            return rslt;
        }
        public override void WriteXmlSpeakerCombination(XmlWriter writer, ProcessorLib.SpeakerCombination p)
        {
            writer.WriteAttributeString("nC", p.Name);
            writer.WriteAttributeString("C", XmlConvert.ToString(((MrxX10SpeakerCombination)p).Number));
        }
        /// <summary>
        /// Position, profile and speaker are all read from attributes of the same element, matching
        /// what WriteXmlMeasurementInfo writes; the "Desc" attribute is not read back.
        /// </summary>
        public override ProcessorLib.MeasurementInfo ReadXmlMeasurementInfo(XmlReader reader)
        {
            uint position = 0;
            // A missing "Pos" attribute throws XmlException.
            ProcessorHelpers.ReadUInt32Attribute(reader, "Pos", ref position);
            var prof = (MrxX10Profile)ReadXmlProfile(reader);
            return new MrxX10SpeakerMeasInfo((MrxX10Speaker)ReadXmlSpeaker(reader), prof, position);
        }
        public override void WriteXmlMeasurementInfo(XmlWriter writer, ProcessorLib.MeasurementInfo p)
        {
            MrxX10SpeakerMeasInfo m = (MrxX10SpeakerMeasInfo)p;
            // Human-readable label with a one-based position: stored position 0 becomes "Position
            // #1", followed by the profile and speaker text.
            writer.WriteAttributeString("Desc", "Position #" + (m.getListenerPosition() + 1).ToString() + " " + m.getProfile().ToString() + " " + m.getSpeaker().ToString());
            writer.WriteAttributeString("Pos", XmlConvert.ToString(m.getListenerPosition()));
            WriteXmlProfile(writer, m.getProfile());
            WriteXmlSpeaker(writer, m.getSpeaker());
        }
        /// <summary>
        /// Reads the back-amp attribute and then consumes the element itself, so the reader ends up
        /// past it.
        /// </summary>
        public override ProcessorLib.MeasurementContext ReadXmlMeasurementContext(XmlReader reader)
        {
            BACK_AMP_SELECTION backAmpSelection;
            MrxX10MeasurementContext rslt;
            // Depth is taken before ReadStartElement so the end-tag check below can tell this
            // element's end tag from an enclosing one.
            int depth = reader.Depth;
            rslt = new MrxX10MeasurementContext();
            // The int is cast straight to the enum, which accepts any value, so the range check
            // below does the validation.
            backAmpSelection = (BACK_AMP_SELECTION)ProcessorHelpers.ReadIntAttribute(reader, "BackAmpSelection");
            // Only values from MainBack through MainFrontBiAMP are accepted; anything else in the file
            // stops the load with an ArgumentException rather than keeping an unknown selection.
            if (backAmpSelection >= BACK_AMP_SELECTION.MainBack &&
            backAmpSelection <= BACK_AMP_SELECTION.MainFrontBiAMP)
            {
                rslt.BackAmpSelection = backAmpSelection;
            }
            else
            {
                throw new ArgumentException("BACK_AMP_SELECTION is out of range");
            }
            // For an empty element such as <Ctx BackAmpSelection="1"/>, this moves past it
            // entirely and the next node may be the parent's end tag at a smaller depth, which the
            // depth test leaves alone; for <Ctx ...></Ctx> the reader lands on this element's end
            // tag at the same depth, which is then consumed.
            reader.ReadStartElement();
            if (reader.NodeType == XmlNodeType.EndElement && depth <= reader.Depth)
            {
                reader.ReadEndElement();
            }
            return rslt;
        }
        public override void WriteXmlMeasurementContext(XmlWriter writer, ProcessorLib.MeasurementContext eq)
        {
            // Stored as the enum's integer value, which ReadXmlMeasurementContext casts back and
            // range-checks.
            writer.WriteAttributeString("BackAmpSelection", XmlConvert.ToString((int)((MrxX10MeasurementContext)eq).BackAmpSelection));
        }
    }
    /// <summary>
    /// The private constructor leaves the static singleton as the only instance, which getFamily
    /// returns.
    /// </summary>
    sealed class Mrx710 : MrxX10Base
    {
        private Mrx710() : base(TYPE.MRX_710) { }
        public static readonly Mrx710 singleton = new Mrx710();
        /// <summary>
        /// Sealed so no further subclass can change the caps this model reports.
        /// </summary>
        public sealed override ProcessorLib.EqCaps getCaps()
        {
            return ProcessorHelpers.MakeX10EqCaps(false);
        }
        /// <summary>
        /// Name and Model return the same string.
        /// </summary>
        public override String Name
        {
            get { return "MRX 710"; }
        }
        public override String Model
        {
            get { return "MRX 710"; }
        }
    }
    sealed class Mrx510 : MrxX10Base
    {
        private Mrx510() : base(TYPE.MRX_510) { }
        public static readonly Mrx510 singleton = new Mrx510();
        public sealed override ProcessorLib.EqCaps getCaps()
        {
            return ProcessorHelpers.MakeX10EqCaps(false);
        }
        public override String Name
        {
            get { return "MRX 510"; }
        }
        public override String Model
        {
            get { return "MRX 510"; }
        }
    }
    sealed class Mrx310 : MrxX10Base
    {
        private Mrx310() : base(TYPE.MRX_310) { }
        public static readonly Mrx310 singleton = new Mrx310();
        public sealed override ProcessorLib.EqCaps getCaps()
        {
            // Only the 310 passes true to MakeX10EqCaps; the 710 and 510 pass false.
            return ProcessorHelpers.MakeX10EqCaps(true);
        }
        public override String Name
        {
            get { return "MRX 310"; }
        }
        public override String Model
        {
            get { return "MRX 310"; }
        }
    }
}
