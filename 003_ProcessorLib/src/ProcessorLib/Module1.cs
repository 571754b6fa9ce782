using System;
using System.Runtime.InteropServices;

/// <summary>
/// The short names the formatters use for the checksum and a few shared commands.
/// </summary>
internal static class Module1
{
    /// <summary>
    /// Prepares the checksum table.
    /// </summary>
    internal static void InitChecksum()
    {
        ProcessorLib.CRC32Tables.init();
    }

    /// <summary>
    /// The starting value of a checksum.
    /// </summary>
    internal static uint StartChecksum()
    {
        return ProcessorLib.CRC32Tables.initialValue;
    }

    internal static uint UpdateChecksum(byte b, uint crc)
    {
        return ProcessorLib.CRC32Tables.calcNext(b, crc);
    }

    /// <summary>
    /// Feeds one 32-bit word, low byte first.
    /// </summary>
    internal static uint UpdateChecksumWord(uint value, uint crc)
    {
        crc = UpdateChecksum((byte)value, crc);
        crc = UpdateChecksum((byte)(value >> 8), crc);
        crc = UpdateChecksum((byte)(value >> 16), crc);
        return UpdateChecksum((byte)(value >> 24), crc);
    }

    /// <summary>
    /// The finished checksum.
    /// </summary>
    internal static uint FinishChecksum(uint crc)
    {
        return ProcessorLib.CRC32Tables.finish(crc);
    }

    internal static ProcessorLib.Command MakeBackAmpSelectionCommand(MrxX10.BACK_AMP_SELECTION backAmpSelection)
    {
        return ProcessorHelpers.MakeBackAmpSelectionCommand(backAmpSelection);
    }

    /// <summary>
    /// Frees a native narrow-char buffer; null is ignored.
    /// </summary>
    internal static unsafe void FreeCharBuffer(sbyte* ptr)
    {
        if (ptr != null)
            Marshal.FreeHGlobal((IntPtr)ptr);
    }
}
