namespace ArcApp
{
    using System;

    public partial class MainWindow
    {
        /// <summary>
        /// Device > Firmware Update: select a device and update its firmware.
        /// </summary>
        private void firmwareUpdate_Click(object sender, EventArgs e)
        {
            Module1.RunFirmwareUpdate(this);
        }
    }
}
