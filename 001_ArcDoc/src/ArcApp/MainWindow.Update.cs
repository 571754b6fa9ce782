/*
 * Builds the Help menu's update item around one UpdateManager that the window owns. The item's
 * click runs the manager's next update step, and so does the window's Load when automatic updates
 * are on. Each completed step copies the manager's status into the item's text and its
 * AllowForceCheck into the item's Enabled. Closing the window disposes the manager.
 */
namespace ArcApp
{
    using System;
    using System.Windows.Forms;

    public partial class MainWindow
    {
        private UpdateManager updateManager;
        private ToolStripMenuItem updateItem;

        /// <summary>
        /// Help > Check for updates: its text is the update's status, and it checks by itself at
        /// start when automatic updates are on.
        /// </summary>
        private ToolStripMenuItem CreateUpdateItem()
        {
            this.updateManager = new UpdateManager();
            this.updateManager.ParentWindow = this;
            this.updateItem = new ToolStripMenuItem(this.updateManager.UpdateStatus, null, new EventHandler(this.update_Click));
            // Without this handler the item would keep the status text it was given when it was
            // created.
            this.updateManager.UpdateStepCompleted += new Controller.BackgroundWorkCompleted(this.update_StepCompleted);
            this.Load += delegate
            {
                if (this.updateManager.AutoUpdatesEnabled)
                    this.updateManager.doNextUpdateStep();
            };
            this.FormClosed += delegate { this.updateManager.Dispose(); };
            return this.updateItem;
        }

        private void update_Click(object sender, EventArgs e)
        {
            this.updateManager.doNextUpdateStep();
        }

        private void update_StepCompleted(bool success)
        {
            this.updateItem.Text = this.updateManager.UpdateStatus;
            this.updateItem.Enabled = this.updateManager.AllowForceCheck;
        }
    }
}
