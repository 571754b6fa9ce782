using System;
using System.Collections.Generic;

namespace ProcessorLib
{

	/// <summary>
	/// This class holds the commands that are shared by the processor firmware procedures.
	/// </summary>
	class StaticHelper
	{
		#region members, methods and classes

		#region private
		#endregion
		#region internal
		/// <summary>
		/// Writing CTRL0 releases exclusive control; CTRL? reads the state back to confirm it.
		/// </summary>
		public static CommandHelper ArcDis = new CommandHelper("CTRL0", "CTRL?", "Releasing exclusive control...");
		/// <summary>
		/// Acquires exclusive control before other commands are sent; the last argument is a delay
		/// of 1000.
		/// </summary>
		public static CommandHelper ArcEn = new CommandHelper("CTRL1", "CTRL?", "Acquiring exclusive control...", 1000);
		public static Command ArcProcessingDis = new PreDelayCommand(0, "ARCEN0", "ARCEN?", "ARC0", "Preparing for measurement...");
		/// <summary>
		/// Repeated so that a power change the unit misses on the first send is tried again.
		/// </summary>
		public static CommandHelper PwrOn = new RepeatedCommandHelper("Z1POW1", "Z1POW?", "Powering on...", 500);
		public static CommandHelper PwrOff = new RepeatedCommandHelper("Z1POW0", "Z1POW?", "Powering off...", 500);

		/// <summary>
		/// The checksum of the uploads, kept in CRC32Tables: its starting value, one byte fed in,
		/// and the finished value.
		/// </summary>
		public static uint CalculateCrc32()
		{
			return CRC32Tables.initialValue;
		}

		public static uint CalculateCrc32(byte b, uint crc)
		{
			return CRC32Tables.calcNext(b, crc);
		}

		public static uint FlipCrc(uint crc)
		{
			return CRC32Tables.finish(crc);
		}
		#endregion

		#endregion
	}

		/// <summary>
		/// This class implements the special procedure to set UniFi-specific UID's for the X20 processor.
		/// </summary>
	class UniFiProcessorFirmware : BaseProcessorFirmware
	{
		/// <summary>
		/// Models that take no power commands update without them.
		/// </summary>
		public UniFiProcessorFirmware(string name, uint prodCode, uint packageVer, string packageName, bool enableSystemPowerCommands)
			: base(name, prodCode, packageVer, packageName, enableSystemPowerCommands ? StaticHelper.PwrOn : null, enableSystemPowerCommands ? StaticHelper.PwrOff : null)
		{
		}

		/// <summary>
		/// Order matters: power off, write the four UIDs, commit them to flash with PRUID4, then
		/// power on and confirm with PRUID4? before a final power off. Each of SN, PF_WLAN, PF_LAN
		/// and MCU must be in params, or the indexer throws KeyNotFoundException.
		/// </summary>
		public override List<Command> getSerializationCommands(Dictionary<String, String> @params)
		{
			List<Command> commands = new List<Command>();
			// pwrOff and pwrOn may be null for this firmware; each is added only when present.
			Command pwrOffCommand = pwrOff;
			if (pwrOffCommand != null)
				commands.Add(pwrOffCommand);
			commands.Add(new CommandHelper(FormatHelper.Format("PRUID3{0}", @params["SN"]), "PRUID3?", "set Serial Number"));
			commands.Add(new CommandHelper(FormatHelper.Format("PRUID2{0}", @params["PF_WLAN"]), "PRUID2?", "set Playfi Wireless LAN MAC"));
			commands.Add(new CommandHelper(FormatHelper.Format("PRUID0{0}", @params["PF_LAN"]), "PRUID0?", "set Playfi Wireled LAN MAC"));
			commands.Add(new CommandHelper(FormatHelper.Format("PRUID1{0}", @params["MCU"]), "PRUID1?", "set MCU MAC"));
			// write the PRUIDs to static memory.
			commands.Add(new CommandHelper("PRUID4", null, "program UID's into ext flash"));
			Command pwrOnCommand = pwrOn;
			if (pwrOnCommand != null)
				commands.Add(pwrOnCommand);
			// Sent only after power on, and the expected reply is PRUID41, so a failed flash write
			// shows up here rather than at PRUID4.
			commands.Add(new PreDelayCommand(0, null, "PRUID4?", "PRUID41", "check if programming succeeded"));
			Command finalPwrOffCommand = pwrOff;
			if (finalPwrOffCommand != null)
				commands.Add(finalPwrOffCommand);
			return commands;
		}

		/// <summary>
		/// Each query writes its reply into params under the given key, so the same dictionary
		/// comes back holding the unit's current values.
		/// </summary>
		public override List<Command> getSerializationQueries(Dictionary<String, String> @params)
		{
			List<Command> commands = new List<Command>();
			commands.Add(new DictUpdaterCommand(@params, "SN", "PRUID3", "get Serial Number"));
			commands.Add(new DictUpdaterCommand(@params, "PF_WLAN", "PRUID2", "get Playfi Wireless LAN MAC"));
			commands.Add(new DictUpdaterCommand(@params, "PF_LAN", "PRUID0", "get Playfi Wireled LAN MAC"));
			commands.Add(new DictUpdaterCommand(@params, "MCU", "PRUID1", "get MCU MAC"));
			// MCU_VER has no matching setter, so it is read back but never written.
			commands.Add(new DictUpdaterCommand(@params, "MCU_VER", "IDS", "get MCU VERSION"));
			return commands;
		}
	}

}
