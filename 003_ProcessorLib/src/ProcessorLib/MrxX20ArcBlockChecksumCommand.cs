/*
 * A query-only command: it sends a fixed get string and no set string, and it passes only when the
 * reply equals the expected text exactly. Progress text is shown only when requested.
 */
using System;

namespace ProcessorLib
{
	class MrxX20ArcBlockChecksumCommand : Command
	{
		private string get;
		private string expectedResponse;
		private bool displayVerifying;
		public MrxX20ArcBlockChecksumCommand(string get, string expectedResponse, bool displayVerifying)
		{
			this.get = get;
			this.expectedResponse = expectedResponse;
			this.displayVerifying = displayVerifying;
		}
		public override string setter ()
		{
            return null;
        }

        public override string getter()
        {
            return get;
        }

        public override string userDescription()
        {
            // Returning null gives no progress text for this step.
            if (displayVerifying)
                return("Verifying coefficients...");
            return (null);
        }

        public override Result isRespOk(string response)
        {
            return response.Equals(expectedResponse) ? Result.OK : Result.FAIL;
        }
    }
}
