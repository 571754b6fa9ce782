namespace ArcApp
{
    using System;

    public partial class MainWindow
    {
        /// <summary>
        /// Opens the quick measurement window; connecting offers a firmware update when automatic
        /// updates are on.
        /// </summary>
        private void quickMeasurement_Click(object sender, EventArgs e)
        {
            using (QuickMeasurementWorker worker = new QuickMeasurementWorker(new CorrectionFileManager(), this.updateManager.AutoUpdatesEnabled))
            using (QuickMeasurementWindow window = new QuickMeasurementWindow(worker))
                window.ShowDialog(this);
        }
    }
}
