/*
 * Builds the ARCRLV? query. When a reply starts with ARCRLV, the rest of the reply becomes the
 * result; any other reply asks for a retry.
 */
namespace MrxX10
{
	class GetRefLevelCommand : ProcessorLib.CommandWithResult
	{
		string @base;
		string resultstr, description;
		public GetRefLevelCommand()
		{
			@base = "ARCRLV";
			description = "Reading the reference level";
		}
		/// <summary>
		/// Returns null because this command only reads.
		/// </summary>
		public override string setter() { return null; }
		public override string getter() { return @base + "?"; }
		public override ProcessorLib.Command.Result isRespOk(string response)
		{
			if(response.StartsWith(@base))
			{
				resultstr = response.Substring(@base.Length, response.Length - @base.Length);
				return ProcessorLib.Command.Result.OK;
			}
			return ProcessorLib.Command.Result.RETRY;
		}
		public override string userDescription() { return description; }
		public override string result() { return resultstr; }
	};
}
