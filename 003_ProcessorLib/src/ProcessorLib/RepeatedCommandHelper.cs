/*
 * Checks a response against the set string, returning OK on a match and RETRY otherwise, and
 * pauses for the inherited delay before either answer.
 */
using System;
using System.Threading;
using static ProcessorLib.Command;

namespace ProcessorLib
{
    class RepeatedCommandHelper : CommandHelper
    {
        public RepeatedCommandHelper(String set, String get, String description) : base(set, get, description)
        {
        }
        public RepeatedCommandHelper(String set, String get, String description, int delay) : base(set, get, description, delay)
        {
        }
        override public Result isRespOk(String response)
        {
            // The comparison is ordinal and case-sensitive, so a null response or trailing
            // whitespace gives RETRY.
            Result result = @set.Equals(response) ? Result.OK : Result.RETRY;
            Thread.Sleep(delay);
            return result;
        }
    }
}
