/*
 * Uploads the document's EQ. The user picks a device, and the upload runs in a modal worker window
 * only when the document's model family contains the chosen processor. Once a device is selected,
 * the finally disconnects it whether the upload runs, is refused or throws.
 */
namespace ArcApp
{
    using System;
    using System.Windows.Forms;

    public partial class MainWindow
    {
        private ToolStripMenuItem uploadItem;

        /// <summary>
        /// Uploads the document's EQ to a device of the document's model family.
        /// </summary>
        private void upload_Click(object sender, EventArgs e)
        {
            ArcDocument doc = this.controller.Document;
            string model = null;
            DeviceComm.IDevice dev = null;
            ProcessorLib.Processor proc = null;
            if (Module1.SelectDevice(this, ref proc, ref dev, ref model) != DialogResult.OK)
                return;
            try
            {
                // A processor outside the family gets a message and no upload; the finally still
                // disconnects the device.
                if (!doc.Proc.getFamily().Contains(proc))
                {
                    MessageBox.Show(this, string.Format("The EQ of a {0} document can't be uploaded to the {1}", doc.Proc.Model, model), Module1.ProductName(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }
                IWorkerWindow.Create(new UploadWorker(proc, dev, doc)).RunModal(this);
            }
            finally
            {
                dev.disconnect();
            }
        }
    }
}
