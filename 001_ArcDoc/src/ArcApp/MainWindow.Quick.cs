namespace ArcApp
{
    using System;

    public partial class MainWindow
    {
        /// <summary>
        /// Opens the quick measurement window (no automatic firmware update on connecting).
        /// </summary>
        private void quickMeasurement_Click(object sender, EventArgs e)
        {
            using (QuickMeasurementWorker worker = new QuickMeasurementWorker(new CorrectionFileManager(), false))
            using (QuickMeasurementWindow window = new QuickMeasurementWindow(worker))
                window.ShowDialog(this);
        }
    }
}
