namespace BitLockerPinSetter
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;
    using System.Management;
    using System.Reflection;
    using System.Resources;
    using System.Runtime.ExceptionServices;
    using System.Security;
    using System.Threading;
    using System.Windows.Forms;

    public partial class USBForm : Form, ISecureInput
    {
        private SecureString Path;
        private unsafe uint* DrvInfo;
        private bool AskAgain;
        private bool RequireInput;
        private bool WasShown;
        private string SelectedPath;
        private ManagementEventWatcher eventWatcherVolume;
        private ColumnHeader columnHeaderType;
        private ColumnHeader columnHeaderSize;
        private ColumnHeader columnHeaderVolume;
        private ColumnHeader columnHeaderDrive;
        private Label SelectLocationLabel;
        private ListView listViewDrives;
        private ImageList imageListDrives;
        private ImageList imageListDialog;
        private FlowLayoutPanel flowLayoutPanel;
        private FlowLayoutPanel buttonPanel;
        private Label EncryptionLabel;
        private Label EncryptionParagraphInfoLabel;
        private Label EncryptionListInfoLabel;
        private Button OkButton;
        private Button RefreshButton;
        private Button PostponeButton;
        private FlowLayoutPanel OuterFlowLayoutPanel;
        private PictureBox InfoIcon;
        private Label InfoLabel;
        private FlowLayoutPanel InfoPanelBorder;
        private Panel InfoPanel;
        private IContainer components;

        public unsafe USBForm(uint* drvInfo, string drives, int idLang, DialogFlavor.Enum dialogFlavor, bool askAgain, bool rebootNeeded, bool requireInput)
        {
            DrvInfo = drvInfo;
            AskAgain = askAgain;
            RequireInput = requireInput;
            bool initialized = false;
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo(idLang);
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(idLang);
                InitializeComponent();
                WasShown = false;
                Assembly assembly = Assembly.GetExecutingAssembly();
                ResourceManager messages = new ResourceManager("BitLockerPinSetter.Messages", assembly);
                if (AskAgain)
                {
                    InfoPanel.Visible = true;
                    InfoPanelBorder.Visible = true;
                }
                if (RequireInput)
                {
                    InfoPanel.Visible = true;
                    InfoPanelBorder.Visible = true;
                    InfoLabel.Text = messages.GetString("NoLongerAccessibleStartupKey");
                    PostponeButton.Visible = false;
                    PostponeButton.Enabled = false;
                }
                EncryptionLabel.Text = messages.GetString("DriveEncryptionText");
                int flavor = (int)dialogFlavor;
                if (flavor != 0 && (flavor & 1) == 1)
                {
                    EncryptionListInfoLabel.Visible = false;
                    EncryptionLabel.Text = messages.GetString("ModifyToStartupKey");
                }
                if ((DialogFlavor.Enum)2 == dialogFlavor)
                {
                    EncryptionListInfoLabel.Visible = false;
                    EncryptionParagraphInfoLabel.Visible = false;
                    EncryptionLabel.Text = messages.GetString("ModifyToResetStartupKeyManual");
                    InfoLabel.Visible = false;
                    InfoPanel.Visible = false;
                    PostponeButton.Visible = true;
                    PostponeButton.Enabled = true;
                    RequireInput = false;
                }
                else if ((DialogFlavor.Enum)3 == dialogFlavor)
                {
                    EncryptionListInfoLabel.Visible = false;
                    EncryptionParagraphInfoLabel.Visible = false;
                    EncryptionLabel.Text = messages.GetString("ModifyToResetStartupKey");
                    InfoLabel.Visible = true;
                    InfoLabel.Text = messages.GetString("NoLongerAccessibleStartupKey");
                    InfoPanel.Visible = true;
                    InfoIcon.Visible = true;
                    PostponeButton.Visible = true;
                    PostponeButton.Enabled = true;
                    RequireInput = false;
                }
                EncryptionLabel.Text = string.Format(EncryptionLabel.Text, drives);
                if (rebootNeeded)
                {
                    EncryptionParagraphInfoLabel.Visible = true;
                    OkButton.Text = messages.GetString("SaveAndRestart");
                }
                else
                {
                    EncryptionListInfoLabel.Text = messages.GetString("EncryptionInfoList");
                    EncryptionParagraphInfoLabel.Visible = false;
                    EncryptionParagraphInfoLabel.Height = 0;
                    EncryptionParagraphInfoLabel.Width = 0;
                    OkButton.Text = messages.GetString("Save");
                }
                listViewDrives.Groups[0].Header = messages.GetString("ValidTarget");
                listViewDrives.Groups[1].Header = messages.GetString("InvalidTarget");
                eventWatcherVolume = new ManagementEventWatcher("SELECT * FROM Win32_VolumeChangeEvent");
                eventWatcherVolume.EventArrived += watcher_VolumeArrived;
                eventWatcherVolume.Start();
                Refresh_Click(null, null);
                initialized = true;
            }
            finally
            {
                if (!initialized)
                {
                    base.Dispose(true);
                }
            }
        }

        public virtual SecureString GetSecureInput()
        {
            SecureString secureString = new SecureString();
            string text = SelectedPath;
            for (int i = 0; i < text.Length; i++)
            {
                secureString.AppendChar((char)(sbyte)text[i]);
            }
            return secureString;
        }

        private void Cleanup()
        {
            if (eventWatcherVolume != null)
            {
                eventWatcherVolume.Stop();
                eventWatcherVolume.Dispose();
            }
            if (components != null)
            {
                components.Dispose();
            }
        }

        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(USBForm));
            OkButton = new Button();
            columnHeaderType = new ColumnHeader();
            columnHeaderSize = new ColumnHeader();
            imageListDrives = new ImageList(components);
            columnHeaderVolume = new ColumnHeader();
            columnHeaderDrive = new ColumnHeader();
            RefreshButton = new Button();
            listViewDrives = new ListView();
            SelectLocationLabel = new Label();
            imageListDialog = new ImageList(components);
            EncryptionLabel = new Label();
            flowLayoutPanel = new FlowLayoutPanel();
            EncryptionListInfoLabel = new Label();
            EncryptionParagraphInfoLabel = new Label();
            buttonPanel = new FlowLayoutPanel();
            PostponeButton = new Button();
            OuterFlowLayoutPanel = new FlowLayoutPanel();
            InfoPanel = new Panel();
            InfoIcon = new PictureBox();
            InfoLabel = new Label();
            InfoPanelBorder = new FlowLayoutPanel();
            flowLayoutPanel.SuspendLayout();
            buttonPanel.SuspendLayout();
            OuterFlowLayoutPanel.SuspendLayout();
            InfoPanel.SuspendLayout();
            ((ISupportInitialize)InfoIcon).BeginInit();
            SuspendLayout();
            resources.ApplyResources(OkButton, "OkButton");
            OkButton.Name = "OkButton";
            OkButton.UseVisualStyleBackColor = true;
            OkButton.Click += Okbutton_Click;
            resources.ApplyResources(columnHeaderType, "columnHeaderType");
            resources.ApplyResources(columnHeaderSize, "columnHeaderSize");
            imageListDrives.ImageStream = (ImageListStreamer)resources.GetObject("imageListDrives.ImageStream");
            imageListDrives.TransparentColor = Color.Transparent;
            imageListDrives.Images.SetKeyName(0, "Unknown");
            imageListDrives.Images.SetKeyName(1, "Remote");
            imageListDrives.Images.SetKeyName(2, "Cdrom");
            imageListDrives.Images.SetKeyName(3, "Ramdisk");
            imageListDrives.Images.SetKeyName(4, "Fixed");
            imageListDrives.Images.SetKeyName(5, "Floppy");
            imageListDrives.Images.SetKeyName(6, "Encrypt");
            resources.ApplyResources(columnHeaderVolume, "columnHeaderVolume");
            resources.ApplyResources(columnHeaderDrive, "columnHeaderDrive");
            resources.ApplyResources(RefreshButton, "RefreshButton");
            RefreshButton.Name = "RefreshButton";
            RefreshButton.UseVisualStyleBackColor = true;
            RefreshButton.Click += Refresh_Click;
            listViewDrives.Columns.AddRange(new ColumnHeader[4]
            {
                columnHeaderDrive,
                columnHeaderVolume,
                columnHeaderType,
                columnHeaderSize
            });
            resources.ApplyResources(listViewDrives, "listViewDrives");
            listViewDrives.FullRowSelect = true;
            listViewDrives.Groups.AddRange(new ListViewGroup[2]
            {
                (ListViewGroup)resources.GetObject("listViewDrives.Groups"),
                (ListViewGroup)resources.GetObject("listViewDrives.Groups1")
            });
            listViewDrives.HeaderStyle = ColumnHeaderStyle.None;
            listViewDrives.HideSelection = false;
            listViewDrives.MultiSelect = false;
            listViewDrives.Name = "listViewDrives";
            listViewDrives.ShowItemToolTips = true;
            listViewDrives.SmallImageList = imageListDrives;
            listViewDrives.UseCompatibleStateImageBehavior = false;
            listViewDrives.View = View.Details;
            listViewDrives.SelectedIndexChanged += PathText_Changed;
            resources.ApplyResources(SelectLocationLabel, "SelectLocationLabel");
            SelectLocationLabel.Name = "SelectLocationLabel";
            imageListDialog.ImageStream = (ImageListStreamer)resources.GetObject("imageListDialog.ImageStream");
            imageListDialog.TransparentColor = Color.Transparent;
            imageListDialog.Images.SetKeyName(0, "RefreshDoc");
            resources.ApplyResources(EncryptionLabel, "EncryptionLabel");
            EncryptionLabel.Name = "EncryptionLabel";
            resources.ApplyResources(flowLayoutPanel, "flowLayoutPanel");
            flowLayoutPanel.Controls.Add(EncryptionLabel);
            flowLayoutPanel.Controls.Add(EncryptionListInfoLabel);
            flowLayoutPanel.Controls.Add(EncryptionParagraphInfoLabel);
            flowLayoutPanel.Controls.Add(SelectLocationLabel);
            flowLayoutPanel.Name = "flowLayoutPanel";
            resources.ApplyResources(EncryptionListInfoLabel, "EncryptionListInfoLabel");
            EncryptionListInfoLabel.Name = "EncryptionListInfoLabel";
            resources.ApplyResources(EncryptionParagraphInfoLabel, "EncryptionParagraphInfoLabel");
            EncryptionParagraphInfoLabel.Name = "EncryptionParagraphInfoLabel";
            resources.ApplyResources(buttonPanel, "buttonPanel");
            buttonPanel.Controls.Add(OkButton);
            buttonPanel.Controls.Add(PostponeButton);
            buttonPanel.Controls.Add(RefreshButton);
            buttonPanel.Name = "buttonPanel";
            resources.ApplyResources(PostponeButton, "PostponeButton");
            PostponeButton.DialogResult = DialogResult.Cancel;
            PostponeButton.Name = "PostponeButton";
            PostponeButton.UseVisualStyleBackColor = true;
            PostponeButton.Click += postponeButton_Click;
            resources.ApplyResources(OuterFlowLayoutPanel, "OuterFlowLayoutPanel");
            OuterFlowLayoutPanel.Controls.Add(InfoPanel);
            OuterFlowLayoutPanel.Controls.Add(InfoPanelBorder);
            OuterFlowLayoutPanel.Controls.Add(flowLayoutPanel);
            OuterFlowLayoutPanel.Controls.Add(listViewDrives);
            OuterFlowLayoutPanel.Controls.Add(buttonPanel);
            OuterFlowLayoutPanel.Name = "OuterFlowLayoutPanel";
            resources.ApplyResources(InfoPanel, "InfoPanel");
            InfoPanel.BackColor = SystemColors.Info;
            InfoPanel.Controls.Add(InfoIcon);
            InfoPanel.Controls.Add(InfoLabel);
            InfoPanel.Name = "InfoPanel";
            resources.ApplyResources(InfoIcon, "InfoIcon");
            InfoIcon.Name = "InfoIcon";
            InfoIcon.TabStop = false;
            resources.ApplyResources(InfoLabel, "InfoLabel");
            InfoLabel.Name = "InfoLabel";
            InfoPanelBorder.BackColor = SystemColors.ActiveBorder;
            resources.ApplyResources(InfoPanelBorder, "InfoPanelBorder");
            InfoPanelBorder.Name = "InfoPanelBorder";
            this.AcceptButton = OkButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = PostponeButton;
            this.Controls.Add(OuterFlowLayoutPanel);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "USBForm";
            this.Activated += USBForm_Activated;
            FormClosing += USBForm_FormClosing;
            HelpRequested += USBForm_HelpRequested;
            flowLayoutPanel.ResumeLayout(false);
            flowLayoutPanel.PerformLayout();
            buttonPanel.ResumeLayout(false);
            buttonPanel.PerformLayout();
            OuterFlowLayoutPanel.ResumeLayout(false);
            OuterFlowLayoutPanel.PerformLayout();
            InfoPanel.ResumeLayout(false);
            ((ISupportInitialize)InfoIcon).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        private void Okbutton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private void PathText_Changed(object sender, EventArgs e)
        {
            OkButton.Enabled = false;
            SelectedPath = "";
            if (listViewDrives.SelectedItems.Count == 1 && listViewDrives.SelectedItems[0].Group != null && listViewDrives.SelectedItems[0].Group.Name == "listViewGroupValid")
            {
                OkButton.Enabled = true;
                SelectedPath = listViewDrives.SelectedItems[0].Name;
            }
        }

        private void watcher_VolumeArrived(object sender, EventArrivedEventArgs e)
        {
            Refresh_Click(null, null);
        }

        private void postponeButton_Click(object sender, EventArgs e)
        {
            if (!RequireInput)
            {
                DialogResult = DialogResult.Cancel;
                Close();
            }
        }

        private void USBForm_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            if (ShowHelp.Show(this, "BitLockerSaveStartupKey"))
            {
                hlpevent.Handled = true;
            }
        }

        private void USBForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (RequireInput && DialogResult == DialogResult.None)
            {
                e.Cancel = true;
            }
        }

        private void USBForm_Activated(object sender, EventArgs e)
        {
            if (!WasShown)
            {
                WasShown = true;
                Point position = new Point(Left + 1, Top + 1);
                Cursor.Position = position;
                Module1.mouse_event(2u, 0u, 0u, 0u, 0u);
                Module1.mouse_event(4u, 0u, 0u, 0u, 0u);
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    Cleanup();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
