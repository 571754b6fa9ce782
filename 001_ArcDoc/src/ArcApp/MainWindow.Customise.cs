namespace ArcApp
{
    using System;
    using System.Windows.Forms;

    public partial class MainWindow
    {
        private ToolStripMenuItem customiseItem;

        /// <summary>
        /// Customises the targets (the model's automatic values in the automatic mode) and shows
        /// the regenerated ones.
        /// </summary>
        private void customise_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.controller.CustomizeTargets(this, this.autoMode))
                    this.ShowCurves();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Module1.ProductName(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        private void fileMenu_DropDownOpening(object sender, EventArgs e)
        {
            this.customiseItem.Enabled = this.controller.Document.HasValidMeasurements();
        }
    }
}
