/*
 * Turns a coefficient upload into an ordered list of device text commands, appended to a list
 * owned by the caller. The constructor first marks the coefficients invalid. Then, for each
 * profile, StartProfile, AddCoefficient as often as announced, and FinishProfile are called in
 * that order. FinishVerify and FinishUpload end the sequence. Words are written as 8 hex digits
 * into a shared StringBuilder. Every 32 words become one "ARCBLK" segment command, and every 32
 * segments close a block with a checksum query and a burn command. The checksum and the block
 * number run across all the profiles.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;

namespace ProcessorLib
{
	partial class MrxX20CoeffUploadFormater
	{
		readonly StringBuilder sb;

		/// <summary>
		/// One header word precedes each group of this many data words. A block is SegmentsPerBlock
		/// × WordsPerTxSegment = 1024 words.
		/// </summary>
		static UInt32 WordsPerDspFlashBlock = 32;
		static UInt32 WordsPerTxSegment = 32;
		static UInt32 SegmentsPerBlock = 32;

		UInt32 dspWords;
		UInt32 wordsInCurTxSegment;
		UInt32 curTxSegment;
		UInt32 curTxBlock;
		UInt32 checksum;

		UInt32 totalNumberOfCoefficients;
		UInt32 totalNumberOfDataWords;
		UInt32 totalNumberWords;
		UInt32 curWord;

		/// <summary>
		/// This is the caller's list; every command this class builds is appended to it directly.
		/// </summary>
		List<Command> results;
		/// <summary>
		/// Collects one ARCFCK query per block. They are held back until FinishVerify.
		/// </summary>
		readonly List<Command> verifyCommands;

		void PrepTxCommand()
		{
			// Writes the segment's word offset within its block as 4 hex digits; segment 5 gives
			// "ARCBLK00A0". The mask matters because AppendWord calls this right after
			// curTxSegment reaches 32, before SendWord resets it, so the next block's first prefix
			// comes out as 0000.
			this.sb.AppendFormat("ARCBLK{0:X4}", (curTxSegment & 31) * 32);
		}

		Command FormCommand()
		{
			var ret = new MrxX20SectionCoefCommand(this.sb.ToString());
			// Clearing here lets the next segment start from an empty builder, which PrepTxCommand
			// then fills.
			this.sb.Clear();
			return ret;
		}

		Command FormChecksumCommand()
		{
			// The checksum covers one block. It is finished here, used for both the immediate
			// ARCBCK check and the later ARCFCK verify for this block, then restarted for the next
			// block.
			this.checksum = Module1.FinishChecksum(checksum);
			var ret = new MrxX20ArcBlockChecksumCommand("ARCBCK?", FormatHelper.Format("ARCBCK{0:X8}", this.checksum), true);
			var verCommand = new MrxX20ArcBlockChecksumCommand(FormatHelper.Format("ARCFCK{0:X8}?", this.curTxBlock), FormatHelper.Format("ARCFCK{0:X8}{1:X8}", this.curTxBlock, checksum), true);
			this.verifyCommands.Add(verCommand);
			this.checksum = Module1.StartChecksum();
			return ret;
		}

		Command FormBlockBurnCommand()
		{
			// The block number is sent as 8 hex digits from 0, while the message shows it counted
			// from 1.
			return new CommandHelper(FormatHelper.Format("ARCBWR{0:X8}", this.curTxBlock),
				FormatHelper.Format("ARCBWR?"),
				FormatHelper.Format(@"Writing block #{0} of ARC coefficients", this.curTxBlock + 1));
		}

		/// <summary>
		/// The upload time, local, as year to second.
		/// </summary>
		Command FormUploadTimeCommand(DateTime time)
		{
			return UploadTimeCommand.FormUploadTimeCommand(time);
		}

		Command FormArcNameCommand(string arcName)
		{
			// Names longer than 16 characters are cut. A null name sends "ARC" while the message
			// shows an empty name.
			if (arcName != null && arcName.Length > 16)
			{
				arcName = arcName.Substring(0, 16);
			}
			return new CommandHelper(FormatHelper.Format("ARCNAM{0}", arcName ?? "ARC"),
				FormatHelper.Format("ARCNAM?"),
				FormatHelper.Format(@"Setting the ARC name to '{0}'", arcName));
		}

		/// <summary>
		/// Cuts to max_length first and then trims only space characters, so the result can be
		/// shorter than max_length. With max 8, "  Living Room" becomes "  Living" and then
		/// "Living". A null name throws on Length.
		/// </summary>
		string strip_name(string name, int max_length)
		{
			if (name.Length > max_length)
			{
				name = name.Substring(0, max_length);
			}

			// Trim white space from the beginning and end
			if (name.StartsWith(" ", StringComparison.InvariantCultureIgnoreCase))
			{
				name = name.Substring(1);
				while (name.StartsWith(" ", StringComparison.InvariantCultureIgnoreCase))
					name = name.Substring(1);
			}
			if (name.EndsWith(" ", StringComparison.InvariantCultureIgnoreCase))
			{
				name = name.Substring(0, name.Length - 1);
				while (name.EndsWith(" ", StringComparison.InvariantCultureIgnoreCase))
					name = name.Substring(0, name.Length - 1);
			}
			return name;
		}

		Command FormProfileNameCommand(Profile p, string name)
		{
			name = strip_name(name, 8);
			return new CommandHelper(FormatHelper.Format("ARCPNM{0:D1}{1}", MrxX20SpeakerMeasInfo.Number(p), name),
							FormatHelper.Format("ARCPNM{0:D1}?", MrxX20SpeakerMeasInfo.Number(p)),
							FormatHelper.Format("{0}: Setting the profile name to '{1}'", p.Name, name));
		}

		void AppendWord(UInt32 value)
		{
			// The checksum is updated before the word is formatted, so every word in a segment is
			// counted.
			this.checksum = Module1.UpdateChecksumWord(value, this.checksum);

			this.sb.AppendFormat("{0:X8}", value);
			// When the 32nd word of a segment arrives, the segment command is emitted and the next
			// prefix is started at once.
			if (++this.wordsInCurTxSegment == WordsPerTxSegment)
			{
				this.results.Add(this.FormCommand());
				this.wordsInCurTxSegment = 0;
				this.curTxSegment++;
				this.PrepTxCommand();
			}
		}

		/// <summary>
		/// This is the same as AppendWord for signed values. The checksum uses the raw bit pattern,
		/// and negative values format as two's-complement hex.
		/// </summary>
		void AppendSignedWord(Int32 value)
		{
			this.checksum = Module1.UpdateChecksumWord((UInt32)value, this.checksum);

			// X8 on an Int32 prints its two's-complement pattern, so -1 becomes FFFFFFFF, the same
			// bits passed to the checksum.
			this.sb.AppendFormat("{0:X8}", value);
			if (++this.wordsInCurTxSegment == WordsPerTxSegment)
			{
				this.results.Add(this.FormCommand());
				this.wordsInCurTxSegment = 0;
				this.curTxSegment++;
				this.PrepTxCommand();
			}
		}

		void SendWord(UInt32 value)
		{
			this.AppendWord(value);
			// Once the 32nd segment is complete, the checksum check is queued ahead of the burn
			// for the same block number. Only then does the block counter move on.
			if (this.curTxSegment == SegmentsPerBlock)
			{
				this.results.Add(this.FormChecksumCommand());
				this.results.Add(this.FormBlockBurnCommand());
				this.curTxSegment = 0;
				this.curTxBlock++;
			}
		}

		void SendSignedWord(Int32 value)
		{
			this.AppendSignedWord(value);
			if (this.curTxSegment == SegmentsPerBlock)
			{
				this.results.Add(this.FormChecksumCommand());
				this.results.Add(this.FormBlockBurnCommand());
				this.curTxSegment = 0;
				this.curTxBlock++;
			}
		}

		void SendCoefficient(Int32 value)
		{
			UInt32 startIdx = this.curWord;
			// Every 32nd data word gets a header word in front of it. Shifting by 16 drops the top
			// half of 0xFFFFF500, so the high half is 0xF500 OR (rem − 1) and the low half is
			// startIdx. With 40 data words, index 0 gives 0xF51F0000, and index 32 (rem 8) gives
			// 0xF5070020.
			if ((startIdx % WordsPerDspFlashBlock) == 0)
			{
				UInt32 rem = WordsPerDspFlashBlock;
				var totalDataWords = this.totalNumberOfDataWords;
				if (startIdx + WordsPerDspFlashBlock > totalDataWords)
				{
					rem = totalDataWords - startIdx;
				}

				this.SendWord(((rem - 1) | 0xFFFFF500u) << 16 | startIdx);
			}

			this.SendSignedWord(value);
			this.curWord++;
		}

		public MrxX20CoeffUploadFormater(List<Command> results)
		{
			this.sb = new StringBuilder();
			// The caller's list is kept and appended to, not copied.
			this.results = results;
			this.verifyCommands = new List<Command>();

			Module1.InitChecksum();

			this.sb.EnsureCapacity(512);
			// curTxBlock is set only here. Block numbers keep counting through every profile of
			// one upload.
			curTxBlock = 0;

			// The upload opens by marking the coefficients invalid. FinishUpload ends it by
			// marking them valid.
			results.Add(MrxX20CoeffUploadFormater.FormArcCoefficientsValid(false));
		}

		public void StartProfile(UInt32 totalNumberOfCoefficients)
		{
			this.totalNumberOfCoefficients = totalNumberOfCoefficients;
			// The two extra data words are the two leading zero coefficients added at the end of
			// this method.
			this.totalNumberOfDataWords = totalNumberOfCoefficients + 2;

			// Header words are added to the data words: 100 coefficients give 102 data words and
			// ceil(102/32) = 4 headers, so 106 is sent.
			this.totalNumberWords = (UInt32)Math.Ceiling(this.totalNumberOfDataWords / (double)WordsPerDspFlashBlock) + this.totalNumberOfDataWords;

			this.checksum = 0;
			this.dspWords = 0;
			this.wordsInCurTxSegment = 0;
			// Each profile starts at segment 0 of a new block, because FinishProfile pads the
			// previous profile to a whole block.
			this.curTxSegment = 0;
			this.curWord = 0;

			this.checksum = Module1.StartChecksum();
			this.sb.Clear();
			this.PrepTxCommand();
			// The total word count is sent first, through SendWord. Because of this it has no
			// group header of its own and does not advance curWord.
			this.SendWord(totalNumberWords);
			this.AddCoefficient(0);
			this.AddCoefficient(0);
		}

		public void AddCoefficient(Int32 value)
		{
			// The limit includes the two zeros added by StartProfile, so a caller can add exactly
			// the announced number of coefficients.
			if (this.curWord >= this.totalNumberOfDataWords)
			{
				throw new ArgumentException("Can't add more words than the total count");
			}

			this.SendCoefficient(value);
		}

		public void AddProfileName(BasicProfile p, string name)
		{
			// The profile number and the name go into one command, with the name trimmed and
			// limited to 8 characters.
			this.results.Add(FormProfileNameCommand(p as Profile, name));
		}

		public void AddSpeakerCombination(BasicProfile p, BasicSpeakerCombination c, [MarshalAs(UnmanagedType.U1)] bool state)
		{
			this.results.Add(new CommandHelper(FormatHelper.Format("ARCSES{0:D1}{1:D1}{2}", MrxX20SpeakerMeasInfo.Number(p as Profile), MrxX20SpeakerMeasInfo.Number(c as SpeakerCombination), state ? "1" : "0"),
							FormatHelper.Format("ARCSES{0:D1}{1:D1}?", MrxX20SpeakerMeasInfo.Number(p as Profile), MrxX20SpeakerMeasInfo.Number(c as SpeakerCombination)),
							FormatHelper.Format("{0}: {2} the {1}...", p.Name, c.Name, state ? "Enabling" : "Disabling")));
		}

		public void AddSelection(X20Height2Selection height2Selection)
		{
			this.results.Add(MrxX20SpeakerMeasInfo.MrxX20Command(height2Selection));
		}

		public void AddSelection(X20Height1Selection height1Selection)
		{
			this.results.Add(MrxX20SpeakerMeasInfo.MrxX20Command(height1Selection));
		}

		public void AddSelection(X20Height2AmpSelection height2AmpSelection)
		{
			this.results.Add(MrxX20SpeakerMeasInfo.MrxX20Command(height2AmpSelection));
		}

		public void AddSelection(X20BackAmpSelection backAmpSelection)
		{
			this.results.Add(MrxX20SpeakerMeasInfo.MrxX20Command(backAmpSelection));
		}

		public void AddChannelXOver(BasicProfile p, BasicSpeakerCombination c, int xover)
		{
			// A crossover of 0 means full range. It uses the helper that also accepts the
			// alternative "?00" reply. Other values are padded to 3 digits, so 80 becomes "080".
			if (xover == 0)
			{
				this.results.Add(new MrxX20AltResponseCommandHelper(FormatHelper.Format("ARCXOS{0:D1}{1:D1}{2:D3}", MrxX20SpeakerMeasInfo.Number((Profile)p), MrxX20SpeakerMeasInfo.Number((SpeakerCombination)c), 0),
								FormatHelper.Format("ARCXOS{0:D1}{1:D1}?", MrxX20SpeakerMeasInfo.Number((Profile)p), MrxX20SpeakerMeasInfo.Number((SpeakerCombination)c)),
								FormatHelper.Format("{0}: Setting the {1} to full range", p.Name, c.Name),
								FormatHelper.Format("ARCXOS{0:D1}{1:D1}?00", MrxX20SpeakerMeasInfo.Number((Profile)p), MrxX20SpeakerMeasInfo.Number((SpeakerCombination)c))));
			}
			else
			{
				this.results.Add(new CommandHelper(FormatHelper.Format("ARCXOS{0:D1}{1:D1}{2:D3}", MrxX20SpeakerMeasInfo.Number((Profile)p), MrxX20SpeakerMeasInfo.Number((SpeakerCombination)c), xover),
								FormatHelper.Format("ARCXOS{0:D1}{1:D1}?", MrxX20SpeakerMeasInfo.Number((Profile)p), MrxX20SpeakerMeasInfo.Number((SpeakerCombination)c)),
								FormatHelper.Format("{0}: Setting the {3} for the {1} to {2} Hz", p.Name, c.Name, xover, c.IsSub ? @"LFE low pass filter" : @"X-Over")));
			}
		}

		public void AddSpeakerLevel(BasicProfile p, Speaker s, double level)
		{
			// Math.Round rounds halves to even (2.5 gives 2) before the clamp to ±12: 12.6 gives
			// 13 and is then capped at 12.
			int newLevel = (int)Math.Round(level);
			if (newLevel > 12)
			{
				newLevel = 12;
			}
			else if (newLevel < -12)
			{
				newLevel = -12;
			}
			this.results.Add(new CommandHelper(FormatHelper.Format("ARCSLS{0:D1}{1:X1}{2}", MrxX20SpeakerMeasInfo.Number((Profile)p), MrxX20SpeakerMeasInfo.Number(s), newLevel),
							FormatHelper.Format("ARCSLS{0:D1}{1:X1}?", MrxX20SpeakerMeasInfo.Number((Profile)p), MrxX20SpeakerMeasInfo.Number(s)),
							FormatHelper.Format("{0}: Setting the {1} level to {2} dB", p.Name, s.Name, newLevel)));
		}

		public void AddCalLevel(BasicProfile p, double level)
		{
			// The calibration level follows the same round-then-clamp rule, with limits of ±15.
			int newLevel = (int)Math.Round(level);
			if (newLevel > 15)
			{
				newLevel = 15;
			}
			else if (newLevel < -15)
			{
				newLevel = -15;
			}
			this.results.Add(new CommandHelper(FormatHelper.Format("ARCCLS{0:D1}{1}", MrxX20SpeakerMeasInfo.Number((Profile)p), newLevel),
							FormatHelper.Format("ARCCLS{0:D1}?", MrxX20SpeakerMeasInfo.Number((Profile)p)),
							FormatHelper.Format("{0}: Setting the 'Dolby Offset'/'Calibration Level' to {1} dB", p.Name, newLevel)));
		}

		public void FinishProfile()
		{
			// Every announced data word must have been added, including the two leading zeros.
			if (this.curWord != this.totalNumberOfDataWords)
			{
				throw new ArgumentException("Can't FinishCommands if not all required data words have been added");
			}

			if (this.curTxSegment != 0 || this.wordsInCurTxSegment != 0)
			{
				// Zero words are added until a whole block has been sent, so the last part of a
				// profile still gets its checksum and burn commands. With 106 words plus the count
				// word, 917 zeros fill the block of 1024.
				while (this.curTxSegment != 0 || this.wordsInCurTxSegment != 0)
					this.SendSignedWord(0);
			}
		}

		public void FinishVerify()
		{
			// The verify queries for all blocks burned so far are added in block order.
			results.AddRange(verifyCommands);
		}

		public void FinishUpload(string arcName, [MarshalAs(UnmanagedType.U1)] bool pwReducedCommands)
		{
			// With the reduced set, the upload time and the ARC name are left out; the enable and
			// valid commands are always sent.
			if (!pwReducedCommands)
			{
				this.results.Add(FormUploadTimeCommand(DateTime.Now));
				this.results.Add(FormArcNameCommand(arcName));
			}

			this.results.Add(new CommandHelper(@"ARCENS991",
				null,
				FormatHelper.Format(@"Enabling ARC for all inputs")));

			this.results.Add(FormArcCoefficientsValid(true));
		}

		/// <summary>
		/// Produce commands to set whether the ARC coefficients are valid
		/// </summary>
		public static Command FormArcCoefficientsValid([MarshalAs(UnmanagedType.U1)] bool valid)
		{
			// The expected reply is the same text as the set command. The message tells whether
			// the upload is being prepared or finalized.
			return new PreDelayCommand(100, FormatHelper.Format("ARCVAL{0}", valid ? "1" : "0"), FormatHelper.Format("ARCVAL?"), FormatHelper.Format("ARCVAL{0}", valid ? "1" : "0"), valid ? @"Finalizing upload" : @"Preparing for upload");
		}
	}
}
