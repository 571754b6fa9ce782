using System;

namespace ProcessorLib
{
    /// <summary>
    /// This is a variant of CommandHelper. The sole purpose of an instance of this class is to extract one
    ///  result part from a mulit-part serial query string.
    /// </summary>
    public abstract class CommandWithResult : Command
    {
        /// <summary>
        /// This command is query-only, so there is never anything to set.
        /// </summary>
        public override String setter()
        {
            return null;
        }

        /// <summary>
        /// Implement this function to extract from its arguments the value that you would like to get.
        /// </summary>
        /// <returns>The result that you are interested in.</returns>
        public abstract String result();
    }

}
