namespace ArcApp
{
    using System;
    using System.Windows.Forms;

    using ProcessorLib;

    public partial class MainWindow
    {
        /// <summary>
        /// Measures the selected device; the new measurements become the document's, then its
        /// targets are customised and generated again and the graph shows them.
        /// </summary>
        private void measure_Click(object sender, EventArgs e)
        {
            string model = null;
            DeviceComm.IDevice dev = null;
            Processor proc = null;
            if (Module1.SelectDevice(this, ref proc, ref dev, ref model) != DialogResult.OK)
                return;
            MeasuringWorker worker = new MeasuringWorker(proc, dev);
            try
            {
                if (IWorkerWindow.Create(worker).RunModal(this) != DialogResult.OK)
                    return;
            }
            finally
            {
                dev.disconnect();
            }
            this.controller.AcceptMeasurements(worker.Results, proc, this);
            if (!this.controller.CustomizeTargets(this, this.autoMode))
                this.controller.Document.GenerateTargets();
            this.controller.Document.GenerateCorrection();
            this.UpdateView();
        }
    }
}
