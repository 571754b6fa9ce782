/*
 * Reads a switch position with "LSR?" and turns the reply into the left and right flags of the
 * shared pre-measurement info object. The setter is null, so the command only reads device state
 * and changes nothing on the device.
 */
using System;
using CGraph;

namespace ProcessorLib
{
    class CheckLSRSwitchCommand : Command
    {
        private UniFiBasePreMeasurementInfo info;

        public CheckLSRSwitchCommand(UniFiBasePreMeasurementInfo info)
        {
            this.info = info;
        }

        public override string setter()
        {
            return null;
        }

        public override string getter()
        {
            return "LSR?";
        }

        public override Command.Result isRespOk(string response)
        {
            // "LSR0" and "LSR3" both select both sides, "LSR1" selects left only and "LSR2" right
            // only. Any other reply leaves both flags as they were and asks for a retry.
            if (response.Equals("LSR0") || response.Equals("LSR3"))
            {
                info.left = true;
                info.right = true;
            }
            else if (response.Equals("LSR1"))
            {
                info.left = true;
                info.right = false;
            }
            else if (response.Equals("LSR2"))
            {
                info.left = false;
                info.right = true;
            }
            else
                return Command.Result.RETRY;
            return Command.Result.OK;
        }

        public override string userDescription()
        {
            return "check switch position...";
        }
    }
}
