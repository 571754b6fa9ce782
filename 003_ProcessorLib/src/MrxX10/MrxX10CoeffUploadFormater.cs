/*
 * Converts equalizer biquads to scaled fixed-point coefficients, and turns profile coefficient
 * streams and settings into an ordered list of ARC processor commands. MrxX10ChanEq scales each
 * biquad into MrxX10Biquad form and spreads the channel gain over the numerators. The formatter
 * shares one StringBuilder, one checksum and its segment and block counters across profiles. Each
 * word becomes eight hex digits, 32 words make one ARCBLK command, and 32 segments make a block,
 * which is followed by a checksum query and a block write. Each profile needs StartProfile, then
 * every coefficient through AddCoefficient, then FinishProfile; FinishVerify and FinishUpload
 * append the deferred checks and the closing commands.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;

namespace MrxX10
{
	/// <summary>
	/// Holds one biquad as five doubles: indices 0 to 2 are the numerator at a quarter of its
	/// value, and 3 and 4 are the negated denominator at half of its value.
	/// </summary>
	class MrxX10Biquad
	{
		public double[] coefficients = new double[CoefficientCount];
		/// <summary>
		/// Multiplies a stored value by int.MaxValue and truncates, so 0.25 becomes 536870911;
		/// stored values must stay between -1 and 1 for the int to be meaningful.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("ic")]
		public int this[int indx] { get { return (int)(coefficients[indx] * 2147483647.0); } }
		public MrxX10Biquad(ProcessorLib.Biquad b) { coefficients[0] = b.A0 * 0.25; coefficients[1] = b.A1 * 0.25; coefficients[2] = b.A2 * 0.25; coefficients[3] = -b.B1 * 0.5; coefficients[4] = -b.B2 * 0.5; }
		/// <summary>
		/// Pass-through section: only the first numerator term is set, to gain times 0.25, so the
		/// section only scales.
		/// </summary>
		public MrxX10Biquad(double gain) { coefficients[0] = gain * 0.25; coefficients[1] = 0; coefficients[2] = 0; coefficients[3] = 0; coefficients[4] = 0; }
		public MrxX10Biquad() { coefficients[0] = 0.25; coefficients[1] = 0; coefficients[2] = 0; coefficients[3] = 0; coefficients[4] = 0; }
		public double maximumNumeratorMagnitude() { return Math.Max(Math.Max(Math.Abs(coefficients[0]), Math.Abs(coefficients[1])), Math.Abs(coefficients[2])); }
		public void multiplyNumerator(double factor) { coefficients[0] *= factor; coefficients[1] *= factor; coefficients[2] *= factor; }
		public static int CoefficientCount = 5;
	}
	class MrxX10ChanEq
	{
		public List<MrxX10Biquad> biquads;
		/// <summary>
		/// An empty biquad list throws, since biquads[0] is used unconditionally.
		/// </summary>
		public MrxX10ChanEq(ProcessorLib.ChanEq eq)
		{
			double gain = eq.gain;
			int i;
			biquads = new List<MrxX10Biquad>(eq.biquads.Count);
			foreach(ProcessorLib.Biquad b in eq.biquads) biquads.Add(new MrxX10Biquad(b));
			biquads[0].multiplyNumerator(0.7071067811865476);
			// Walks from the last section back, giving each section as much of the remaining gain
			// as lets its largest numerator term reach 0.5606766959850693. With remaining gain 4
			// and a largest term of 0.25, mag is about 2.243, so the section is scaled by that and
			// about 1.784 remains.
			for(i = biquads.Count - 1; i >= 0; i--)
			{
				MrxX10Biquad biq = biquads[i];
				double mag = 0.5606766959850693 / biq.maximumNumeratorMagnitude();
				// A section that could take more than what remains takes exactly the remainder,
				// and gain becomes 1. A mag below 1 shrinks the numerator and raises the remaining
				// gain.
				if(mag > gain) { mag = gain; gain /= gain; }
				else gain /= mag;
				biq.multiplyNumerator(mag);
				// Stops once the remaining gain is within 1% of unity; gain still left after the
				// first section is not applied.
				if(gain <= 1.01) break;
			}
		}
		public MrxX10ChanEq(int biqCount, double gain)
		{
			biquads = new List<MrxX10Biquad>(biqCount);
			// Only the first section carries the gain; the loop step resets gain to 1, so later
			// sections are unity.
			for(; biqCount > 0; --biqCount, gain = 1) biquads.Add(new MrxX10Biquad(gain));
		}
		public MrxX10ChanEq(int biqCount)
		{
			biquads = new List<MrxX10Biquad>(biqCount);
			for(; biqCount > 0; --biqCount) biquads.Add(new MrxX10Biquad());
		}
	};

	partial class MrxX10CoeffUploadFormater
	{
		/// <summary>
		/// With 32 words per segment and 32 segments per block, one transmitted block holds 1024
		/// words.
		/// </summary>
		private static uint WordsPerDspFlashBlock = 32;
		private static uint WordsPerTxSegment = 32;
		private static uint SegmentsPerBlock = 32;
		private readonly StringBuilder sb;
		// Number of words collected in the current DSP block
		private uint dspWords;
		// Number of words i the current transmit segment
		private uint wordsInCurTxSegment;
		// Current segment number
		private uint curTxSegment;
		// Current block number
		private uint curTxBlock;
		private uint checksum;
		private uint totalNumberOfCoefficients;
		private uint totalNumberOfDataWords;
		/// <summary>
		/// Data words plus one DSP header word per started group of 32 data words; this value is
		/// sent as the profile's first word.
		/// </summary>
		private uint totalNumberWords;
		private uint curWord;
		private List<ProcessorLib.Command> results;
		/// <summary>
		/// Per-block ARCFCK checks, held until FinishVerify so they come after all blocks.
		/// </summary>
		private readonly List<ProcessorLib.Command> verifyCommands;
		/// <summary>
		/// The four hex digits are the segment's word offset within its block, so segment 3 gives
		/// 0060. The mask makes segment 32 give 0000, which serves as the next block's start.
		/// </summary>
		private void PrepTxCommand() { sb.AppendFormat("ARCBLK{0:X4}", (curTxSegment & 31) * 32); }
		private ProcessorLib.Command FormCommand()
		{
			ProcessorLib.Command c = new MrxX10SectionCoefCommand(sb.ToString()); sb.Clear();
			return c;
		}
		/// <summary>
		/// Closes this block's checksum and returns an ARCBCK query expecting it. It queues the
		/// matching ARCFCK check for the block number, then restarts the checksum.
		/// </summary>
		private ProcessorLib.Command FormChecksumCommand()
		{
			checksum = Module1.FinishChecksum(checksum);
			ProcessorLib.Command c = new MrxX10ArcBlockChecksumCommand("ARCBCK?", "ARCBCK" + checksum.ToString("X8"), true);
			ProcessorLib.Command v = new MrxX10ArcBlockChecksumCommand("ARCFCK" + curTxBlock.ToString("X8") + "?",
				"ARCFCK" + curTxBlock.ToString("X8") + checksum.ToString("X8"), true);
			verifyCommands.Add(v);
			checksum = Module1.StartChecksum();
			return c;
		}
		private ProcessorLib.Command FormBlockBurnCommand()
		{
			return new ProcessorLib.CommandHelper("ARCBWR" + curTxBlock.ToString("X8"), "ARCBWR?",
				"Writing block #" + (curTxBlock + 1) + " of ARC coefficients");
		}
		private ProcessorLib.Command FormArcNameCommand(string arcName)
		{
			// A null name is sent as ARC, while the description then shows empty quotes.
			if(arcName != null && arcName.Length > 16) arcName = arcName.Substring(0, 16);
			return new ProcessorLib.CommandHelper("ARCNAM" + (arcName == null ? "ARC" : arcName), "ARCNAM?",
				"Setting the ARC name to '" + arcName + "'");
		}
		/// <summary>
		/// Truncates before trimming spaces, so "  ABCDEFGHIJ" with 8 becomes "ABCDEF".
		/// </summary>
		private string strip_name(string name, int max_length)
		{
			if(name.Length > max_length) name = name.Substring(0, max_length);
			if(name.StartsWith(" ", StringComparison.InvariantCultureIgnoreCase))
				do { name = name.Substring(1); } while(name.StartsWith(" ", StringComparison.InvariantCultureIgnoreCase));
			if(name.EndsWith(" ", StringComparison.InvariantCultureIgnoreCase))
				do { name = name.Substring(0, name.Length - 1); } while(name.EndsWith(" ", StringComparison.InvariantCultureIgnoreCase));
			return name;
		}
		//--------------------------------------------------------------------------
		// name could contain excess blanks on either end which will have to be removed
		//--------------------------------------------------------------------------
		private ProcessorLib.Command FormProfileNameCommand(MrxX10Profile p, string name)
		{
			name = strip_name(name, 8);

			return new ProcessorLib.CommandHelper("ARCPNM" + p.Number + name, "ARCPNM" + p.Number + "?",
				p.Name + ": Setting the profile name to '" + name + "'");
		}
		/// <summary>
		/// Once 32 words are collected, the segment is emitted and the next ARCBLK prefix is
		/// started at once.
		/// </summary>
		private void AppendWord(uint value)
		{
			checksum = Module1.UpdateChecksumWord(value, checksum);
			sb.AppendFormat("{0:X8}", value);
			if(++wordsInCurTxSegment == WordsPerTxSegment)
			{
				results.Add(FormCommand());
				wordsInCurTxSegment = 0;
				++curTxSegment;
				PrepTxCommand();
			}
		}
		private void AppendSignedWord(int value)
		{
			checksum = Module1.UpdateChecksumWord((uint)value, checksum);
			sb.AppendFormat("{0:X8}", value);
			if(++wordsInCurTxSegment == WordsPerTxSegment)
			{
				results.Add(FormCommand());
				wordsInCurTxSegment = 0;
				++curTxSegment;
				PrepTxCommand();
			}
		}
		/// <summary>
		/// When the word completes segment 32, the block's checksum and write commands are appended
		/// and the block number advances.
		/// </summary>
		private void SendWord(uint value)
		{
			AppendWord(value);
			if(curTxSegment == SegmentsPerBlock)
			{
				results.Add(FormChecksumCommand());
				results.Add(FormBlockBurnCommand());
				curTxSegment = 0;
				++curTxBlock;
			}
		}
		private void SendSignedWord(int value)
		{
			AppendSignedWord(value);
			if(curTxSegment == SegmentsPerBlock)
			{
				results.Add(FormChecksumCommand());
				results.Add(FormBlockBurnCommand());
				curTxSegment = 0;
				++curTxBlock;
			}
		}
		/// <summary>
		/// Puts a DSP header before every 32nd data word, holding the word count minus one and the
		/// start index. With 102 data words, curWord 96 gives count 6 and header 0xF5050060; the
		/// count never reaches 0 because AddCoefficient keeps curWord below the total.
		/// </summary>
		private void SendCoefficient(int value)
		{
			if((curWord & 31) == 0)
			{
				uint count = WordsPerDspFlashBlock;
				if(curWord + WordsPerDspFlashBlock > totalNumberOfDataWords) count = totalNumberOfDataWords - curWord;
				SendWord(((count - 1) | 0xFFFFF500u) << 16 | curWord);
			}
			SendSignedWord(value);
			++curWord;
		}
		public MrxX10CoeffUploadFormater(List<ProcessorLib.Command> results)
		{
			sb = new StringBuilder();
			this.results = results;
			verifyCommands = new List<ProcessorLib.Command>();
			Module1.InitChecksum();
			sb.EnsureCapacity(512);
			curTxBlock = 0;
			results.Add(FormArcCoefficientsValid(false));
		}
		/// <summary>
		/// Resets the segment and word counters but not curTxBlock, so block numbers continue
		/// across profiles. 100 coefficients give 102 data words and 106 total words; the two zero
		/// coefficients fill the header words.
		/// </summary>
		public void StartProfile(uint totalNumberOfCoefficients)
		{
			this.totalNumberOfCoefficients = totalNumberOfCoefficients;
			uint numberOfHeaderWords = 2;
			totalNumberOfDataWords = totalNumberOfCoefficients + numberOfHeaderWords;
			totalNumberWords = (uint)Math.Ceiling(totalNumberOfDataWords / (double)WordsPerDspFlashBlock) + totalNumberOfDataWords;
			checksum = 0;
			dspWords = 0;
			wordsInCurTxSegment = 0;
			curTxSegment = 0;
			curWord = 0;
			checksum = Module1.StartChecksum();
			sb.Clear();
			PrepTxCommand();
			SendWord(totalNumberWords);
			AddCoefficient(0);
			AddCoefficient(0);
		}
		public void AddCoefficient(int value)
		{
			if(curWord >= totalNumberOfDataWords) throw new ArgumentException("Can't add more words than the total count");
			SendCoefficient(value);
		}
		public void AddProfileName(MrxX10Profile p, string name)
		{
			results.Add(FormProfileNameCommand(p, name));

		}
		public void AddSpeakerCombination(MrxX10Profile p, MrxX10SpeakerCombination c, [MarshalAs(UnmanagedType.U1)] bool state)
		{
			results.Add(new ProcessorLib.CommandHelper("ARCSES" + p.Number + c.Number + (state ? "1" : "0"),
				"ARCSES" + p.Number + c.Number + "?",
				p.Name + ": " + (state ? "Enabling" : "Disabling") + " the " + c.Name + "..."));
		}
		public void AddBackAmpSelection(BACK_AMP_SELECTION setBackAmpToBackSpeakers)
		{
			results.Add(Module1.MakeBackAmpSelectionCommand(setBackAmpToBackSpeakers));
		}
		public void AddChannelXOver(MrxX10Profile p, MrxX10SpeakerCombination c, int xover)
		{
			if(xover == 0) results.Add(new MrxX10AltResponseCommandHelper("ARCXOS" + p.Number + c.Number + "000", "ARCXOS" + p.Number + c.Number + "?",
				p.Name + ": Setting the " + c.Name + " to full range", "ARCXOS" + p.Number + c.Number + "?00"));
			else results.Add(new ProcessorLib.CommandHelper("ARCXOS" + p.Number + c.Number + xover.ToString("D3"),
				"ARCXOS" + p.Number + c.Number + "?",
				p.Name + ": Setting the " + (c.IsSub ? "LFE low pass filter" : "X-Over") + " for the " + c.Name + " to " + xover + " Hz"));
		}
		public void AddSpeakerLevel(MrxX10Profile p, MrxX10Speaker s, double level)
		{
			int lvl = (int)Math.Round(level);
			if(lvl > 12) lvl = 12; else if(lvl < -12) lvl = -12;
			results.Add(new ProcessorLib.CommandHelper("ARCSLS" + p.Number + s.Number + lvl, "ARCSLS" + p.Number + s.Number + "?",
				p.Name + ": Setting the " + s.Name + " level to " + lvl + " dB"));
		}
		public void AddCalLevel(MrxX10Profile p, double level)
		{
			int lvl = (int)Math.Round(level);
			if(lvl > 15) lvl = 15; else if(lvl < -15) lvl = -15;
			results.Add(new ProcessorLib.CommandHelper("ARCCLS" + p.Number + lvl, "ARCCLS" + p.Number + "?",
				p.Name + ": Setting the 'Dolby Offset'/'Calibration Level' to " + lvl + " dB"));
		}
		public void FinishProfile()
		{
			if(curWord != totalNumberOfDataWords) throw new ArgumentException("Can't FinishCommands if not all required data words have been added");
			// Pads with zero words that do not advance curWord until the block ends, so each
			// profile fills whole blocks and its last block gets its checksum and write commands.
			if(curTxSegment != 0 || wordsInCurTxSegment != 0) while(curTxSegment != 0 || wordsInCurTxSegment != 0) SendSignedWord(0);
		}
		public void FinishVerify()
		{
			results.AddRange(verifyCommands);
		}
		public void FinishUpload(string arcName)
		{
			// Ends with marking the coefficients valid, after the constructor's first command
			// marked them not valid.
			results.Add(FormUploadTimeCommand(DateTime.Now));
			results.Add(FormArcNameCommand(arcName));
			results.Add(new ProcessorLib.CommandHelper("ARCENS991", null, "Enabling ARC for all inputs"));
			results.Add(FormArcCoefficientsValid(true));
		}
		public static ProcessorLib.Command FormArcCoefficientsValid([MarshalAs(UnmanagedType.U1)] bool valid)
		{
			return new ProcessorLib.PreDelayCommand(100, "ARCVAL" + (valid ? "1" : "0"), "ARCVAL?", "ARCVAL" + (valid ? "1" : "0"),
				valid ? "Finalizing upload" : "Preparing for upload");
		}
	};
}
