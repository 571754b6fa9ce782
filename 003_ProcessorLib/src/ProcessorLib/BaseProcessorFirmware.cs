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
		protected string expectedVersion;
		protected Command pwrOn;
		protected Command pwrOff;
		private uint li = 128;

		/// <summary>
		/// Writes the word little-endian at offset and returns the offset just past the four bytes.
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
			// With no expected version set, FwRevCheck accepts any reply.
			this.expectedVersion = null;
			this.pwrOn = pwrOn;
			this.pwrOff = pwrOff;
		}

		public virtual List<Command> getUpdateCommands(BinaryReader firmwareStream, String filename) {
			return getUpdateCommandsInternal(firmwareStream, filename, "");
		}

		protected uint BytesPerLine {
			get { return li; }
			set { li = value; }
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
			public override string result() {
				String retval = resultstr;
				// A null result marks the version as rejected; the version is matched as a suffix
				// of the reply.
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
			/// On a reply that echoes cmd, the rest of the reply is stored under name; any other
			/// reply asks for a retry.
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
