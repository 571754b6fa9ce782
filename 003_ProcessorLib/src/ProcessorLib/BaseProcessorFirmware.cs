/*
 * Turns a firmware image into an ordered list of device commands, and supplies the commands that
 * read the firmware version back. getUpdateCommandsInternal reads the stream in BytesPerLine
 * chunks. Each chunk becomes one programming command carrying its offset, its length, its bytes as
 * hex and its own CRC, while a second CRC runs over the whole image for the closing command.
 * getFwVersion wraps FwRevCheck, and DictUpdaterCommand copies query replies into a dictionary the
 * caller shares.
 */
using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.IO;

namespace ProcessorLib {
	internal abstract partial class BaseProcessorFirmware : ProcessorFirmware {
		protected ValueType fwInfo;
		protected string name;
		protected uint prodCode;
		protected uint packageVer;
		/// <summary>
		/// Both constructors leave this null, and while it is null FwRevCheck accepts any reported
		/// version, so a subclass must set it for a match to be enforced.
		/// </summary>
		protected string expectedVersion;
		protected Command pwrOn;
		protected Command pwrOff;
		private uint bytesPerLine = 128;

		/// <summary>
		/// Writes word little-endian, low byte first, and returns the offset just past it:
		/// 0x11223344 at offset 0 stores 44 33 22 11 and returns 4. dest needs four bytes free from
		/// offset.
		/// </summary>
		protected static int pushWordLe(byte[] dest, int offset, uint word) {
			dest[offset++] = (byte)word;
			dest[offset++] = (byte)(word >> 8);
			dest[offset++] = (byte)(word >> 16);
			dest[offset++] = (byte)(word >> 24);
			return offset;
		}

		protected BaseProcessorFirmware(string name, uint prodCode, uint packageVer, Command pwrOn, Command pwrOff, ValueType fwInfo) {
			this.fwInfo = fwInfo;
			this.name = name;
			this.prodCode = prodCode;
			this.packageVer = packageVer;
			this.expectedVersion = null;
			this.pwrOn = pwrOn;
			this.pwrOff = pwrOff;
		}

		/// <summary>
		/// The update of a package is the file "{packageName}_{packageVer}.upd", described by the
		/// info file "{packageName}_{packageVer}.txt" beside it.
		/// </summary>
		protected BaseProcessorFirmware(string name, uint prodCode, uint packageVer, string packageName, Command pwrOn, Command pwrOff)
			: this(name, prodCode, packageVer, pwrOn, pwrOff, new ProcessorFirmware.FwInfo(FormatHelper.Format("{0}_{1}.upd", packageName, packageVer), FormatHelper.Format("{0}_{1}.txt", packageName, packageVer))) {
		}

		/// <summary>
		/// The update file goes to flash segment 0 the way the coefficients go to segment 1: the
		/// power off, the erase, the file BytesPerLine bytes a line at its own offsets, each line
		/// with its checksum, and last the length and checksum of the whole file, after which the
		/// unit restarts. Every command is prefixed with prepend.
		/// </summary>
		protected List<Command> getUpdateCommandsInternal(BinaryReader firmwareStream, String filename, String prepend) {
			List<Command> commands = new List<Command>();
			if (pwrOff != null)
				commands.Add(pwrOff);
			commands.Add(new CommandHelper(prepend + "PRGS01", prepend + "PRGS0?", "Erasing old firmware..."));
			// Running CRC over the whole image, seeded the same way as each line's CRC, fed every
			// byte in the loop and finished with FlipCrc for the final command.
			uint crc = StaticHelper.CalculateCrc32();
			uint address = 0;
			byte[] line;
			// ReadBytes returns a shorter last chunk and then an empty array, which ends the loop.
			// A 300-byte file at 128 bytes a line gives chunks of 128, 128 and 44 at addresses 0,
			// 128 and 256, labelled blocks 1 to 3, and the final command gets length 300.
			while ((line = firmwareStream.ReadBytes((int)BytesPerLine)).Length > 0) {
				uint lineCrc = StaticHelper.CalculateCrc32();
				String hex = "";
				foreach (byte b in line) {
					crc = StaticHelper.CalculateCrc32(b, crc);
					lineCrc = StaticHelper.CalculateCrc32(b, lineCrc);
					hex += b.ToString("X2");
				}
				lineCrc = StaticHelper.FlipCrc(lineCrc);
				// Address and line CRC take 8 hex digits and the length 4, so the first 128-byte
				// line is PRGB0, then 00000000, 0080, 256 hex digits and the line CRC.
				commands.Add(new CommandHelper(FormatHelper.Format(prepend + "PRGB0{0:X8}{1:X4}{2}{3:X8}", address, line.Length, hex, lineCrc), null, FormatHelper.Format("Programming block {0}", address / BytesPerLine + 1)));
				address += (uint)line.Length;
			}
			crc = StaticHelper.FlipCrc(crc);
			commands.Add(new CommandHelper(FormatHelper.Format(prepend + "PRGF01{0:X8}{1:X8}", address, crc), null, "Setting startup information..."));
			return commands;
		}

		public virtual List<Command> getUpdateCommands(BinaryReader firmwareStream, String filename) {
			return getUpdateCommandsInternal(firmwareStream, filename, "");
		}

		/// <summary>
		/// Chunk size for getUpdateCommandsInternal, 128 unless a subclass changes it; it is cast
		/// to int for ReadBytes, so it must stay within int range.
		/// </summary>
		protected uint BytesPerLine {
			get { return bytesPerLine; }
			set { bytesPerLine = value; }
		}

		public virtual List<CommandWithResult> getFwVersion() {
			var retval = new List<CommandWithResult>();
			retval.Add(new FwRevCheck(this.expectedVersion, ""));
			return retval;
		}

		public virtual List<Command> getSerializationCommands(Dictionary<String, String> @params) {
			return null;
		}

		public virtual List<Command> getSerializationQueries(Dictionary<String, String> @params) {
			return null;
		}

		public virtual ValueType GetFwInfo() {
			return fwInfo;
		}

		protected partial class FwRevCheck : CommandWithSimpleResult {
			private string expectedVersion;

			/// <summary>
			/// Reads the version (IDS) of the unit addressed by prepend.
			/// </summary>
			public FwRevCheck(string expectedVersion, string prepend) {
				this.expectedVersion = expectedVersion;
				this.@base = prepend + "IDS";
				this.description = "Checking firmware version...";
			}

			public override string result() {
				String retval = resultstr;
				if (expectedVersion != null && !retval.EndsWith(expectedVersion)) {
					// firmware version not correct
					retval = null;
				}
				return retval;
			}
		}

		protected class DictUpdaterCommand : Command {
			protected Dictionary<String, String> dict;
			protected String name;
			protected String cmd;
			protected String description;
			protected Int32 delay;

			public DictUpdaterCommand(Dictionary<String, String> dict, String name, String cmd, String description) {
				this.dict = dict;
				this.name = name;
				this.cmd = cmd;
				this.description = description;
			}

			public override string setter() {
				return null;
			}

			public override string getter() {
				return cmd + "?";
			}

			public override string userDescription() {
				return description;
			}

			/// <summary>
			/// A reply that begins with cmd has the rest stored under name, overwriting any earlier
			/// value: cmd ABC and reply ABC42 store 42. Any other reply asks for a retry.
			/// </summary>
			public override Command.Result isRespOk(string response) {
				if (response.StartsWith(cmd)) {
					dict[this.name] = response.Substring(this.cmd.Length);
					return Result.OK;
				}
				return Result.RETRY;
			}
		}
	};
}
