using System;
using System.Collections.Generic;
using System.IO;

namespace ProcessorLib
{
    /// <summary>
    /// The processor implementations of this class handle and report the parameters of the firmware they can handle
    /// and provide the CLI with the ability to serialize data.
    /// </summary>
    public interface ProcessorFirmware
    {
        // return the firmware info (a boxed FwInfo) that this processor supports 
        ValueType GetFwInfo();
        
        // this is executed first with the firmware of filename. The number of bytes/chars read off may vary with the
        // sniped tested by IsSignatureValid (in MainForm.cs).
        List<Command> getUpdateCommands(BinaryReader firmwareStream, string filename);
        
        // once or multiple times, executed after the update is complete.  Called in succession until either it fails
        // or it succeeds or has gone too many times, as implemented in the CLI.
        List<CommandWithResult> getFwVersion();

        // this is executed once a validated eqdata has been constructed.
        // @brief the processor tells the CLI what to do with the eq data that has been constructed for it.
        List<Command> getSerializationCommands(Dictionary<string, string> @params);

        // this is executed after the 0 responses are collected to confirm that the commands have taken hold.
        List<Command> getSerializationQueries(Dictionary<string, string> @params);

        /// <summary>
        /// Firmware file name paired with its info file name; GetFwInfo returns it boxed as
        /// ValueType, so callers have to unbox it to FwInfo.
        /// </summary>
        public struct FwInfo
        {
            public string fwfile;
            public string infoFile;
            public FwInfo(string fwfile, string infoFile)
            {
                this.fwfile = fwfile;
                this.infoFile = infoFile;
            }
        }
    }
    
}
