/*
 * Extends CommandHelper so that a command also accepts one extra exact reply, which counts as OK
 * after sleeping for the inherited delay unless it is negative; any other reply goes to the base
 * check.
 */
using System;
using System.Threading;

namespace ProcessorLib
{
	class MrxX20AltResponseCommandHelper : CommandHelper
	{
		private string altAcceptedResponse;
		public MrxX20AltResponseCommandHelper (string set, string get, string description, string altAcceptedResponse) : base(set,get,description)
		{	
			this.altAcceptedResponse = altAcceptedResponse;
		}
		
		public override Result isRespOk (string response)
		{
			if (altAcceptedResponse.Equals(response)) {
				int sleepDuration = delay;
				if (sleepDuration >= 0) {
					Thread.Sleep (sleepDuration);
				}
				return Result.OK;
			}
			return base.isRespOk (response);
		}
	}
}
