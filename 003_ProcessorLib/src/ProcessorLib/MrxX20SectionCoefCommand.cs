/*
 * A set-only command: it sends its stored set string, has no query and no progress text, and
 * reports FAIL for any response it is asked to check.
 */
namespace ProcessorLib
{
	class MrxX20SectionCoefCommand : Command
	{
		private string set;
		public MrxX20SectionCoefCommand (string set, string description)
		{
			this.set = set;
		}

		public MrxX20SectionCoefCommand (string set) : this(set, null)
		{
		}
		
		public override string setter ()
		{
			return set;
		}

        public override string getter()
        {
            return null;
        }

        public override string userDescription()
        {
            return null;
        }

        public override Result isRespOk(string response)
        {
            return Result.FAIL;
        }
	}
}
