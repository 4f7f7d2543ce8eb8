namespace BitLockerPinSetter
{
    using System;
    using System.IO;
    using System.Windows.Forms;

    /*
     * The drive list of the startup-key screen. Refresh (also run when the form opens and when a
     * volume arrives) lists the drives present, each with the image of its drive type. A drive that
     * is ready, removable or fixed (USB disks report as fixed) and not the system drive is a valid
     * target; the item's name is the drive's path, which PathText_Changed hands on.
     */
    public partial class USBForm
    {
        private static readonly string[] DriveImageKeys = { "Unknown", "Unknown", "Floppy", "Fixed", "Remote", "Cdrom", "Ramdisk" };

        private void Refresh_Click(object sender, EventArgs e)
        {
            string systemRoot = System.IO.Path.GetPathRoot(typeof(object).Assembly.Location);
            listViewDrives.BeginUpdate();
            listViewDrives.Items.Clear();
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                bool ready = drive.IsReady;
                bool valid = ready && (drive.DriveType == DriveType.Removable || drive.DriveType == DriveType.Fixed)
                    && !string.Equals(drive.Name, systemRoot, StringComparison.OrdinalIgnoreCase);
                ListViewItem item = new ListViewItem(new string[]
                {
                    drive.Name,
                    ready ? drive.VolumeLabel : "",
                    drive.DriveType.ToString(),
                    ready ? (drive.TotalSize >> 20) + " MB" : ""
                }, DriveImageKeys[(int)drive.DriveType]);
                item.Name = drive.Name;
                item.Group = listViewDrives.Groups[valid ? 0 : 1];
                listViewDrives.Items.Add(item);
            }
            listViewDrives.EndUpdate();
            PathText_Changed(null, null);
        }
    }
}
