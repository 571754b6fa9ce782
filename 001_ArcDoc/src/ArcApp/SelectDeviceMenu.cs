/*
 * A modal dialog that lists the devices from DeviceList.GetDevices, preselects the first and
 * returns the highlighted one through Device; OK and Cancel close it with their DialogResult, as
 * do Enter and Escape.
 */
using System;
using System.Windows.Forms;
using DeviceComm;

namespace ArcApp
{
    /// <summary>Lists the devices that can be talked to; Device is the one chosen, or null.</summary>
    public class SelectDeviceMenu : Form
    {
        private readonly ListBox list = new ListBox();
        private readonly Button ok = new Button();
        private readonly Button cancel = new Button();

        public SelectDeviceMenu()
        {
            Text = "Select a device";
            ClientSize = new System.Drawing.Size(320, 240);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            list.SetBounds(10, 10, 300, 180);
            list.Name = "devices";
            // The list is filled once, when the dialog is built, so devices that appear later are
            // not shown.
            foreach (IDevice d in DeviceList.GetDevices())
                list.Items.Add(new Entry(d));
            // With at least one device, Device is non-null on OK; with none, it stays null.
            if (list.Items.Count > 0)
                list.SelectedIndex = 0;
            ok.Text = "OK";
            // A button's DialogResult closes the modal dialog on click, so no handlers are needed.
            ok.DialogResult = DialogResult.OK;
            ok.SetBounds(150, 200, 75, 28);
            cancel.Text = "Cancel";
            cancel.DialogResult = DialogResult.Cancel;
            cancel.SetBounds(235, 200, 75, 28);
            Controls.AddRange(new Control[] { list, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public IDevice Device
        {
            get
            {
                // When nothing is selected, SelectedItem is null, so the cast gives null and
                // Device returns null.
                Entry e = list.SelectedItem as Entry;
                return e == null ? null : e.device;
            }
        }

        private class Entry
        {
            public readonly IDevice device;

            public Entry(IDevice device)
            {
                this.device = device;
            }

            public override string ToString()
            {
                // The ListBox shows each entry by its ToString.
                return string.Format("{0} ({1})", device.Name, device.Model);
            }
        }
    }
}
