using System;

namespace ProcessorLib
{
    /// <summary>
    /// The command that stamps an ARC upload with the time it was made; the coefficient formatters
    /// send it before the ARC name.
    /// </summary>
    static class UploadTimeCommand
    {
        public static Command FormUploadTimeCommand(DateTime time)
        {
            return new CommandHelper(FormatHelper.Format("ARCTIM{0:yyyyMMddHHmmss}", time), "ARCTIM?",
                FormatHelper.Format("Setting the upload time to {0:yyyy-MM-dd HH:mm:ss}", time));
        }
    }
}

namespace MrxX10
{
    partial class MrxX10CoeffUploadFormater
    {
        private static ProcessorLib.Command FormUploadTimeCommand(DateTime time)
        {
            return ProcessorLib.UploadTimeCommand.FormUploadTimeCommand(time);
        }
    }
}
