using System;
using System.Collections.Generic;
using MrxX10;

namespace ProcessorLib
{
    /// <summary>
    /// Base class for every supported device model. Each concrete model is a singleton registered
    /// once in the static table below and looked up by its Model string.
    /// </summary>
    public abstract class Processor
    {
        /// <summary>
        /// dictionary of model strings to instantiated Processors
        /// </summary>
        private static readonly Dictionary<string, Processor> dict = new Dictionary<string, Processor>();

        /// <summary>
        /// Fills the model table the first time Processor is touched. Dictionary.Add throws on a
        /// duplicate key, and an exception here fails the type initializer, so every Processor use
        /// afterwards throws TypeInitializationException. Each Model string added must therefore be
        /// distinct.
        /// </summary>
        static Processor()
        {
            Processor p;
            p = Mrx710.singleton;
            dict.Add(p.Model, p);
            p = Mrx510.singleton;
            dict.Add(p.Model, p);
            p = Mrx310.singleton;
            dict.Add(p.Model, p);
            p = Avm60.singleton;
            dict.Add(p.Model, p);
            p = Mrx1120.singleton;
            dict.Add(p.Model, p);
            p = Mrx720.singleton;
            dict.Add(p.Model, p);
            p = Mrx520.singleton;
            dict.Add(p.Model, p);
            p = SA141117.singleton;
            dict.Add(p.Model, p);
            p = SP141117.singleton;
            dict.Add(p.Model, p);
            p = UniFiAmpEv.singleton;
            dict.Add(p.Model, p);
            p = UniFiTtEv.singleton;
            dict.Add(p.Model, p);
            p = UniFiBsEv.singleton;
            dict.Add(p.Model, p);
            p = PwAmp.singleton;
            dict.Add(p.Model, p);
            p = Pw600.singleton;
            dict.Add(p.Model, p);
            p = Pw800.singleton;
            dict.Add(p.Model, p);
            p = UH4f.singleton;
            dict.Add(p.Model, p);
	    // Registers the UH4f singleton a second time under the literal key "UH4f", besides its
	    // Model key. Lookup("UH4f") resolves through this entry, and ProcessorList returns the
	    // same instance once per key.
	    dict.Add("UH4f", UH4f.singleton);
            p = PwLink.singleton;
            dict.Add(p.Model, p);
            p = CFS208.singleton;
            dict.Add(p.Model, p);
            p = CFS208X2.singleton;
            dict.Add(p.Model, p);
            p = CFS209.singleton;
            dict.Add(p.Model, p);
            p = CFS209X2.singleton;
            dict.Add(p.Model, p);
            p = CFS155.singleton;
            dict.Add(p.Model, p);
            p = CFS155X2.singleton;
            dict.Add(p.Model, p);
            p = CC172.singleton;
            dict.Add(p.Model, p);
            p = CC172X2.singleton;
            dict.Add(p.Model, p);
            p = Forte.singleton;
            dict.Add(p.Model, p);
            p = Bravado.singleton;
            dict.Add(p.Model, p);
            p = Unison.singleton;
            dict.Add(p.Model, p);
            p = PwSoundbarBase.PWSoundbar;
            dict.Add(p.Model, p);
            p = PwSoundbarBase.Soundplay;
            dict.Add(p.Model, p);
            p = PwSoundbarBase.Cadence;
            dict.Add(p.Model, p);
            p = PwSoundbarBase.Verse;
            dict.Add(p.Model, p);
            p = usb_subs.persona_sub;
            dict.Add(p.Model, p);
            p = usb_subs.x850;
            dict.Add(p.Model, p);
            p = usb_subs.prestige_1000SW;
            dict.Add(p.Model, p);
            p = usb_subs.prestige_2000SW;
            dict.Add(p.Model, p);
            p = usb_subs.seismic_110;
            dict.Add(p.Model, p);
            p = usb_subs.milenia_sub;
            dict.Add(p.Model, p);
	    p = pml_subs.SW108;
            dict.Add(p.Model, p);
	    p = pml_subs.SW110;
            dict.Add(p.Model, p);
	    p = pml_subs.SW112;
            dict.Add(p.Model, p);
	    p = pml_subs.SW110X;
            dict.Add(p.Model, p);
	    p = pml_subs.SW112X;
            dict.Add(p.Model, p);
	    p = pml_subs.SW115X;
            dict.Add(p.Model, p);
	    p = pml_subs.DSW226;
            dict.Add(p.Model, p);
	    p = pml_subs.DSW227;
            dict.Add(p.Model, p);
	    p = pml_subs.DSW252;
            dict.Add(p.Model, p);
	    p = pml_subs.DSW228;
            dict.Add(p.Model, p);
	    p = pml_subs.DSW229;
            dict.Add(p.Model, p);
	    p = pml_subs.DSW251;
            dict.Add(p.Model, p);
        }

        /// <summary>
        /// Equalizer capabilities for this model. filterBiquadCount uses its biqCount, and
        /// WriteXmlTargetCust uses its combinations to decide which channels it writes and in what
        /// order.
        /// </summary>
        public abstract EqCaps getCaps();

        /// <summary>
        /// if preSetupCommands is not null, append a list of commands to be sent to the device after getting results from meas vars and prior to starting the measurement
        /// if info is not null, output pre-measurement info results and feedback
        /// return true if anything was appended to the command list
        /// </summary>
        public abstract bool getPreMeasCommands(ref List<Command> preSetupCommands, ref PreMeasurementInfo info);

        /// <summary>
        /// App should call this before starting a measurement.
        /// setupCommands is commands to be sent to the device after the measurement completes normally.
        /// </summary>
        public abstract bool getMeasurementInfoFromUser(System.Windows.Forms.IWin32Window parent,
            ref List<MeasurementInfo> measurementList, ref List<Command> setupCommands, ref MeasurementContext context,
            PreMeasurementInfo info);

        /// <summary>
        /// an app calls this when preparing to save. Output customization channels for user input.
        /// </summary>
        public abstract bool getTargetCustomizationInfoFromUser(
            System.Windows.Forms.IWin32Window parent,
            Dictionary<Profile, List<SpeakerCombination>> spkrList,
            AutoDetector autoDetector,
            ref Dictionary<Profile, TargetCustomizationInfo> custInfo,
            Dictionary<Profile, Double> refLevel,
            Dictionary<Profile, Double> refLevelOffset,
            Dictionary<Profile, Dictionary<Speaker, Double>> spkrLevels);

	/// <summary>
	/// used by ConsoleX10 to perform the equivalent of a GUI version of GravImpl.getTargetCustomizationInfoFromUser() without
	/// any user interface
	/// </summary>
	public abstract void getAutoTargetCustomizationInfo (System.Windows.Forms.IWin32Window parent,
			    Dictionary<Profile, List<SpeakerCombination>> spkrList,
			    AutoDetector autoDetector,
			    ref Dictionary<Profile, TargetCustomizationInfo> custInfo,
			    Dictionary<Profile, double> refLevel);

        /// <summary>
        /// return a list of sister processors that are in the same family of devices (e.g., Mrx710->Mrx510->UH4f, CC172X2->CC172->Forte ...)
        /// </summary>
        public abstract List<Processor> getFamily();

        /// <summary>
        /// returns a list of commands to be sent to the device after a
        /// new measurement completes
        /// </summary>
        public abstract List<Command> getUploadCommands(
                SystemEq eq,
                SpeakerConfiguration spkrConfig,
                MeasurementContext context);

        /// <summary>
        /// return the device commands to erase the user ARC.
        /// called just before saving multiple custom channels for
        /// devices that implement ARC as a one-at-a-time process.
        /// </summary>
        public abstract List<Command> getEraseARCCommands();

        /// <summary>
        /// return the commands to enter ARC mode
        /// </summary>
        public abstract List<Command> getArcModeEnterCommand(bool measuring);

        /// <summary>
        /// return the commands to exit ARC mode
        /// </summary>
        public abstract List<Command> getArcModeExitCommand();

        /// <summary>
        /// return the commands to stop ARC chirp mode
        /// </summary>
        public abstract List<Command> getStopArcChirpCommand();

        /// <summary>
        /// return the commands to start ARC chirp mode
        /// </summary>
        public abstract List<Command> getArcChirpCommand(Speaker s);

        /// <summary>
        /// get list of all supported profiles that are similar to those in p.
        /// </summary>
        public abstract List<Profile> getSimilarProfiles(List<Profile> p);

        /// <summary>
        /// get profile that is similar to p.  May return null if preferred profile cannot be found.
        /// </summary>
        public abstract Profile getSimilarProfile(Profile p, MeasurementContext context);

        /// <summary>
        /// return a generic/unique string that represents the processor family.
        /// E.g., for Mrx710, return "Mrx710".  For Mrx510, return "Mrx510" (and NOT "UH4f").
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// return the model string for this processor
        /// </summary>
        public abstract string Model { get; }

        /// <summary>
        /// XmlReader is already pointing to the start of this element
        /// </summary>
        public abstract Profile ReadXmlProfile(System.Xml.XmlReader reader);

        /// <summary>
        /// XmlWrite should open its own element tag before calling this method,
        /// and it should close it.
        /// </summary>
        public abstract void WriteXmlProfile(System.Xml.XmlWriter writer, Profile p);

        /// <summary>
        /// XmlReader is already pointing to the start of this element
        /// </summary>
        public abstract Frequency ReadXmlFrequency(System.Xml.XmlReader reader);

        /// <summary>
        /// XmlWrite should open its own element tag before calling this method,
        /// and it should close it.
        /// </summary>
        public abstract void WriteXmlFrequency(System.Xml.XmlWriter writer, Frequency p);

        /// <summary>
        /// XmlReader is already pointing to the start of this element
        /// </summary>
        public abstract Speaker ReadXmlSpeaker(System.Xml.XmlReader reader);

        /// <summary>
        /// XmlWrite should open its own element tag before calling this method,
        /// and it should close it.
        /// </summary>
        public abstract void WriteXmlSpeaker(System.Xml.XmlWriter writer, Speaker p);

        /// <summary>
        /// XmlReader is already pointing to the start of this element
        /// </summary>
        public abstract SpeakerCombination ReadXmlSpeakerCombination(System.Xml.XmlReader reader);

        /// <summary>
        /// XmlWrite should open its own element tag before calling this method,
        /// and it should close it.
        /// </summary>
        public abstract void WriteXmlSpeakerCombination(System.Xml.XmlWriter writer, SpeakerCombination p);

        /// <summary>
        /// XmlReader is already pointing to the start of this element
        /// </summary>
        public abstract MeasurementInfo ReadXmlMeasurementInfo(System.Xml.XmlReader reader);

        /// <summary>
        /// XmlWrite should open its own element tag before calling this method,
        /// and it should close it.
        /// </summary>
        public abstract void WriteXmlMeasurementInfo(System.Xml.XmlWriter writer, MeasurementInfo p);

        /// <summary>
        /// XmlReader is already pointing to the start of this element
        /// </summary>
        public abstract MeasurementContext ReadXmlMeasurementContext(System.Xml.XmlReader reader);

        /// <summary>
        /// XmlWrite should open its own element tag before calling this method,
        /// and it should close it.
        /// </summary>
        public abstract void WriteXmlMeasurementContext(System.Xml.XmlWriter writer, MeasurementContext eq);

        /// <summary>
        /// Default for models without a chirp-mode command sequence. Callers must accept null.
        /// </summary>
        public virtual List<Command> getArcChirpModeCommand(bool arcOn, bool processingOn, Profile p)
        {
            return null;
        }

        /// <summary>
        /// By default no speaker is treated as a Dolby Atmos speaker. Models with height channels
        /// override this.
        /// </summary>
        public virtual bool isDolbyAtmosSpeaker(Profile p, Speaker s, MeasurementContext context)
        {
            return false;
        }
        
        /// <summary>
        /// Defaults to the model-wide biquad count from getCaps. Overrides may return a per-speaker
        /// or per-profile count.
        /// </summary>
        public virtual uint filterBiquadCount(Profile p, Speaker s, MeasurementContext context)
        {
            EqCaps prodCaps = getCaps();
            return prodCaps.biqCount;
        }

        /// <summary>
        /// Null means the model offers no firmware reprogramming.
        /// </summary>
        public virtual ProcessorFirmware GetFirmwareReprogrammer()
        {
            return null;
        }

        /// <summary>
        /// Null means the model has no reference-level query. Callers must check before sending it.
        /// </summary>
        public virtual CommandWithResult getRefLevelQuery()
        {
            return null;
        }

        /// <summary>
        /// Defaults to false, so audio streaming over IP is only reported where a model overrides
        /// this.
        /// </summary>
        public virtual bool GetCanAudioStreamIp()
        {
            return false;
        }

        /// <summary>
        /// Reads one target-customization element. The reader must be on its start tag, with the
        /// attributes still unread. The method returns with the reader past the last Chan child.
        /// </summary>
        public TargetCustomizationInfo ReadXmlTargetCust(System.Xml.XmlReader reader)
        {
            // Depth of the outer element. A child loop that reaches a shallower node has left this
            // element and must stop.
            int class_level = reader.Depth;
            TargetCustomizationInfo tci = new TargetCustomizationInfo();

            // Files written without a Version attribute are treated as version 1. Only versions 1
            // to 4 are accepted.
            int version;
            if (reader.MoveToAttribute("Version"))
                version = reader.ReadContentAsInt();
            else
                version = 1;
            if (version < 1 || version > 4) throw new System.Xml.XmlException("Invalid target customization version");
            tci.Name = reader.GetRequiredAttribute("Name");
	    // Versions 1 and 2 store RoomGain as a plain double. Versions 3 and up use the low/high
	    // form, so the reader must branch on version exactly as the writer's format changed.
	    if (version <= 2) tci.RoomGain = reader.GetRequiredAttributeDouble("RoomGain");
	    else tci.RoomGain = reader.GetRequiredAttributeDoubleLowHigh("RoomGain");
            // The cast to uint makes a negative stored value wrap to a very large number rather
            // than fail.
            tci.MaxEqFs = (uint) reader.GetRequiredAttributeInt("MaxEqFs");
            // Consumes the start tag, so the reader moves to the first child or to the end tag of
            // an empty element. An empty element skips the loop and returns tci with only its
            // header fields set.
            reader.ReadStartElement();

            if (reader.NodeType == System.Xml.XmlNodeType.Element)
            {
                do
                {
                    // Stops once a read has moved back up past the outer element, so siblings of
                    // this element are never taken as channels.
                    if (class_level > reader.Depth) break;
                    // Only Chan children are allowed. Any other element name aborts the whole read
                    // with an XmlException.
                    if (reader.Name.Equals("Chan"))
                    {
                        int channel_level = reader.Depth;
                        // The speaker-combination reader consumes the identifying attributes of
                        // the Chan element. The reader stays on Chan, so XOver and the other
                        // attributes can still be read from it.
                        SpeakerCombination spkr = ReadXmlSpeakerCombination(reader);
                        tci.set_Crossover(spkr, (uint) reader.GetRequiredAttributeInt("XOver"));
                        // Subwoofer channels carry no IsFullRange, LPQ or HPO attributes, so their
                        // tci entry has only a crossover and optional SubInfo.
                        if (!spkr.IsSub)
                        {
                            tci.set_IsFullRange(spkr, reader.GetRequiredAttributeBoolean("IsFullRange"));
                            SpkrInfo spkrInfo;
                            // Files before version 4 have no HPO attribute, so the high-pass order
                            // falls back to AUTO.
                            spkrInfo.hpOrder = SpkrInfo.ORDER.AUTO;
                            double q;
			    if (version <= 2) q = reader.GetRequiredAttributeDouble("LPQ");
			    else q = reader.GetRequiredAttributeDoubleLowHigh("LPQ");
                            if (version >= 4)
                                spkrInfo.hpOrder = (SpkrInfo.ORDER) (uint) reader.GetRequiredAttributeInt("HPO");
                            // LPQ is clamped to the range 0.5 to 30. For example, 0.2 is stored as
                            // 0.5 and 45 is stored as 30, so a corrupt or hand-edited value cannot
                            // reach the device.
                            q = Math.Min(q, 30.0);
                            spkrInfo.Q = Math.Max(q, 0.5);
                            tci[spkr] = spkrInfo;
                        }
                        // Enters the Chan element. SubInfo, if present, is its child, so this must
                        // come after every attribute has been read.
                        reader.ReadStartElement();

                        if (spkr.IsSub)
                        {
                            // SubInfo is optional. Without it, no SubInfo is set for that
                            // subwoofer.
                            if (reader.Name.Equals("SubInfo"))
                            {
                                SubInfo si = reader.GetSubInfo();
                                tci.set_SubInfo(spkr, si);
                            }
                        }

                        // Closes Chan only when the reader is on an end tag at or below the
                        // channel's depth. This avoids consuming the outer element's end tag when
                        // Chan was self-closing.
                        if (reader.NodeType == System.Xml.XmlNodeType.EndElement)
                            if (channel_level <= reader.Depth)
                                reader.ReadEndElement();
                    }
                    else
                        throw new System.Xml.XmlException("Invalid entry found: " + reader.Name);
                } while (reader.NodeType == System.Xml.XmlNodeType.Element);
            }
            return tci;
        }

        /// <summary>
        /// Writes the attributes and Chan children into an element the caller has already opened.
        /// The caller also writes the matching end tag. The output is always version 4, the richest
        /// format ReadXmlTargetCust accepts.
        /// </summary>
        public void WriteXmlTargetCust(System.Xml.XmlWriter writer, TargetCustomizationInfo p)
        {
            writer.WriteAttributeString("Version", System.Xml.XmlConvert.ToString(4));
            writer.WriteAttributeString("Name", p.Name);
            writer.WriteAttributeString("RoomGain", System.Xml.XmlConvert.ToString(p.RoomGain));
            writer.WriteAttributeString("MaxEqFs", System.Xml.XmlConvert.ToString(p.MaxEqFs));

            EqCaps caps = getCaps();
            // Iterates the model's combinations rather than p's own entries. Channels appear in
            // capability order, and entries p holds for combinations this model lacks are dropped.
            foreach (SpeakerCombination spkr in caps.combinations)
            {
                if (!p.contains(spkr)) continue;
                writer.WriteStartElement("Chan");
                WriteXmlSpeakerCombination(writer, spkr);
                writer.WriteAttributeString("XOver", System.Xml.XmlConvert.ToString(p.get_Crossover(spkr)));
                // The sub and non-sub branches must match the reader: subs get a SubInfo child,
                // and all other channels get IsFullRange, LPQ and HPO attributes. A mismatch makes
                // files unreadable or loses data.
                if (spkr.IsSub)
                {
                    writer.WriteStartElement("SubInfo");
                    SubInfo si = p.get_SubInfo(spkr);
                    writer.SetSubInfo(si);
                    writer.WriteEndElement();
                }
                else
                {
                    // Stored as 1 or 0, which the XML boolean attribute reader accepts.
                    writer.WriteAttributeString("IsFullRange", System.Xml.XmlConvert.ToString(p.get_IsFullRange(spkr) ? 1 : 0));
                    SpkrInfo spkrInfo;
                    spkrInfo = p[spkr];
                    writer.WriteAttributeString("LPQ", System.Xml.XmlConvert.ToString(spkrInfo.Q));
                    spkrInfo = p[spkr];
                    writer.WriteAttributeString("HPO", System.Xml.XmlConvert.ToString((uint) spkrInfo.hpOrder));
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Reads a ChanEq stored as element text. The reader must be on the element's start tag.
        /// The text is passed to ChanEq unchanged.
        /// </summary>
        public ChanEq ReadXmlChanEq(System.Xml.XmlReader reader)
        {
            int class_level = reader.Depth;
            reader.ReadStartElement();
            ChanEq chanEq;
            chanEq = new ChanEq(reader.ReadString());
            // A read of an empty element can leave the reader past the end tag already. This check
            // keeps the next element from being consumed.
            if (reader.NodeType == System.Xml.XmlNodeType.EndElement)
                if (class_level <= reader.Depth)
                    reader.ReadEndElement();
            return chanEq;
        }

        /// <summary>
        /// Writes only text content. The caller opens and closes the element, and the text must
        /// round-trip through ReadXmlChanEq.
        /// </summary>
        public void WriteXmlChanEq(System.Xml.XmlWriter writer, ChanEq eq)
        {
            writer.WriteString(eq.asSaveString());
        }

        /// <param name="productName"> the model string of the processor to look up
        /// </param>
        public static Processor Lookup(string productName)
        {
            // Unknown model strings return null instead of throwing. A null productName throws
            // ArgumentNullException from TryGetValue.
            Processor p = null;
            dict.TryGetValue(productName, out p);
            return p;
        }

        public static List<Processor> ProcessorList
        {
            // Returns a new copy on every call, so callers may modify it without touching the
            // shared table.
            get { return new List<Processor>(dict.Values); }
        }
    }
}
