/*
 * Builds firmware commands for a woofer processor that may be a single unit or a pair, where the
 * second unit is addressed by prefixing commands with "F1". For a pair, update commands and
 * firmware version checks are built once per unit and then merged. The F1 unit's commands come
 * first, and the final command of each unit is held back until both units are programmed.
 * Serialization sets and reads a region lock through one PRUID0 command, whose reply must match an
 * expected string exactly.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ProcessorLib
{
    internal class EvroNiaProcessorFirmware : BaseProcessorFirmware
    {
        /// <summary>
        /// True when a second unit is present; it decides whether update commands and version
        /// checks are duplicated with the "F1" prefix.
        /// </summary>
        private bool pair;

        /// <summary>
        /// These woofers take no power commands.
        /// </summary>
        public EvroNiaProcessorFirmware(string name, uint prodCode, uint packageVer, string packageName, bool pair)
            : base(name, prodCode, packageVer, packageName, null, null)
        {
            this.pair = pair;
        }

        public override List<Command> getSerializationCommands(Dictionary<string, string> @params)
        {
            List<Command> cmds = new List<Command>();

            // The set string is "PRUID0" followed by the "60Hz" and "UL" values, while the
            // expected reply is "PRUID0" plus only the "UL" value. A missing key throws
            // KeyNotFoundException from the dictionary indexer.
            cmds.Add(new RegionChecker(FormatHelper.Format("PRUID0{0}", @params["60Hz"] + @params["UL"]), "PRUID0?", "set 60 Hz lock",
                                                  "PRUID0" + @params["UL"]));
            return cmds;
        }

        public override List<Command> getSerializationQueries(Dictionary<string, string> @params)
        {
            List<Command> cmds = new List<Command>();

            cmds.Add(new DictUpdaterCommand(@params, "60Hz", "PRUID0", "get 60 Hz lock state"));

            return cmds;
        }

        public override List<Command> getUpdateCommands(BinaryReader firmwareStream, string filename)
        {

            if(pair)
            {
                var rv = new List<Command>();
                var firstSet = getUpdateCommandsInternal(firmwareStream, filename, "");
                // Rewinding makes the F1 pass read the firmware from the start, wherever the first
                // pass left the stream.
                firmwareStream.BaseStream.Seek(0, SeekOrigin.Begin);
                var secondSet = getUpdateCommandsInternal(firmwareStream, filename, "F1");
                // With a first set [A1..An] and an F1 set [B1..Bm], the result is B1..B(m-1),
                // A1..A(n-1), Bm, An. The last command of each unit therefore runs only after both
                // units are programmed.
                var saveCmd = secondSet[secondSet.Count - 1];
                secondSet.RemoveAt(secondSet.Count - 1);
                rv.AddRange(secondSet);
                rv.AddRange(firstSet);
                rv.Insert(rv.Count - 1, saveCmd);
                return rv;
            }
            else
            {
                return getUpdateCommandsInternal(firmwareStream, filename, "");
            }
        }


        public override List<CommandWithResult> getFwVersion()
        {
            List<CommandWithResult> rv = new List<CommandWithResult>();
            if (pair)
            {
                // The same F1 check instance goes into the returned list and into the comparison
                // list, so its reply is later compared with the unprefixed unit's reply.
                FwRevCheck rightfwVersionCmd = new FwRevCheck(expectedVersion, "F1");
                var cmds = new List<CommandWithResult>();
                cmds.Add(rightfwVersionCmd);
                rv.Add(rightfwVersionCmd);
                rv.Add(new AdvancedFwRevCheck(expectedVersion, "", cmds));
            }
            else
            {
                rv.Add(new FwRevCheck(expectedVersion, ""));
            }
            return rv;

        }


        private class AdvancedFwRevCheck : FwRevCheck
        {
            private List<CommandWithResult> checkfirst;

            public AdvancedFwRevCheck(string expectedVersion, string prepend, List<CommandWithResult> checkfirst)
                    : base(expectedVersion, prepend)
            {
                this.checkfirst = checkfirst;
            }

            /// <summary>
            /// Returns the unprefixed unit's version only when every listed check gave either
            /// nothing or the same string; any mismatch yields null. Example: with a base result of
            /// "1.2", a listed reply of "" or "1.2" gives "1.2", while "1.1" gives null.
            /// </summary>
            public override string result()
            {
                string rv = base.result();
                foreach (CommandWithResult item in this.checkfirst)
                {
                    string cmdResult = item.result();
                    if ((!string.IsNullOrEmpty(cmdResult)) &&
                            (!cmdResult.Equals(rv))) return null;
                }

                return rv;
            }
        }

        private class RegionChecker : CommandHelper
        {
            private string expectedResult;

            public RegionChecker(string set, string get, string description, string expectedResult)
                    : base(set, get, description)
            {
                this.expectedResult = expectedResult;
            }

            /// <summary>
            /// The reply must equal the expected string exactly, as an ordinal, case-sensitive
            /// comparison; any other reply fails.
            /// </summary>
            public override Command.Result isRespOk(string response)
            {
                if (!response.Equals(this.expectedResult))
                {
                    return Command.Result.FAIL;
                }
                return Command.Result.OK;
            }
        }

    }
}
