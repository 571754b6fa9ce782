/*
 * Static helpers for two device variants named X10 and X20. They read typed values from XML
 * attributes, build default customization settings and EQ capability descriptions, fill Windows
 * Forms combo boxes and bind them to crossovers, and build the ordered command lists sent to the
 * device. The upload builders take an EqCaps and walk profiles, then sample rates, then speakers,
 * then biquads, streaming fixed-point coefficients into a formatter; after that they append
 * per-profile names, combination states, crossovers and levels. The enter, sweep, mute,
 * measurement and exit builders each return a short command list that callers concatenate, and the
 * address, size and upload builders format hex arguments.
 */
using System;
using MrxX10;
using ProcessorLib;


/// <summary>
/// Holds no state and every member is static, so callers own all dictionaries, lists and controls
/// passed in, and each call works only on its arguments.
/// </summary>
internal class ProcessorHelpers
{
		/// <summary>
		/// Reads the named attribute as a string and resolves it through BasicProfile.Lookup. A
		/// missing attribute returns null rather than throwing, unlike ReadIntAttribute and the
		/// other required readers further down. A successful MoveToAttribute leaves the reader on
		/// the attribute, so the caller must return to the element before reading child content.
		/// </summary>
		internal static BasicProfile ReadBasicProfile(System.Xml.XmlReader reader, string expectedName)
		{
			if (reader.MoveToAttribute(expectedName))
			{
				return BasicProfile.Lookup(reader.ReadContentAsString());
			}
			return null;
		}

		/// <summary>
		/// Same optional pattern, but the text is parsed as an integer before the lookup, so a
		/// non-numeric value makes ReadContentAsInt throw instead of returning null.
		/// </summary>
		internal static BasicFrequency ReadBasicFrequency(System.Xml.XmlReader reader, string expectedName)
		{
			if (reader.MoveToAttribute(expectedName))
			{
				return BasicFrequency.Lookup(reader.ReadContentAsInt());
			}
			return null;
		}

		/// <summary>
		/// Optional read: the attribute text goes to BasicSpeaker.Lookup, and a missing attribute
		/// gives null.
		/// </summary>
		internal static BasicSpeaker ReadBasicSpeaker(System.Xml.XmlReader reader, string expectedName)
		{
			if (reader.MoveToAttribute(expectedName))
			{
				return BasicSpeaker.Lookup(reader.ReadContentAsString());
			}
			return null;
		}

		/// <summary>
		/// Optional read of a combination by its text; a missing attribute gives null.
		/// </summary>
		internal static BasicSpeakerCombination ReadBasicSpeakerCombination(System.Xml.XmlReader reader, string expectedName)
		{
			if (reader.MoveToAttribute(expectedName))
			{
				return BasicSpeakerCombination.Lookup(reader.ReadContentAsString());
			}
			return null;
		}

		/// <summary>
		/// Required read that writes into the caller's variable through ref; the variable keeps its
		/// old value when the attribute is missing, because the XmlException is thrown first.
		/// XmlConvert.ToUInt32 rejects text such as "-1" or "2.5" with an exception rather than
		/// truncating it.
		/// </summary>
		internal static void ReadUInt32Attribute(System.Xml.XmlReader reader, string name, ref uint value)
		{
			if (reader.MoveToAttribute(name))
			{
				value = System.Xml.XmlConvert.ToUInt32(reader.ReadContentAsString());
				return;
			}
			throw new System.Xml.XmlException("Invalid entry for " + name);
		}

		/// <summary>
		/// Binds one combo box, and an optional check box, to the crossover of combination s in
		/// profile p. If p's customization holds s, it registers an SpkrComboInfo under
		/// spkrInfo[p], creating that inner dictionary on first use, and seeds the box from the
		/// stored crossover. Otherwise both controls are disabled and nothing is recorded. custInfo
		/// must already contain p, because its indexer is used before any check.
		/// </summary>
		internal static void SetupX10CrossoverCombo(System.Collections.Generic.Dictionary<Profile, TargetCustomizationInfo> custInfo, System.Collections.Generic.Dictionary<Profile, System.Collections.Generic.Dictionary<SpeakerCombination, SpkrComboInfo>> spkrInfo, Profile p, SpeakerCombination s, System.Windows.Forms.ComboBox comboBox, GenericCrossoverList data, GenericCrossoverList extended, uint defaultValue, System.Windows.Forms.CheckBox checkBox)
		{
			if (custInfo[p].contains(s))
			{
				if (!spkrInfo.ContainsKey(p))
				{
					spkrInfo.Add(p, new System.Collections.Generic.Dictionary<SpeakerCombination, SpkrComboInfo>());
				}
				SpkrComboInfo spkrComboInfo = new SpkrComboInfo();
				spkrComboInfo.combo = comboBox;
				spkrComboInfo.check = checkBox;
				spkrComboInfo.dropData = data;
				spkrComboInfo.dropDataExtended = extended;
				// A subwoofer combination is never treated as full range, whatever the
				// customization holds.
				spkrComboInfo.isFullRange = (!s.IsSub && custInfo[p].get_IsFullRange(s));
				// The same defaultValue is looked up in both the normal and the extended crossover
				// list.
				spkrComboInfo.defaultDropData = data.FindByValueT(defaultValue);
				spkrComboInfo.defaultDropDataExtended = extended.FindByValueT(defaultValue);
				// Dictionary.Add throws if s is already registered for p, so each combination can
				// be set up only once per spkrInfo.
				spkrInfo[p].Add(s, spkrComboInfo);
				// Fills the controls from the stored crossover. For customizations from
				// MakeX10DefaultCustomizationInfo that value is 500.
				spkrComboInfo.updateComboValues(custInfo[p].get_Crossover(s));
				return;
			}
			comboBox.Enabled = false;
			if (checkBox != null)
			{
				checkBox.Enabled = false;
			}
		}

		/// <summary>
		/// Replaces the box's items with the list's entries, in order. The entry objects themselves
		/// become the items, so their ToString decides the text shown unless the box sets a display
		/// member.
		/// </summary>
		internal static void FillX10ComboBox(System.Windows.Forms.ComboBox box, GenericSubOrderList strings)
		{
			box.Items.Clear();
			foreach (GenericSubOrderList.Entry entry in strings.Data())
			{
				box.Items.Add(entry);
			}
		}

		/// <summary>
		/// Builds X10 defaults: zero room gain, an EQ ceiling of 400, and for every combination in
		/// spkrs a crossover of 500 plus the default sub settings, including for combinations that
		/// are not subs. An empty list yields a named info with no per-combination entries.
		/// </summary>
		internal static TargetCustomizationInfo MakeX10DefaultCustomizationInfo(System.Collections.Generic.List<SpeakerCombination> spkrs, string name)
		{
			TargetCustomizationInfo targetCustomizationInfo = new TargetCustomizationInfo();
			targetCustomizationInfo.RoomGain = 0.0;
			targetCustomizationInfo.MaxEqFs = 400u;
			targetCustomizationInfo.Name = name;
			foreach (SpeakerCombination speakerCombination in spkrs)
			{
				targetCustomizationInfo.set_Crossover(speakerCombination, 500u);
				SubInfo subInfo = MakeX10DefaultSubInfo();
				targetCustomizationInfo.set_SubInfo(speakerCombination, subInfo);
			}
			return targetCustomizationInfo;
		}

		/// <summary>
		/// Second-order high-pass at 20 with a minimum sub EQ frequency of 20. MakeDefaultSubInfo
		/// below returns the same values.
		/// </summary>
		internal static SubInfo MakeX10DefaultSubInfo()
		{
			SubInfo result = default(SubInfo);
			result.Order = SubInfo.ORDER.O_2ND;
			result.HpFreq = 20u;
			result.MinSubEqFreq = 20u;
			return result;
		}

		/// <summary>
		/// A one-command list, built by the X10 formatter, that marks the stored coefficients as
		/// not valid.
		/// </summary>
		internal static System.Collections.Generic.List<Command> MakeX10CoefficientsInvalidCommands()
		{
			return new System.Collections.Generic.List<Command>
			{
				MrxX10CoeffUploadFormater.FormArcCoefficientsValid(false)
			};
		}

		/// <summary>
		/// Builds the whole X10 upload. It always uses MakeX10EqCaps(false), so eight speakers,
		/// including the back pair, are streamed for every model. The first phase writes one
		/// coefficient block per profile. After FinishVerify, the second phase writes each
		/// profile's name, combination states, crossovers, speaker levels and calibration level.
		/// The back-amp selection and the ARC name close the upload. The formatter appends to list
		/// as it goes, so the call order here is the order of the returned commands.
		/// </summary>
		internal static System.Collections.Generic.List<Command> MakeX10UploadCommands(SystemEq eq, SpeakerConfiguration spkrConfig, MeasurementContext context)
		{
			// This is a direct cast, so a context of another type throws InvalidCastException. A
			// null context passes through and is handled at the back-amp step.
			MrxX10MeasurementContext mrxX10MeasurementContext = (MrxX10MeasurementContext)context;
			EqCaps eqCaps = MakeX10EqCaps(false);
			System.Collections.Generic.List<Frequency> sampleFs = eqCaps.sampleFs;
			System.Collections.Generic.List<Speaker> speakers = eqCaps.speakers;
			uint biqCount = eqCaps.biqCount;
			// Per-profile length is speakers × rates × biquads × 5. With the X10 caps this is 8 ×
			// 9 × 8 × 5 = 2880, with each biquad counted as five coefficients.
			uint length = (uint)(speakers.Count * sampleFs.Count) * biqCount * 5u;
			System.Collections.Generic.List<Command> list = new System.Collections.Generic.List<Command>();
			MrxX10CoeffUploadFormater mrxX10CoeffUploadFormater = new MrxX10CoeffUploadFormater(list);
			System.Collections.Generic.List<Profile> profiles = eqCaps.profiles;
			using (System.Collections.Generic.List<Profile>.Enumerator enumerator = profiles.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					Profile profile = enumerator.Current;
					// StartProfile must come before the profile's coefficients and FinishProfile
					// after them. The nesting of rate, then speaker, then biquad, then coefficient
					// fixes where each value lands in the block.
					mrxX10CoeffUploadFormater.StartProfile(length);
					using (System.Collections.Generic.List<Frequency>.Enumerator enumerator2 = sampleFs.GetEnumerator())
					{
						while (enumerator2.MoveNext())
						{
							Frequency fs = enumerator2.Current;
							using (System.Collections.Generic.List<Speaker>.Enumerator enumerator3 = speakers.GetEnumerator())
							{
								while (enumerator3.MoveNext())
								{
									Speaker speaker = enumerator3.Current;
									// A missing channel EQ is not an error. The else branch builds
									// a filler with biqCount biquads, so every slot in the block
									// is still written.
									ChanEq chanEq = eq.TryGetChanEq(profile, speaker, fs);
									MrxX10ChanEq mrxX10ChanEq;
									if (chanEq != null)
									{
										mrxX10ChanEq = new MrxX10ChanEq(chanEq);
									}
									else
									{
										mrxX10ChanEq = new MrxX10ChanEq((int)biqCount);
									}
									using (System.Collections.Generic.List<MrxX10Biquad>.Enumerator enumerator4 = mrxX10ChanEq.biquads.GetEnumerator())
									{
										while (enumerator4.MoveNext())
										{
											MrxX10Biquad biq = enumerator4.Current;
											short coefIndex = 0;
											while ((int)coefIndex < biq.coefficients.Length)
											{
												// Each coefficient is scaled by int.MaxValue into a
												// signed 32-bit fixed-point word and truncated
												// toward zero, so 0.5 becomes 1073741823. Only
												// values within [-1, 1] keep the product inside the
												// int range.
												mrxX10CoeffUploadFormater.AddCoefficient((int)(biq.coefficients[(int)coefIndex] * 2147483647.0));
												coefIndex += 1;
											}
										}
									}
								}
							}
						}
					}
					mrxX10CoeffUploadFormater.FinishProfile();
				}
			}
			// Ends the coefficient phase. Every command after this is a setting, not filter data.
			mrxX10CoeffUploadFormater.FinishVerify();
			using (System.Collections.Generic.List<Profile>.Enumerator enumerator5 = profiles.GetEnumerator())
			{
				System.Collections.Generic.List<SpeakerCombination> combinations = eqCaps.combinations;
				while (enumerator5.MoveNext())
				{
					Profile profile2 = enumerator5.Current;
					MrxX10Profile p = (MrxX10Profile)profile2;
					// The profile name comes from the customization when one exists, otherwise
					// from the profile's own Name.
					TargetCustomizationInfo custInfo = spkrConfig.GetCustInfo(p);
					string profileName;
					if (custInfo != null)
					{
						profileName = custInfo.Name;
					}
					else
					{
						profileName = p.Name;
					}
					mrxX10CoeffUploadFormater.AddProfileName(p, profileName);
					using (System.Collections.Generic.List<SpeakerCombination>.Enumerator enumerator6 = combinations.GetEnumerator())
					{
						while (enumerator6.MoveNext())
						{
							SpeakerCombination speakerCombination = enumerator6.Current;
							MrxX10SpeakerCombination speakerCombination2 = (MrxX10SpeakerCombination)speakerCombination;
							// Fronts gets no on/off state command, but it still receives a
							// crossover below.
							if (MrxX10SpeakerCombination.Fronts != speakerCombination2)
							{
								bool combinationState = spkrConfig.GetCombinationState(profile2, speakerCombination);
								mrxX10CoeffUploadFormater.AddSpeakerCombination(p, speakerCombination2, combinationState);
							}
							// The crossover is the stored value if the customization holds the
							// combination, else 80. Subwoofer is then forced to 120, and any other
							// full-range combination is sent as 0. For example, a stored Center
							// crossover of 100 marked full range is sent as 0, and a Subwoofer
							// stored at 60 is sent as 120.
							TargetCustomizationInfo custInfo2 = spkrConfig.GetCustInfo(profile2);
							uint crossover;
							if (custInfo2 != null && custInfo2.contains(speakerCombination))
							{
								crossover = custInfo2.get_Crossover(speakerCombination);
							}
							else
							{
								crossover = 80u;
							}
							if (MrxX10SpeakerCombination.Subwoofer == speakerCombination2)
							{
								crossover = 120u;
							}
							else
							{
								TargetCustomizationInfo custInfo3 = spkrConfig.GetCustInfo(profile2);
								if (custInfo3 != null && custInfo3.contains(speakerCombination))
								{
									if (custInfo3.get_IsFullRange(speakerCombination))
									{
										crossover = 0u;
									}
								}
							}
							mrxX10CoeffUploadFormater.AddChannelXOver(p, speakerCombination2, (int)crossover);
						}
					}
					using (System.Collections.Generic.List<Speaker>.Enumerator enumerator7 = speakers.GetEnumerator())
					{
						while (enumerator7.MoveNext())
						{
							Speaker speaker2 = enumerator7.Current;
							double roomGain;
							if (speaker2.IsSub)
							{
								// Room gain is added only to subwoofer levels.
								// TargetCustomizations must hold this profile, because the indexer
								// is used without a check. A sub level of -2 with a room gain of 3
								// is sent as 1.
								roomGain = spkrConfig.TargetCustomizations[profile2].RoomGain;
							}
							else
							{
								roomGain = 0.0;
							}
							MrxX10Speaker speaker3 = (MrxX10Speaker)speaker2;
							mrxX10CoeffUploadFormater.AddSpeakerLevel(p, speaker3, spkrConfig.level(profile2, speaker2) + roomGain);
						}
					}
					mrxX10CoeffUploadFormater.AddCalLevel(p, spkrConfig.calLevel(profile2));
				}
			}
			// When the context is null, the enum's zero value is sent as the back-amp selection.
			BACK_AMP_SELECTION mrxX10BackAmpSelection = default(BACK_AMP_SELECTION);
			if (mrxX10MeasurementContext != null)
			{
				mrxX10BackAmpSelection = mrxX10MeasurementContext.BackAmpSelection;
			}
			mrxX10CoeffUploadFormater.AddBackAmpSelection(mrxX10BackAmpSelection);
			// The configuration's ARC name is the last thing the formatter receives.
			mrxX10CoeffUploadFormater.FinishUpload(spkrConfig.ArcName);
			return list;
		}

		/// <summary>
		/// The enter sequence is power on, then mute, then request ARC mode. The power command
		/// object is added twice, so it runs twice in a row. The numbers 10000 and 100 are passed
		/// to the command classes as their delay arguments.
		/// </summary>
		internal static System.Collections.Generic.List<Command> MakeX10EnterArcCommands()
		{
			System.Collections.Generic.List<Command> list = new System.Collections.Generic.List<Command>();
			string text = "Z1POW1";
			MultiStageGetThenMaybeDelayAndSetCommand item = new MultiStageGetThenMaybeDelayAndSetCommand(10000, text, "Z1POW?", "Z1POW0", text, "Powering on the system", "Checking if the system is powered on");
			list.Add(item);
			list.Add(item);
			string text2 = "Z1MUT1";
			list.Add(new PreDelayCommand(100, text2, "Z1MUT?", text2, "Muting the audio"));
			string text3 = "ARCREQ1";
			list.Add(new PreDelayCommand(100, text3, "ARCREQ?", text3, "Entering ARC mode"));
			return list;
		}

		/// <summary>
		/// Exit runs in the reverse order of entry: leave ARC mode first, then unmute. The power
		/// state is not changed.
		/// </summary>
		internal static System.Collections.Generic.List<Command> MakeX10ExitArcCommands()
		{
			System.Collections.Generic.List<Command> list = new System.Collections.Generic.List<Command>();
			string text = "ARCREQ0";
			list.Add(new PreDelayCommand(100, text, "ARCREQ?", text, "Exiting ARC mode"));
			string text2 = "Z1MUT0";
			list.Add(new PreDelayCommand(100, text2, "Z1MUT?", text2, "Un-muting the audio"));
			return list;
		}

		/// <summary>
		/// Passes delay straight to the CommandHelper; MakeX10SpeakerMeasurementCommands passes
		/// 500.
		/// </summary>
		internal static System.Collections.Generic.List<Command> MakeX10StopSweepCommands(int delay)
		{
			return new System.Collections.Generic.List<Command>
			{
				new CommandHelper("ARCCRP0", "ARCCRP?", "Stopping the ARC sweep", delay)
			};
		}

		/// <summary>
		/// Sends Z1MUT1 when on is true and Z1MUT0 when it is false, each with matching usage text.
		/// The query string is the same for both.
		/// </summary>
		internal static System.Collections.Generic.List<Command> MakeX10MuteCommands(bool on)
		{
			string usage = "Muting the audio";
			if (!on)
			{
				usage = "Un-muting the audio";
			}
			return new System.Collections.Generic.List<Command>
			{
				new CommandHelper(FormatHelper.Format("Z1MUT{0}", new object[]
				{
					(!on) ? "0" : "1"
				}), "Z1MUT?", usage)
			};
		}

		/// <summary>
		/// Measurement sequence for one X10 speaker: mute, start the sweep with 2000, stop it with
		/// 500, unmute, then the measurement command built from the speaker's mask and name. A null
		/// speaker returns null, and a speaker of another type makes the cast throw.
		/// </summary>
		internal static System.Collections.Generic.List<Command> MakeX10SpeakerMeasurementCommands(Speaker s)
		{
			MrxX10Speaker mrxX10Speaker = (MrxX10Speaker)s;
			if (mrxX10Speaker != null)
			{
				System.Collections.Generic.List<Command> list = new System.Collections.Generic.List<Command>();
				list.AddRange(MakeX10MuteCommands(true));
				list.AddRange(MakeX10StartSweepCommands(2000));
				list.AddRange(MakeX10StopSweepCommands(500));
				list.AddRange(MakeX10MuteCommands(false));
				list.Add(new MrxX10SpeakerMeasCommand(mrxX10Speaker.Mask, mrxX10Speaker.Name));
				return list;
			}
			return null;
		}

		/// <summary>
		/// Starts the sweep with no usage text, unlike the stop command.
		/// </summary>
		internal static System.Collections.Generic.List<Command> MakeX10StartSweepCommands(int delay)
		{
			return new System.Collections.Generic.List<Command>
			{
				new CommandHelper("ARCCRP0001", "ARCCRP?", null, delay)
			};
		}

		/// <summary>
		/// spkrList must hold exactly the two X10 profiles, Config1 and Config2; any other shape
		/// throws ArgumentException before custInfo is touched. Otherwise custInfo is replaced by a
		/// new dictionary of MrxX10Helper defaults, and the auto detector runs on each profile in
		/// turn with the valid crossover range, no extended range, and that profile's reference
		/// level. refLevels must hold both profiles.
		/// </summary>
		internal static void AutoDetectX10Customizations(System.Windows.Forms.IWin32Window parent, System.Collections.Generic.Dictionary<Profile, System.Collections.Generic.List<SpeakerCombination>> spkrList, AutoDetector autoDetector, ref System.Collections.Generic.Dictionary<Profile, TargetCustomizationInfo> custInfo, System.Collections.Generic.Dictionary<Profile, double> refLevels)
		{
			if (spkrList.ContainsKey(MrxX10Profile.Config1) && spkrList.ContainsKey(MrxX10Profile.Config2) && spkrList.Count == 2)
			{
				custInfo = new System.Collections.Generic.Dictionary<Profile, TargetCustomizationInfo>();
				TargetCustomizationInfo targetCustomizationInfo = MrxX10Helper.MakeDefaultCustomizationInfo(spkrList[MrxX10Profile.Config1], MrxX10Profile.Config1.Name);
				TargetCustomizationInfo targetCustomizationInfo2 = MrxX10Helper.MakeDefaultCustomizationInfo(spkrList[MrxX10Profile.Config2], MrxX10Profile.Config2.Name);
				// Both entries are added before autoDetect runs. If detection throws, the caller's
				// reassigned dictionary already holds both defaults.
				custInfo.Add(MrxX10Profile.Config1, targetCustomizationInfo);
				custInfo.Add(MrxX10Profile.Config2, targetCustomizationInfo2);
				autoDetector.autoDetect(parent, MrxX10Profile.Config1, MrxX10TargetCustomizationPrompt.GetMrxX10ValidCrossoverRange(), null, targetCustomizationInfo, refLevels[MrxX10Profile.Config1]);
				autoDetector.autoDetect(parent, MrxX10Profile.Config2, MrxX10TargetCustomizationPrompt.GetMrxX10ValidCrossoverRange(), null, targetCustomizationInfo2, refLevels[MrxX10Profile.Config2]);
				return;
			}
			throw new System.ArgumentException();
		}

		/// <summary>
		/// Describes the X10 EQ: 8 biquads per channel, EQ limits of 20 to 20000, nine sample rates
		/// and two profiles. When is310 is true, the back speakers and the Backs combination are
		/// left out, giving 6 speakers and 4 combinations instead of 8 and 5. List order matters,
		/// because the upload builders stream coefficients in exactly this order.
		/// </summary>
		internal static EqCaps MakeX10EqCaps(bool is310)
		{
			EqCaps result = default(EqCaps);
			result.biqCount = 8u;
			result.absMaxEqFreq = 20000u;
			result.absMinEqFreq = 20u;
			System.Collections.Generic.List<Frequency> list = new System.Collections.Generic.List<Frequency>();
			result.sampleFs = list;
			list.Add(BasicFrequency.Fs48000);
			list.Add(BasicFrequency.Fs44100);
			list.Add(BasicFrequency.Fs32000);
			list.Add(BasicFrequency.Fs96000);
			list.Add(BasicFrequency.Fs88200);
			list.Add(BasicFrequency.Fs64000);
			list.Add(BasicFrequency.Fs192000);
			list.Add(BasicFrequency.Fs176400);
			list.Add(BasicFrequency.Fs128000);
			System.Collections.Generic.List<Profile> list2 = new System.Collections.Generic.List<Profile>();
			result.profiles = list2;
			list2.Add(MrxX10Profile.Config1);
			list2.Add(MrxX10Profile.Config2);
			System.Collections.Generic.List<Speaker> list3 = new System.Collections.Generic.List<Speaker>();
			result.speakers = list3;
			list3.Add(MrxX10Speaker.FrontLeft);
			list3.Add(MrxX10Speaker.Center);
			list3.Add(MrxX10Speaker.FrontRight);
			list3.Add(MrxX10Speaker.SurroundLeft);
			list3.Add(MrxX10Speaker.SurroundRight);
			if (!is310)
			{
				list3.Add(MrxX10Speaker.BackLeft);
				list3.Add(MrxX10Speaker.BackRight);
			}
			list3.Add(MrxX10Speaker.Subwoofer);
			System.Collections.Generic.List<SpeakerCombination> list4 = new System.Collections.Generic.List<SpeakerCombination>();
			result.combinations = list4;
			list4.Add(MrxX10SpeakerCombination.Fronts);
			list4.Add(MrxX10SpeakerCombination.Center);
			list4.Add(MrxX10SpeakerCombination.Surrounds);
			if (!is310)
			{
				list4.Add(MrxX10SpeakerCombination.Backs);
			}
			list4.Add(MrxX10SpeakerCombination.Subwoofer);
			// With 2^16 = 65536 samples at 48000, f1 = 816000 / 65536 ≈ 12.45 and f2 = 48000 ×
			// 31569 / 65536 ≈ 23121.8.
			result.chirpInfo.numberOfSamples = (uint)System.Math.Pow(2.0, 16.0);
			result.chirpInfo.samplingFrequency = 48000u;
			result.chirpInfo.f1 = 816000.0 / result.chirpInfo.numberOfSamples;
			result.chirpInfo.f2 = result.chirpInfo.samplingFrequency * 31569.0 / result.chirpInfo.numberOfSamples;
			// X10 sets all three measurement flags to false and uses FULL level balancing.
			// MakeX20EqCaps instead allows the dynamic high-pass and uses LEVEL_BALANCE for
			// soundbar style.
			result.allowDynamicHighpass = false;
			result.canMeasureWithArcOn = false;
			result.canMeasureWithBassManagementOn = false;
			result.levelBalanceMode = LEVEL_MODES.FULL;
			return result;
		}

		/// <summary>
		/// Optional read of an X10 profile by its integer index; a missing attribute gives null.
		/// </summary>
		internal static MrxX10.MrxX10Profile ReadX10Profile(System.Xml.XmlReader reader, string expectedName)
		{
			if (reader.MoveToAttribute(expectedName))
			{
				return MrxX10.MrxX10Profile.Lookup(reader.ReadContentAsInt());
			}
			return null;
		}

		/// <summary>
		/// The ByName reader passes the attribute text to Lookup. The ByIndex reader below parses
		/// an integer and uses the int overload. Both return null when the attribute is missing.
		/// </summary>
		internal static MrxX10.MrxX10Speaker ReadX10SpeakerByName(System.Xml.XmlReader reader, string expectedName)
		{
			if (reader.MoveToAttribute(expectedName))
			{
				return MrxX10.MrxX10Speaker.Lookup(reader.ReadContentAsString());
			}
			return null;
		}

		internal static MrxX10.MrxX10Speaker ReadX10SpeakerByIndex(System.Xml.XmlReader reader, string expectedName)
		{
			if (reader.MoveToAttribute(expectedName))
			{
				return MrxX10.MrxX10Speaker.Lookup(reader.ReadContentAsInt());
			}
			return null;
		}

		/// <summary>
		/// The same name and index pair for combinations, each returning null when the attribute is
		/// missing.
		/// </summary>
		internal static MrxX10.MrxX10SpeakerCombination ReadX10SpeakerCombinationByName(System.Xml.XmlReader reader, string expectedName)
		{
			if (reader.MoveToAttribute(expectedName))
			{
				return MrxX10.MrxX10SpeakerCombination.Lookup(reader.ReadContentAsString());
			}
			return null;
		}

		internal static MrxX10.MrxX10SpeakerCombination ReadX10SpeakerCombinationByIndex(System.Xml.XmlReader reader, string expectedName)
		{
			if (reader.MoveToAttribute(expectedName))
			{
				return MrxX10.MrxX10SpeakerCombination.Lookup(reader.ReadContentAsInt());
			}
			return null;
		}

		/// <summary>
		/// Required integer read. A missing attribute throws an XmlException naming it, and a
		/// non-integer value throws from ReadContentAsInt. ReadSubInfo uses this for its three
		/// required fields.
		/// </summary>
		internal static int ReadIntAttribute(System.Xml.XmlReader reader, string expectedName)
		{
			if (reader.MoveToAttribute(expectedName))
			{
				return reader.ReadContentAsInt();
			}
			throw new System.Xml.XmlException("Invalid entry for " + expectedName);
		}

		/// <summary>
		/// Gives display text for the three known selections. Any other value, such as one cast
		/// from an out-of-range integer, throws ArgumentOutOfRangeException.
		/// </summary>
		internal static string BackAmpSelectionToString(BACK_AMP_SELECTION backAmpSelection)
		{
			switch (backAmpSelection)
			{
			case BACK_AMP_SELECTION.MainBack:
				return "Main Back";
			case BACK_AMP_SELECTION.Zone2:
				return "Zone 2";
			case BACK_AMP_SELECTION.MainFrontBiAMP:
				return "Main Front (Bi-AMP)";
			default:
				throw new System.ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// The enum's integer value is sent after ARCBAS, so the command text follows the enum's
		/// numbering. The usage argument is built with BackAmpSelectionToString, so an unknown
		/// value throws before the command is constructed.
		/// </summary>
		internal static Command MakeBackAmpSelectionCommand(BACK_AMP_SELECTION backAmpSelection)
		{
			int num = (int)backAmpSelection;
			return new CommandHelper(FormatHelper.Format("ARCBAS{0}", new object[]
			{
				num
			}), FormatHelper.Format("ARCBAS?", new object[0]), FormatHelper.Format("Setting the 'Back Amp' selection to {0}", new object[]
			{
				BackAmpSelectionToString(backAmpSelection)
			}));
		}

		internal static System.Collections.Generic.List<Command> MakeX20CoefficientsInvalidCommands()
		{
			return new System.Collections.Generic.List<Command>
			{
				MrxX20CoeffUploadFormater.FormArcCoefficientsValid(false)
			};
		}

		/// <summary>
		/// Returns true when s belongs to the first height pair and the context selects one of its
		/// three Dolby placements, or to the second pair with one of its two Dolby placements.
		/// Every other speaker gives false, including one whose Combination is not a
		/// BasicSpeakerCombination. The context is read only for height speakers, and callers in
		/// this class pass it only after a null check.
		/// </summary>
		internal static bool IsDolbyHeight(Profile p, Speaker s, MeasurementContext context)
		{
			MrxX20MeasurementContext mrxX20MeasurementContext = context as MrxX20MeasurementContext;
			BasicSpeakerCombination basicSpeakerCombination = s.Combination as BasicSpeakerCombination;
			if (basicSpeakerCombination == BasicSpeakerCombination.Heights1)
			{
				if (mrxX20MeasurementContext.Height1Selection == X20Height1Selection.BackDolby || mrxX20MeasurementContext.Height1Selection == X20Height1Selection.MiddleDolby || mrxX20MeasurementContext.Height1Selection == X20Height1Selection.FrontDolby)
				{
					return true;
				}
			}
			else if (basicSpeakerCombination == BasicSpeakerCombination.Heights2 && (mrxX20MeasurementContext.Height2Selection == X20Height2Selection.BackDolby || mrxX20MeasurementContext.Height2Selection == X20Height2Selection.MiddleDolby))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Builds the X20 upload from caps supplied by the caller. In full mode the context must be
		/// an MrxX20MeasurementContext, and the output holds the coefficient blocks, then the amp
		/// and height selections, then each profile's name, combination states, crossovers, speaker
		/// levels and calibration level. With pwReducedCommands the context is not used and only
		/// coefficients are sent, with each channel's level folded into its filter gain.
		/// FinishUpload also receives the flag.
		/// </summary>
		internal static System.Collections.Generic.List<Command> MakeX20UploadCommands(SystemEq eq, SpeakerConfiguration spkrConfig, MeasurementContext context, EqCaps caps, bool pwReducedCommands)
		{
			MrxX20MeasurementContext mrxX20MeasurementContext = null;
			if (!pwReducedCommands)
			{
				mrxX20MeasurementContext = (MrxX20MeasurementContext)context;
			}
			// Uses the same sizing rule as X10: rates × speakers × biquads × 5. Soundbar caps
			// built with is520Style true give 2 × 6 × 8 × 5 = 480.
			uint length = (uint)(caps.sampleFs.Count * caps.speakers.Count) * caps.biqCount * 5u;
			System.Collections.Generic.List<Command> list = new System.Collections.Generic.List<Command>();
			MrxX20CoeffUploadFormater mrxX20CoeffUploadFormater = new MrxX20CoeffUploadFormater(list);
			using (System.Collections.Generic.List<Profile>.Enumerator enumerator = caps.profiles.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					Profile profile = enumerator.Current;
					mrxX20CoeffUploadFormater.StartProfile(length);
					using (System.Collections.Generic.List<Frequency>.Enumerator enumerator2 = caps.sampleFs.GetEnumerator())
					{
						while (enumerator2.MoveNext())
						{
							Frequency fs = enumerator2.Current;
							using (System.Collections.Generic.List<Speaker>.Enumerator enumerator3 = caps.speakers.GetEnumerator())
							{
								while (enumerator3.MoveNext())
								{
									Speaker speaker = enumerator3.Current;
									double gain = 1.0;
									ChanEq chanEq = eq.TryGetChanEq(profile, speaker, fs);
									// In reduced mode only, a surround with no EQ of its own takes
									// the front EQ on the same side. The speaker variable itself
									// is swapped, so the level, the sub check and the surround
									// flag below all treat it as that front speaker. If that EQ is
									// also missing, the filler below is used.
									if (pwReducedCommands)
									{
										if (chanEq == null)
										{
											if (speaker == BasicSpeaker.SurroundLeft)
											{
												speaker = BasicSpeaker.FrontLeft;
											}
											else if (speaker == BasicSpeaker.SurroundRight)
											{
												speaker = BasicSpeaker.FrontRight;
											}
											chanEq = eq.TryGetChanEq(profile, speaker, fs);
										}
										double level = spkrConfig.level(profile, speaker);
										if (speaker.IsSub)
										{
											level = spkrConfig.TargetCustomizations[profile].RoomGain + level;
										}
										// Treats level as decibels and converts it to a linear
										// gain, 10^(level/20): -6 gives about 0.501 and 0 gives 1.
										// A sub's room gain is added to its level first.
										gain = System.Math.Exp(System.Math.Log(10.0) * level / 20.0);
									}
									MrxX20ChanEq mrxX20ChanEq;
									if (chanEq != null)
									{
										if (pwReducedCommands)
										{
											// The surround flag is set only for SurroundLeft and
											// SurroundRight that kept their own EQ. In this
											// reduced branch the context variable is always null,
											// so the height flag is always false here.
											byte atmosGain = 0;
											if (speaker == BasicSpeaker.SurroundLeft || speaker == BasicSpeaker.SurroundRight)
											{
												atmosGain = 1;
											}
											byte atmosHeight;
											if (mrxX20MeasurementContext != null && IsDolbyHeight(profile, speaker, mrxX20MeasurementContext))
											{
												atmosHeight = 1;
											}
											else
											{
												atmosHeight = 0;
											}
											mrxX20ChanEq = new MrxX20ChanEq(chanEq, MrxX20AtmosFilters.get(fs, atmosHeight != 0), gain, atmosGain != 0);
										}
										else
										{
											byte atmosHeight2;
											if (mrxX20MeasurementContext != null && IsDolbyHeight(profile, speaker, mrxX20MeasurementContext))
											{
												atmosHeight2 = 1;
											}
											else
											{
												atmosHeight2 = 0;
											}
											// Full mode keeps the EQ's own gain and passes only
											// the Atmos filter chosen for this rate and height
											// flag.
											mrxX20ChanEq = new MrxX20ChanEq(chanEq, MrxX20AtmosFilters.get(fs, atmosHeight2 != 0));
										}
									}
									else
									{
										// In either mode a missing EQ gets a filler of biqCount
										// biquads, which keeps each block at the computed length.
										mrxX20ChanEq = new MrxX20ChanEq((int)caps.biqCount);
									}
									using (System.Collections.Generic.List<MrxX20Biquad>.Enumerator enumerator4 = mrxX20ChanEq.biquads.GetEnumerator())
									{
										while (enumerator4.MoveNext())
										{
											MrxX20Biquad biq = enumerator4.Current;
											short coefIndex = 0;
											while ((int)coefIndex < biq.coefficients.Length)
											{
												mrxX20CoeffUploadFormater.AddCoefficient((int)(biq.coefficients[(int)coefIndex] * 2147483647.0));
												coefIndex += 1;
											}
										}
									}
								}
							}
						}
					}
					mrxX20CoeffUploadFormater.FinishProfile();
				}
			}
			mrxX20CoeffUploadFormater.FinishVerify();
			// Selections are sent only in full mode and only when they are not NA, in this order:
			// back amp, height-2 amp, height 1, height 2.
			if (!pwReducedCommands)
			{
				if (mrxX20MeasurementContext.BackAmpSelection != X20BackAmpSelection.NA)
				{
					mrxX20CoeffUploadFormater.AddSelection(mrxX20MeasurementContext.BackAmpSelection);
				}
				if (mrxX20MeasurementContext.Height2AmpSelection != X20Height2AmpSelection.NA)
				{
					mrxX20CoeffUploadFormater.AddSelection(mrxX20MeasurementContext.Height2AmpSelection);
				}
				if (mrxX20MeasurementContext.Height1Selection != X20Height1Selection.NA)
				{
					mrxX20CoeffUploadFormater.AddSelection(mrxX20MeasurementContext.Height1Selection);
				}
				if (mrxX20MeasurementContext.Height2Selection != X20Height2Selection.NA)
				{
					mrxX20CoeffUploadFormater.AddSelection(mrxX20MeasurementContext.Height2Selection);
				}
			}
			using (System.Collections.Generic.List<Profile>.Enumerator enumerator5 = caps.profiles.GetEnumerator())
			{
				System.Collections.Generic.List<SpeakerCombination> combinations = caps.combinations;
				while (enumerator5.MoveNext())
				{
					Profile profile2 = enumerator5.Current;
					// This is a direct cast, so every profile in caps must be a BasicProfile.
					BasicProfile p = (BasicProfile)profile2;
					if (!pwReducedCommands)
					{
						TargetCustomizationInfo custInfo = spkrConfig.GetCustInfo(p);
						string profileName;
						if (custInfo != null)
						{
							profileName = custInfo.Name;
						}
						else
						{
							profileName = p.Name;
						}
						mrxX20CoeffUploadFormater.AddProfileName(p, profileName);
						// X20 makes two passes over the combinations, first all on/off states with
						// Fronts left out, then all crossovers. X10 interleaves the two per
						// combination.
						using (System.Collections.Generic.List<SpeakerCombination>.Enumerator enumerator6 = combinations.GetEnumerator())
						{
							while (enumerator6.MoveNext())
							{
								SpeakerCombination speakerCombination = enumerator6.Current;
								BasicSpeakerCombination basicSpeakerCombination = (BasicSpeakerCombination)speakerCombination;
								if (BasicSpeakerCombination.Fronts != basicSpeakerCombination)
								{
									bool combinationState = spkrConfig.GetCombinationState(profile2, speakerCombination);
									mrxX20CoeffUploadFormater.AddSpeakerCombination(p, basicSpeakerCombination, combinationState);
								}
							}
						}
						using (System.Collections.Generic.List<SpeakerCombination>.Enumerator enumerator7 = combinations.GetEnumerator())
						{
							while (enumerator7.MoveNext())
							{
								SpeakerCombination speakerCombination2 = enumerator7.Current;
								BasicSpeakerCombination basicSpeakerCombination2 = (BasicSpeakerCombination)speakerCombination2;
								// Uses the same crossover rule as X10: the stored value or 80,
								// Subwoofer forced to 120, and any other full-range combination
								// sent as 0.
								TargetCustomizationInfo custInfo2 = spkrConfig.GetCustInfo(profile2);
								uint crossover;
								if (custInfo2 != null && custInfo2.contains(speakerCombination2))
								{
									crossover = custInfo2.get_Crossover(speakerCombination2);
								}
								else
								{
									crossover = 80u;
								}
								if (BasicSpeakerCombination.Subwoofer == basicSpeakerCombination2)
								{
									crossover = 120u;
								}
								else
								{
									TargetCustomizationInfo custInfo3 = spkrConfig.GetCustInfo(profile2);
									if (custInfo3 != null && custInfo3.contains(speakerCombination2))
									{
										if (custInfo3.get_IsFullRange(speakerCombination2))
										{
											crossover = 0u;
										}
									}
								}
								mrxX20CoeffUploadFormater.AddChannelXOver(p, basicSpeakerCombination2, (int)crossover);
							}
						}
					}
					using (System.Collections.Generic.List<Speaker>.Enumerator enumerator8 = caps.speakers.GetEnumerator())
					{
						while (enumerator8.MoveNext())
						{
							Speaker speaker2 = enumerator8.Current;
							double roomGain;
							if (speaker2.IsSub)
							{
								roomGain = spkrConfig.TargetCustomizations[profile2].RoomGain;
							}
							else
							{
								roomGain = 0.0;
							}
							BasicSpeaker speaker3 = (BasicSpeaker)speaker2;
							// Levels are sent as separate commands only in full mode; reduced mode
							// has already folded them into the filter gains.
							if (!pwReducedCommands)
							{
								mrxX20CoeffUploadFormater.AddSpeakerLevel(p, speaker3, spkrConfig.level(profile2, speaker2) + roomGain);
							}
						}
					}
					if (!pwReducedCommands)
					{
						mrxX20CoeffUploadFormater.AddCalLevel(p, spkrConfig.calLevel(profile2));
					}
				}
			}
			// FinishUpload receives the reduced flag along with the ARC name.
			mrxX20CoeffUploadFormater.FinishUpload(spkrConfig.ArcName, pwReducedCommands);
			return list;
		}

		/// <summary>
		/// Builds the same command sequence as MakeX10EnterArcCommands: the power command object
		/// added twice, then mute, then enter ARC.
		/// </summary>
		internal static System.Collections.Generic.List<Command> MakeX20EnterArcCommands()
		{
			System.Collections.Generic.List<Command> list = new System.Collections.Generic.List<Command>();
			string text = "Z1POW1";
			MultiStageGetThenMaybeDelayAndSetCommand item = new MultiStageGetThenMaybeDelayAndSetCommand(10000, text, "Z1POW?", "Z1POW0", text, "Powering on the system", "Checking if the system is powered on");
			list.Add(item);
			list.Add(item);
			string text2 = "Z1MUT1";
			list.Add(new PreDelayCommand(100, text2, "Z1MUT?", text2, "Muting the audio"));
			string text3 = "ARCREQ1";
			list.Add(new PreDelayCommand(100, text3, "ARCREQ?", text3, "Entering ARC mode"));
			return list;
		}

		/// <summary>
		/// Builds the same sequence as the X10 exit: leave ARC mode, then unmute.
		/// </summary>
		internal static System.Collections.Generic.List<Command> MakeX20ExitArcCommands()
		{
			System.Collections.Generic.List<Command> list = new System.Collections.Generic.List<Command>();
			string text = "ARCREQ0";
			list.Add(new PreDelayCommand(100, text, "ARCREQ?", text, "Exiting ARC mode"));
			string text2 = "Z1MUT0";
			list.Add(new PreDelayCommand(100, text2, "Z1MUT?", text2, "Un-muting the audio"));
			return list;
		}

		/// <summary>
		/// X20 stops with the four-digit ARCCRP0000 through an alternate-response helper, which
		/// also receives the command text as its last argument. X10 sends ARCCRP0 through a plain
		/// CommandHelper with a delay.
		/// </summary>
		internal static System.Collections.Generic.List<Command> MakeX20StopSweepCommands()
		{
			string text = "ARCCRP0000";
			return new System.Collections.Generic.List<Command>
			{
				new MrxX20AltResponseCommandHelper(text, "ARCCRP?", "Stopping the ARC sweep", text)
			};
		}

		/// <summary>
		/// An X20 measurement is a single command, with no mute or sweep steps around it. The mask
		/// comes from MrxX20SpeakerMeasInfo rather than from the speaker object.
		/// </summary>
		internal static System.Collections.Generic.List<Command> MakeX20SpeakerMeasurementCommands(Speaker s)
		{
			return new System.Collections.Generic.List<Command>
			{
				new MrxX20SpeakerMeasCommand(MrxX20SpeakerMeasInfo.Mask(s), s.Name)
			};
		}

		/// <summary>
		/// Checks the shape of spkrList first: reduced mode needs exactly Config1, and full mode
		/// needs exactly Config1 to Config4; otherwise ArgumentException is thrown before custInfo
		/// changes. It then replaces custInfo and, one profile at a time, adds an MrxX20Helper
		/// default and runs the auto detector with the model's valid and extended crossover ranges
		/// and that profile's reference level. Each entry is therefore in place before its
		/// detection runs.
		/// </summary>
		internal static void AutoDetectX20Customizations(X20ModelType type, System.Windows.Forms.IWin32Window parent, System.Collections.Generic.Dictionary<Profile, System.Collections.Generic.List<SpeakerCombination>> spkrList, AutoDetector autoDetector, ref System.Collections.Generic.Dictionary<Profile, TargetCustomizationInfo> custInfo, System.Collections.Generic.Dictionary<Profile, double> refLevels, bool pwReducedCommands)
		{
			if (pwReducedCommands)
			{
				if (!spkrList.ContainsKey(BasicProfile.Config1) || spkrList.Count != 1)
				{
					throw new System.ArgumentException();
				}
			}
			else if (!spkrList.ContainsKey(BasicProfile.Config1) || !spkrList.ContainsKey(BasicProfile.Config2) || !spkrList.ContainsKey(BasicProfile.Config3) || !spkrList.ContainsKey(BasicProfile.Config4) || spkrList.Count != 4)
			{
				throw new System.ArgumentException();
			}
			custInfo = new System.Collections.Generic.Dictionary<Profile, TargetCustomizationInfo>();
			TargetCustomizationInfo targetCustomizationInfo = MrxX20Helper.MakeDefaultCustomizationInfo(spkrList[BasicProfile.Config1], BasicProfile.Config1.Name, pwReducedCommands);
			custInfo.Add(BasicProfile.Config1, targetCustomizationInfo);
			autoDetector.autoDetect(parent, BasicProfile.Config1, MrxX20TargetCustomizationPrompt.GetMrxX20ValidCrossoverRange(type, pwReducedCommands), MrxX20TargetCustomizationPrompt.GetMrxX20ExtendedCrossoverRange(pwReducedCommands), targetCustomizationInfo, refLevels[BasicProfile.Config1]);
			if (!pwReducedCommands)
			{
				// Config2 to Config4 are only built in full mode, so they take the full-mode
				// defaults and the crossover range overloads without the reduced flag.
				TargetCustomizationInfo targetCustomizationInfo2 = MrxX20Helper.MakeDefaultCustomizationInfo(spkrList[BasicProfile.Config2], BasicProfile.Config2.Name, false);
				custInfo.Add(BasicProfile.Config2, targetCustomizationInfo2);
				autoDetector.autoDetect(parent, BasicProfile.Config2, MrxX20TargetCustomizationPrompt.GetMrxX20ValidCrossoverRange(type), MrxX20TargetCustomizationPrompt.GetMrxX20ExtendedCrossoverRange(), targetCustomizationInfo2, refLevels[BasicProfile.Config2]);
				TargetCustomizationInfo targetCustomizationInfo3 = MrxX20Helper.MakeDefaultCustomizationInfo(spkrList[BasicProfile.Config3], BasicProfile.Config3.Name, false);
				custInfo.Add(BasicProfile.Config3, targetCustomizationInfo3);
				autoDetector.autoDetect(parent, BasicProfile.Config3, MrxX20TargetCustomizationPrompt.GetMrxX20ValidCrossoverRange(type), MrxX20TargetCustomizationPrompt.GetMrxX20ExtendedCrossoverRange(), targetCustomizationInfo3, refLevels[BasicProfile.Config3]);
				TargetCustomizationInfo targetCustomizationInfo4 = MrxX20Helper.MakeDefaultCustomizationInfo(spkrList[BasicProfile.Config4], BasicProfile.Config4.Name, false);
				custInfo.Add(BasicProfile.Config4, targetCustomizationInfo4);
				autoDetector.autoDetect(parent, BasicProfile.Config4, MrxX20TargetCustomizationPrompt.GetMrxX20ValidCrossoverRange(type), MrxX20TargetCustomizationPrompt.GetMrxX20ExtendedCrossoverRange(), targetCustomizationInfo4, refLevels[BasicProfile.Config4]);
			}
		}

		/// <summary>
		/// Builds X20 capabilities from three switches. Soundbar style keeps only 48000 and 44100,
		/// only Config1, no back pair, LEVEL_BALANCE mode, and a reference-level list of the three
		/// front speakers. 520 style drops the heights and the Backs combination. Example:
		/// is520Style true, isUpload true and not soundbar gives eight speakers (FL, C, FR, SL, SR,
		/// BL, BR, Sub) but only four combinations.
		/// </summary>
		internal static EqCaps MakeX20EqCaps(bool is520Style, bool isPwSoundbarStyle, bool isUpload)
		{
			EqCaps result = default(EqCaps);
			result.biqCount = 8u;
			result.absMaxEqFreq = 20000u;
			result.absMinEqFreq = 20u;
			System.Collections.Generic.List<Frequency> list = new System.Collections.Generic.List<Frequency>();
			result.sampleFs = list;
			list.Add(BasicFrequency.Fs48000);
			list.Add(BasicFrequency.Fs44100);
			if (!isPwSoundbarStyle)
			{
				list.Add(BasicFrequency.Fs32000);
				list.Add(BasicFrequency.Fs96000);
				list.Add(BasicFrequency.Fs88200);
				list.Add(BasicFrequency.Fs64000);
				list.Add(BasicFrequency.Fs192000);
				list.Add(BasicFrequency.Fs176400);
				list.Add(BasicFrequency.Fs128000);
			}
			System.Collections.Generic.List<Profile> list2 = new System.Collections.Generic.List<Profile>();
			result.profiles = list2;
			list2.Add(BasicProfile.Config1);
			if (!isPwSoundbarStyle)
			{
				list2.Add(BasicProfile.Config2);
				list2.Add(BasicProfile.Config3);
				list2.Add(BasicProfile.Config4);
			}
			System.Collections.Generic.List<Speaker> list3 = new System.Collections.Generic.List<Speaker>();
			result.speakers = list3;
			list3.Add(BasicSpeaker.FrontLeft);
			list3.Add(BasicSpeaker.Center);
			list3.Add(BasicSpeaker.FrontRight);
			list3.Add(BasicSpeaker.SurroundLeft);
			list3.Add(BasicSpeaker.SurroundRight);
			// Back speakers need both conditions: not soundbar style, and either not 520 style or
			// built for upload. In 520 upload caps they are therefore counted in the coefficient
			// length even though no Backs combination exists.
			if (!isPwSoundbarStyle && (!is520Style || isUpload))
			{
				list3.Add(BasicSpeaker.BackLeft);
				list3.Add(BasicSpeaker.BackRight);
			}
			list3.Add(BasicSpeaker.Subwoofer);
			if (!is520Style)
			{
				list3.Add(BasicSpeaker.Height1Left);
				list3.Add(BasicSpeaker.Height1Right);
				list3.Add(BasicSpeaker.Height2Left);
				list3.Add(BasicSpeaker.Height2Right);
			}
			System.Collections.Generic.List<SpeakerCombination> list4 = new System.Collections.Generic.List<SpeakerCombination>();
			result.combinations = list4;
			list4.Add(BasicSpeakerCombination.Fronts);
			list4.Add(BasicSpeakerCombination.Center);
			list4.Add(BasicSpeakerCombination.Surrounds);
			if (!is520Style)
			{
				list4.Add(BasicSpeakerCombination.Backs);
			}
			list4.Add(BasicSpeakerCombination.Subwoofer);
			if (!is520Style)
			{
				list4.Add(BasicSpeakerCombination.Heights1);
				list4.Add(BasicSpeakerCombination.Heights2);
			}
			// Uses the same sweep settings as X10, so f1 ≈ 12.45 and f2 ≈ 23121.8.
			result.chirpInfo.numberOfSamples = (uint)System.Math.Pow(2.0, 16.0);
			result.chirpInfo.samplingFrequency = 48000u;
			result.chirpInfo.f1 = 816000.0 / result.chirpInfo.numberOfSamples;
			result.chirpInfo.f2 = result.chirpInfo.samplingFrequency * 31569.0 / result.chirpInfo.numberOfSamples;
			result.allowDynamicHighpass = true;
			result.canMeasureWithArcOn = false;
			result.canMeasureWithBassManagementOn = false;
			result.levelBalanceMode = ((!isPwSoundbarStyle) ? LEVEL_MODES.FULL : LEVEL_MODES.LEVEL_BALANCE);
			if (isPwSoundbarStyle)
			{
				System.Collections.Generic.List<Speaker> list5 = new System.Collections.Generic.List<Speaker>();
				result.speakers_for_reference_level = list5;
				list5.Add(BasicSpeaker.FrontLeft);
				list5.Add(BasicSpeaker.Center);
				list5.Add(BasicSpeaker.FrontRight);
			}
			return result;
		}

		/// <summary>
		/// Reads the three required attributes, then consumes the element. An Order of 0 is
		/// rewritten: HpFreq is replaced by AutoHpFreq if that attribute exists, otherwise by 40,
		/// and Order becomes O_2ND. For example, Order "0", HpFreq "25" and AutoHpFreq "30" give
		/// O_2ND with HpFreq 30.
		/// </summary>
		internal static SubInfo ReadSubInfo(System.Xml.XmlReader reader)
		{
			// Depth is captured while the reader is still on the element, before any attribute
			// moves.
			int depth = reader.Depth;
			SubInfo result = default(SubInfo);
			result.Order = (SubInfo.ORDER)(uint)ReadIntAttribute(reader, "Order");
			result.HpFreq = (uint)ReadIntAttribute(reader, "HpFreq");
			result.MinSubEqFreq = (uint)ReadIntAttribute(reader, "MinSubEqFreq");
			if ((uint)result.Order == 0u)
			{
				if (reader.MoveToAttribute("AutoHpFreq"))
				{
					result.HpFreq = (uint)reader.ReadContentAsInt();
				}
				else
				{
					result.HpFreq = 40u;
				}
				result.Order = SubInfo.ORDER.O_2ND;
			}
			// ReadStartElement first moves from the attribute back to its element, then past the
			// start tag. The depth check lets an explicit end tag be consumed, while keeping an
			// empty element from consuming its parent's end tag, which sits at a smaller depth.
			reader.ReadStartElement();
			if (reader.NodeType == System.Xml.XmlNodeType.EndElement && depth <= reader.Depth)
			{
				reader.ReadEndElement();
			}
			return result;
		}

		/// <summary>
		/// Writes the three attributes ReadSubInfo requires, so it must be called while the
		/// element's start tag is open. AutoHpFreq is never written, so a round trip keeps the
		/// already rewritten HpFreq.
		/// </summary>
		internal static void WriteSubInfo(System.Xml.XmlWriter writer, SubInfo src)
		{
			writer.WriteAttributeString("Order", System.Xml.XmlConvert.ToString((uint)src.Order));
			writer.WriteAttributeString("HpFreq", System.Xml.XmlConvert.ToString(src.HpFreq));
			writer.WriteAttributeString("MinSubEqFreq", System.Xml.XmlConvert.ToString(src.MinSubEqFreq));
		}

		/// <summary>
		/// Required boolean read, in XML boolean form; a missing attribute throws an XmlException
		/// naming it.
		/// </summary>
		internal static bool ReadBoolAttribute(System.Xml.XmlReader reader, string expectedName)
		{
			if (reader.MoveToAttribute(expectedName))
			{
				return reader.ReadContentAsBoolean();
			}
			throw new System.Xml.XmlException("Invalid entry for " + expectedName);
		}

		/// <summary>
		/// Required double read with XML number rules, so the text must use a dot as its decimal
		/// separator.
		/// </summary>
		internal static double ReadDoubleAttribute(System.Xml.XmlReader reader, string expectedName)
		{
			if (reader.MoveToAttribute(expectedName))
			{
				return reader.ReadContentAsDouble();
			}
			throw new System.Xml.XmlException("Invalid entry for " + expectedName);
		}

		/// <summary>
		/// Replaces every comma with a dot before XmlConvert parses the text, so "1,5" gives 1.5.
		/// Text with a thousands separator, such as "1,234.5", becomes "1.234.5" and throws.
		/// </summary>
		internal static double ReadLenientDoubleAttribute(System.Xml.XmlReader reader, string expectedName)
		{
			if (reader.MoveToAttribute(expectedName))
			{
				string value = reader.ReadContentAsString();
				value = value.Replace(",", ".");
				return System.Xml.XmlConvert.ToDouble(value);
			}
			throw new System.Xml.XmlException("Invalid entry for " + expectedName);
		}

		/// <summary>
		/// Required string read; a missing attribute throws an XmlException naming it.
		/// </summary>
		internal static string ReadStringAttribute(System.Xml.XmlReader reader, string expectedName)
		{
			if (reader.MoveToAttribute(expectedName))
			{
				return reader.ReadContentAsString();
			}
			throw new System.Xml.XmlException("Invalid entry for " + expectedName);
		}

		/// <summary>
		/// Maps the four profiles to 0 to 3. Any other profile falls back to 0, the same slot as
		/// Config1.
		/// </summary>
		internal static int ToIndex(Profile p)
		{
			if (p == BasicProfile.Config1)
			{
				return 0;
			}
			if (p == BasicProfile.Config2)
			{
				return 1;
			}
			if (p == BasicProfile.Config3)
			{
				return 2;
			}
			if (p != BasicProfile.Config4)
			{
				return 0;
			}
			return 3;
		}

		/// <summary>
		/// FrontLeft maps to 0 and FrontRight to 1. Subwoofer, Subwoofer1 and SubwooferL map to 2,
		/// and Subwoofer2 and SubwooferR map to 3. Any other speaker, Center included, maps to 0.
		/// </summary>
		internal static int ToIndex(Speaker s)
		{
			if (s == BasicSpeaker.FrontLeft)
			{
				return 0;
			}
			if (s == BasicSpeaker.FrontRight)
			{
				return 1;
			}
			if (s == BasicSpeaker.Subwoofer)
			{
				return 2;
			}
			if (s == BasicSpeaker.Subwoofer1)
			{
				return 2;
			}
			if (s == BasicSpeaker.SubwooferL)
			{
				return 2;
			}
			if (s == BasicSpeaker.Subwoofer2)
			{
				return 3;
			}
			if (s != BasicSpeaker.SubwooferR)
			{
				return 0;
			}
			return 3;
		}

		/// <summary>
		/// Fronts maps to 0, Subwoofer and Subwoofer1 to 1, and Subwoofer2 to 2. Any other
		/// combination maps to 0.
		/// </summary>
		internal static int ToIndex(SpeakerCombination sc)
		{
			if (sc == BasicSpeakerCombination.Fronts)
			{
				return 0;
			}
			if (sc == BasicSpeakerCombination.Subwoofer)
			{
				return 1;
			}
			if (sc == BasicSpeakerCombination.Subwoofer1)
			{
				return 1;
			}
			if (sc != BasicSpeakerCombination.Subwoofer2)
			{
				return 0;
			}
			return 2;
		}

		/// <summary>
		/// Names longer than 16 characters are cut to their first 16. A null name sends ARC as the
		/// command text.
		/// </summary>
		internal static Command MakeArcNameCommand(string arcName)
		{
			if (arcName != null && arcName.Length > 16)
			{
				arcName = arcName.Substring(0, 16);
			}
			return new CommandHelper(FormatHelper.Format("ARCNAM{0}", new object[]
			{
				(arcName == null) ? "ARC" : arcName
			}), FormatHelper.Format("ARCNAM?", new object[0]), FormatHelper.Format("Setting the ARC name to '{0}'", new object[]
			{
				arcName
			}));
		}

		/// <summary>
		/// Cuts to max_length first and then strips leading and trailing spaces, so the result can
		/// be shorter than max_length. With a limit of 8, "  Movie Night" becomes "  Movie " and
		/// then "Movie". Only the space character is stripped. A name made only of spaces ends as
		/// an empty string.
		/// </summary>
		internal static string TrimName(string name, int max_length)
		{
			if (name.Length > max_length)
			{
				name = name.Substring(0, max_length);
			}
			if (name.StartsWith(" ", System.StringComparison.InvariantCultureIgnoreCase))
			{
				do
				{
					name = name.Substring(1);
				}
				while (name.StartsWith(" ", System.StringComparison.InvariantCultureIgnoreCase));
			}
			if (name.EndsWith(" ", System.StringComparison.InvariantCultureIgnoreCase))
			{
				do
				{
					name = name.Substring(0, name.Length - 1);
				}
				while (name.EndsWith(" ", System.StringComparison.InvariantCultureIgnoreCase));
			}
			return name;
		}

		/// <summary>
		/// The profile slot is written as one digit from ToIndex. For example, Config3 with
		/// "Evening Movies" sends ARCPNM2Evening and queries ARCPNM2?.
		/// </summary>
		internal static Command MakeProfileNameCommand(Profile p, string name)
		{
			name = TrimName(name, 8);
			return new CommandHelper(FormatHelper.Format("ARCPNM{0:D1}{1}", new object[]
			{
				ToIndex(p),
				name
			}), FormatHelper.Format("ARCPNM{0:D1}?", new object[]
			{
				ToIndex(p)
			}), FormatHelper.Format("{0}: Setting the profile name to '{1}'", new object[]
			{
				p.Name,
				name
			}));
		}

		/// <summary>
		/// Generic defaults: a room gain of 4, an EQ ceiling of caps.absMaxEqFreq, and a crossover
		/// of 80 for every combination. Sub combinations get sub settings and the others get
		/// speaker settings. Fronts is marked full range only when spkrs lacks the Subwoofer
		/// combination, so [Fronts, Center] makes Fronts full range, and every other combination is
		/// not full range.
		/// </summary>
		internal static TargetCustomizationInfo MakeDefaultCustomizationInfo(System.Collections.Generic.List<SpeakerCombination> spkrs, string name, EqCaps caps)
		{
			TargetCustomizationInfo targetCustomizationInfo = new TargetCustomizationInfo();
			bool subPresent = spkrs.Contains(BasicSpeakerCombination.Subwoofer);
			targetCustomizationInfo.RoomGain = 4.0;
			targetCustomizationInfo.MaxEqFs = caps.absMaxEqFreq;
			targetCustomizationInfo.Name = name;
			foreach (SpeakerCombination speakerCombination in spkrs)
			{
				targetCustomizationInfo.set_Crossover(speakerCombination, 80u);
				if (speakerCombination.IsSub)
				{
					SubInfo subInfo = MakeDefaultSubInfo();
					targetCustomizationInfo.set_SubInfo(speakerCombination, subInfo);
				}
				else
				{
					SpkrInfo spkrInfo = MakeDefaultSpkrInfo();
					targetCustomizationInfo[speakerCombination] = spkrInfo;
				}
				byte fullRange;
				if (speakerCombination == BasicSpeakerCombination.Fronts && !subPresent)
				{
					fullRange = 1;
				}
				else
				{
					fullRange = 0;
				}
				targetCustomizationInfo.set_IsFullRange(speakerCombination, fullRange != 0);
			}
			return targetCustomizationInfo;
		}

		internal static SubInfo MakeDefaultSubInfo()
		{
			SubInfo result = default(SubInfo);
			result.Order = SubInfo.ORDER.O_2ND;
			result.HpFreq = 20u;
			result.MinSubEqFreq = 20u;
			return result;
		}

		/// <summary>
		/// Sets a Q of 30 with automatic high-pass order.
		/// </summary>
		internal static SpkrInfo MakeDefaultSpkrInfo()
		{
			SpkrInfo result;
			result.Q = 30.0;
			result.hpOrder = SpkrInfo.ORDER.AUTO;
			return result;
		}

		/// <summary>
		/// Uses the same binding as SetupX10CrossoverCombo. When p's customization holds s, it
		/// registers a combo entry and fills it from the stored crossover; otherwise it disables
		/// both controls.
		/// </summary>
		internal static void SetupCrossoverCombo(System.Collections.Generic.Dictionary<Profile, TargetCustomizationInfo> custInfo, System.Collections.Generic.Dictionary<Profile, System.Collections.Generic.Dictionary<SpeakerCombination, SpkrComboInfo>> spkrInfo, Profile p, SpeakerCombination s, System.Windows.Forms.ComboBox comboBox, GenericCrossoverList data, GenericCrossoverList extended, uint defaultValue, System.Windows.Forms.CheckBox checkBox)
		{
			if (custInfo[p].contains(s))
			{
				if (!spkrInfo.ContainsKey(p))
				{
					spkrInfo.Add(p, new System.Collections.Generic.Dictionary<SpeakerCombination, SpkrComboInfo>());
				}
				SpkrComboInfo spkrComboInfo = new SpkrComboInfo();
				spkrComboInfo.combo = comboBox;
				spkrComboInfo.check = checkBox;
				spkrComboInfo.dropData = data;
				spkrComboInfo.dropDataExtended = extended;
				spkrComboInfo.isFullRange = (!s.IsSub && custInfo[p].get_IsFullRange(s));
				spkrComboInfo.defaultDropData = data.FindByValueT(defaultValue);
				spkrComboInfo.defaultDropDataExtended = extended.FindByValueT(defaultValue);
				spkrInfo[p].Add(s, spkrComboInfo);
				spkrComboInfo.updateComboValues(custInfo[p].get_Crossover(s));
				return;
			}
			comboBox.Enabled = false;
			if (checkBox != null)
			{
				checkBox.Enabled = false;
			}
		}

		/// <summary>
		/// Shows a speaker's level, adding the profile's room gain for subs, so a stored -3 with a
		/// room gain of 4 shows 1. A null speaker shows the profile's reference offset instead. Any
		/// missing profile or speaker shows NA. custInfo must hold pf when the speaker is a sub.
		/// </summary>
		internal static void ShowSpeakerLevel(System.Collections.Generic.Dictionary<Profile, TargetCustomizationInfo> custInfo, System.Collections.Generic.Dictionary<Profile, System.Collections.Generic.Dictionary<Speaker, double>> spkrLevels, System.Collections.Generic.Dictionary<Profile, double> refLevelOffset, System.Windows.Forms.TextBox box, Profile pf, Speaker spkr)
		{
			if (spkr != null)
			{
				if (spkrLevels.ContainsKey(pf))
				{
					double roomGain;
					if (spkr.IsSub)
					{
						roomGain = custInfo[pf].RoomGain;
					}
					else
					{
						roomGain = 0.0;
					}
					System.Collections.Generic.Dictionary<Speaker, double> dictionary = spkrLevels[pf];
					if (dictionary.ContainsKey(spkr))
					{
						// ToString uses the current culture, so the decimal separator shown
						// follows the user's settings.
						box.Text = (dictionary[spkr] + roomGain).ToString();
						return;
					}
				}
			}
			else if (refLevelOffset.ContainsKey(pf))
			{
				box.Text = refLevelOffset[pf].ToString();
				return;
			}
			box.Text = "NA";
		}

		/// <summary>
		/// Replaces the items with the speaker-order entries, in list order.
		/// </summary>
		internal static void FillComboBox(System.Windows.Forms.ComboBox box, GenericSpkrOrderList strings)
		{
			box.Items.Clear();
			foreach (GenericSpkrOrderList.Entry entry in strings.Data())
			{
				box.Items.Add(entry);
			}
		}

		/// <summary>
		/// Replaces the items with the sub-order entries, in list order.
		/// </summary>
		internal static void FillComboBox(System.Windows.Forms.ComboBox box, GenericSubOrderList strings)
		{
			box.Items.Clear();
			foreach (GenericSubOrderList.Entry entry in strings.Data())
			{
				box.Items.Add(entry);
			}
		}

		/// <summary>
		/// The check command receives the same CommandHelper that is also added on its own right
		/// after it. That object is therefore both held inside the check and sent as the next
		/// command.
		/// </summary>
		internal static void AddEnterProgrammingCommands(System.Collections.Generic.List<Command> dest, string name)
		{
			CommandHelper item = new CommandHelper("b", "<GET>", "Switching to programming mode");
			VerifyGetThenSetIfNotEqual item2 = new VerifyGetThenSetIfNotEqual("V2", name, item, "Checking connection");
			dest.Add(item2);
			dest.Add(item);
		}

		/// <summary>
		/// DEFAULT sends t1 and then t0, with the second allowed to fail; each other listed mode
		/// sends one command. MUTE and ARC_CHIRP_0 both send t4. A mode not listed adds nothing.
		/// </summary>
		internal static void AddModeCommands(System.Collections.Generic.List<Command> dest, app_mode mode)
		{
			if (mode == app_mode.DEFAULT)
			{
				dest.Add(new CommandHelper("t1", "<GET>", "Verifying state (step 1)"));
				dest.Add(new CommandHelper("t0", "<GET_IGNORE_FAILURE>", "Verifying state (step 2)"));
				return;
			}
			if (mode == app_mode.ARC_MODE)
			{
				dest.Add(new CommandHelper("t0", "<GET>", "Verifying state"));
				return;
			}
			if (mode == app_mode.MUTE)
			{
				dest.Add(new CommandHelper("t4", "<GET>", "Muting"));
				return;
			}
			if (mode == app_mode.ARC_CHIRP_0)
			{
				dest.Add(new CommandHelper("t4", "<GET>", "Stoping the ARC chirp"));
				return;
			}
			if (mode == app_mode.ARC_CHIRP_1)
			{
				dest.Add(new CommandHelper("t3", "<GET>", "Starting the ARC chirp"));
				return;
			}
			if (mode == app_mode.ARC_CHIRP_EQ)
			{
				dest.Add(new CommandHelper("t2", "<GET>", "Starting the ARC chirp with EQ"));
			}
		}

		/// <summary>
		/// Mirrors the entry sequence with B instead of b, then appends the commands that leave the
		/// device in the given mode.
		/// </summary>
		internal static void AddExitProgrammingCommands(System.Collections.Generic.List<Command> dest, string name, app_mode mode)
		{
			CommandHelper item = new CommandHelper("B", "<GET>", "Switching to normal operation");
			VerifyGetThenSetIfNotEqual item2 = new VerifyGetThenSetIfNotEqual("V2", name, item, "Checking connection");
			dest.Add(item2);
			dest.Add(item);
			AddModeCommands(dest, mode);
		}

		/// <summary>
		/// Sends h followed by the number in lowercase hex and expects that same hex text back for
		/// the H query, so 4096 gives h1000.
		/// </summary>
		internal static Command MakeHighAddressCommand(uint number)
		{
			string arg = FormatHelper.Format("{0:x}", new object[]
			{
				number
			});
			return new PreDelayCommand(0, FormatHelper.Format("h{0:x}", new object[]
			{
				number
			}), "H", arg, null);
		}

		/// <summary>
		/// Same shape with s and S, so 255 sends sff and expects ff back.
		/// </summary>
		internal static Command MakeSizeCommand(uint number)
		{
			string arg = FormatHelper.Format("{0:x}", new object[]
			{
				number
			});
			return new PreDelayCommand(0, FormatHelper.Format("s{0:x}", new object[]
			{
				number
			}), "S", arg, null);
		}

		/// <summary>
		/// Takes a byte address and sends it halved, as a word address in uppercase hex: byte
		/// address 0x1234 gives a91A. An odd address loses its low bit.
		/// </summary>
		internal static Command MakeWordAddressCommand(uint number)
		{
			uint arg = number >> 1;
			return new PreDelayCommand(0, FormatHelper.Format("a{0:X}", new object[]
			{
				arg
			}), "A", FormatHelper.Format("{0:X}", new object[]
			{
				arg
			}), null);
		}

		/// <summary>
		/// Also halves a byte count into words, so 2880 bytes gives u5A0. The tag before u is part
		/// of the command text, and the command has no query or usage text.
		/// </summary>
		internal static Command MakeUploadCommand(uint number_of_bytes)
		{
			uint arg = number_of_bytes >> 1;
			return new CommandHelper(FormatHelper.Format("<SEND_WITH_FAKE_RX_LF>u{0:X}", new object[]
			{
				arg
			}), null, null);
		}
	}
