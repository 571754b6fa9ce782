/*
 * Asks the device whether a subwoofer is connected and stores the answer in the pre-measurement
 * info object handed to the constructor. It only queries: the setter is null, the getter sends
 * "SUB?", and isRespOk parses the reply.
 */
using System;
using CGraph;

namespace ProcessorLib
{
    class CheckIfSubConnectedCommand : Command
    {
        private UniFiBasePreMeasurementInfo info;

        public CheckIfSubConnectedCommand(UniFiBasePreMeasurementInfo info)
        {
            this.info = info;
        }

        public override string setter()
        {
            return null;
        }

        public override string getter()
        {
            return "SUB?";
        }

        /// <summary>
        /// "SUB1" and "SUB0" set the flag and return OK; any other reply leaves the flag unchanged
        /// and returns RETRY.
        /// </summary>
        public override Command.Result isRespOk(string response)
        {
            if (response.Equals("SUB1"))
                info.hasSubConnected = true;
            else if (response.Equals("SUB0"))
                info.hasSubConnected = false;
            else
                return Command.Result.RETRY;
            return Command.Result.OK;
        }

        public override string userDescription()
        {
            return "check if subwoofer is connected...";
        }
    }
}
