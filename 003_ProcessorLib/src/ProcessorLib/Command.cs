/*
 * Declares the abstract shapes a processor fills in. A Command supplies setter and getter text and
 * grades a response into a Result through isRespOk. MeasurementInfo bundles the start and stop
 * command lists with the position, speaker and profile for one measurement.
 */
using System.Collections.Generic;

namespace ProcessorLib
{
    public abstract class Command
    {
        public enum Result : int
        {
            FAIL = 0,
            RETRY,
            RESEND,
            OK
        }
        public abstract string setter();
        public abstract string getter();
        public abstract Result isRespOk(string response);
        public abstract string userDescription();
    }
    public abstract class MeasurementInfo
    {
        public abstract List<Command> getStart();
        public abstract List<Command> getStop();
        /// <summary>
        /// the 1-based listener position.
        /// </summary>
        public abstract uint getListenerPosition();
        public abstract Speaker getSpeaker();
        public abstract Profile getProfile();
    }
}
