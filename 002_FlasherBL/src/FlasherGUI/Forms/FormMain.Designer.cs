using System;
namespace FlasherGUI.Forms
{
    public partial class FormMain
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMain));
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.cbxReaderComPort = new System.Windows.Forms.ComboBox();
            this.cbxBaudrate = new System.Windows.Forms.ComboBox();
            this.cbxReaderUsbPort = new System.Windows.Forms.ComboBox();
            this.lblFtdiDriverMissing = new System.Windows.Forms.Label();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.tsbAbout = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbSettings = new System.Windows.Forms.ToolStripButton();
            this.tsbKeyStoreInfo = new System.Windows.Forms.ToolStripButton();
            this.tsbReaderInfo = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbShowLog = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbOpenFile = new System.Windows.Forms.ToolStripButton();
            this.tsddRecentFiles = new System.Windows.Forms.ToolStripDropDownButton();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.lblError = new System.Windows.Forms.Label();
            this.lblStatus = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.btnStart = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.pbxInfo = new System.Windows.Forms.PictureBox();
            this.lblCreationDate = new System.Windows.Forms.Label();
            this.lblFilename = new System.Windows.Forms.Label();
            this.lblDescription = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.gbxTargetReader = new System.Windows.Forms.GroupBox();
            this.pbxRdrInfo = new System.Windows.Forms.PictureBox();
            this.rbUseUsbPort = new System.Windows.Forms.RadioButton();
            this.rbUseComPort = new System.Windows.Forms.RadioButton();
            this.label5 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.lblUsbSpeed = new System.Windows.Forms.Label();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.toolTipFlasherFile = new System.Windows.Forms.ToolTip(this.components);
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.toolTipReader = new System.Windows.Forms.ToolTip(this.components);
            this.toolStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize) (this.pictureBox1)).BeginInit();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize) (this.pbxInfo)).BeginInit();
            this.gbxTargetReader.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize) (this.pbxRdrInfo)).BeginInit();
            this.SuspendLayout();
            // 
            // cbxReaderComPort
            // 
            this.cbxReaderComPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxReaderComPort.Location = new System.Drawing.Point(98, 23);
            this.cbxReaderComPort.MaxDropDownItems = 12;
            this.cbxReaderComPort.Name = "cbxReaderComPort";
            this.cbxReaderComPort.Size = new System.Drawing.Size(76, 21);
            this.cbxReaderComPort.TabIndex = 7;
            this.toolTip1.SetToolTip(this.cbxReaderComPort, "Select the serial COM port of the Target Reader.");
            this.cbxReaderComPort.DropDown += new System.EventHandler(this.cbxReaderComPort_DropDown);
            // 
            // cbxBaudrate
            // 
            this.cbxBaudrate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxBaudrate.Location = new System.Drawing.Point(98, 54);
            this.cbxBaudrate.Name = "cbxBaudrate";
            this.cbxBaudrate.Size = new System.Drawing.Size(76, 21);
            this.cbxBaudrate.TabIndex = 9;
            this.toolTip1.SetToolTip(this.cbxBaudrate, "Select the baud rate of the Target Reader.");
            // 
            // cbxReaderUsbPort
            // 
            this.cbxReaderUsbPort.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.cbxReaderUsbPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxReaderUsbPort.Location = new System.Drawing.Point(98, 23);
            this.cbxReaderUsbPort.MaxDropDownItems = 12;
            this.cbxReaderUsbPort.Name = "cbxReaderUsbPort";
            this.cbxReaderUsbPort.Size = new System.Drawing.Size(437, 21);
            this.cbxReaderUsbPort.TabIndex = 18;
            this.toolTip1.SetToolTip(this.cbxReaderUsbPort, "Select the USB port of the Target Reader.");
            this.cbxReaderUsbPort.DropDown += new System.EventHandler(this.cbxReaderUsbPort_DropDown);
            // 
            // lblFtdiDriverMissing
            // 
            this.lblFtdiDriverMissing.AutoEllipsis = true;
            this.lblFtdiDriverMissing.BackColor = System.Drawing.Color.Transparent;
            this.lblFtdiDriverMissing.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte) (0)));
            this.lblFtdiDriverMissing.ForeColor = System.Drawing.Color.Red;
            this.lblFtdiDriverMissing.Location = new System.Drawing.Point(200, -1);
            this.lblFtdiDriverMissing.Name = "lblFtdiDriverMissing";
            this.lblFtdiDriverMissing.Size = new System.Drawing.Size(23, 18);
            this.lblFtdiDriverMissing.TabIndex = 20;
            this.lblFtdiDriverMissing.Text = "(!)";
            this.toolTip1.SetToolTip(this.lblFtdiDriverMissing, "FTDI USB devices cannot be found due to missing FTDI driver.\r\nPlease install D2XX" +
                    " driver from https://ftdichip.com/drivers/d2xx-drivers/");
            this.lblFtdiDriverMissing.Visible = false;
            // 
            // toolStrip1
            // 
            this.toolStrip1.AutoSize = false;
            this.toolStrip1.BackColor = System.Drawing.Color.White;
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbAbout,
            this.toolStripSeparator4,
            this.tsbSettings,
            this.tsbReaderInfo,
            this.tsbKeyStoreInfo,
            this.toolStripSeparator1,
            this.tsbShowLog,
            this.toolStripSeparator2,
            this.tsbOpenFile,
            this.tsddRecentFiles});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Padding = new System.Windows.Forms.Padding(8, 0, 0, 0);
            this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStrip1.Size = new System.Drawing.Size(582, 43);
            this.toolStrip1.Stretch = true;
            this.toolStrip1.TabIndex = 12;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // tsbAbout
            // 
            this.tsbAbout.AutoSize = false;
            this.tsbAbout.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbAbout.Image = global::FlasherGUI.Properties.Resources.about;
            this.tsbAbout.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbAbout.Name = "tsbAbout";
            this.tsbAbout.Size = new System.Drawing.Size(35, 40);
            this.tsbAbout.Text = "About";
            this.tsbAbout.ToolTipText = "About ZENDENIX Flasher Pro";
            this.tsbAbout.Click += new System.EventHandler(this.AboutInfo_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 43);
            // 
            // tsbSettings
            // 
            this.tsbSettings.AutoSize = false;
            this.tsbSettings.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbSettings.Image = global::FlasherGUI.Properties.Resources.Settings;
            this.tsbSettings.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbSettings.Name = "tsbSettings";
            this.tsbSettings.Size = new System.Drawing.Size(35, 40);
            this.tsbSettings.ToolTipText = "Edit Settings";
            this.tsbSettings.Click += new System.EventHandler(this.tsbSettings_Click);
            // 
            // tsbKeyStoreInfo
            // 
            this.tsbKeyStoreInfo.AutoSize = false;
            this.tsbKeyStoreInfo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbKeyStoreInfo.Image = global::FlasherGUI.Properties.Resources.keys;
            this.tsbKeyStoreInfo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbKeyStoreInfo.Name = "tsbKeyStoreInfo";
            this.tsbKeyStoreInfo.Size = new System.Drawing.Size(35, 40);
            this.tsbKeyStoreInfo.ToolTipText = "Show and edit the user key store of target reader";
            this.tsbKeyStoreInfo.Click += new System.EventHandler(this.tsbKeyStoreInfo_Click);
            // 
            // tsbReaderInfo
            // 
            this.tsbReaderInfo.AutoSize = false;
            this.tsbReaderInfo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbReaderInfo.Image = global::FlasherGUI.Properties.Resources.info;
            this.tsbReaderInfo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbReaderInfo.Name = "tsbReaderInfo";
            this.tsbReaderInfo.Size = new System.Drawing.Size(35, 40);
            this.tsbReaderInfo.ToolTipText = "Show info about target reader";
            this.tsbReaderInfo.Click += new System.EventHandler(this.tsbReaderInfo_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 43);
            // 
            // tsbShowLog
            // 
            this.tsbShowLog.AutoSize = false;
            this.tsbShowLog.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbShowLog.Image = global::FlasherGUI.Properties.Resources.log;
            this.tsbShowLog.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbShowLog.Name = "tsbShowLog";
            this.tsbShowLog.Size = new System.Drawing.Size(35, 40);
            this.tsbShowLog.ToolTipText = "Show log file";
            this.tsbShowLog.Click += new System.EventHandler(this.tsbShowLog_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 43);
            // 
            // tsbOpenFile
            // 
            this.tsbOpenFile.AutoSize = false;
            this.tsbOpenFile.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbOpenFile.Image = ((System.Drawing.Image) (resources.GetObject("tsbOpenFile.Image")));
            this.tsbOpenFile.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbOpenFile.Name = "tsbOpenFile";
            this.tsbOpenFile.Size = new System.Drawing.Size(35, 40);
            this.tsbOpenFile.ToolTipText = "Open Flasher File";
            this.tsbOpenFile.Click += new System.EventHandler(this.btnOpenFile_Click);
            // 
            // tsddRecentFiles
            // 
            this.tsddRecentFiles.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.None;
            this.tsddRecentFiles.Image = ((System.Drawing.Image) (resources.GetObject("tsddRecentFiles.Image")));
            this.tsddRecentFiles.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsddRecentFiles.Name = "tsddRecentFiles";
            this.tsddRecentFiles.Size = new System.Drawing.Size(13, 40);
            this.tsddRecentFiles.ToolTipText = "Recent File List";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox1.BackColor = System.Drawing.Color.White;
            this.pictureBox1.Image = global::FlasherGUI.Properties.Resources.ZENDENIX_Logo1;
            this.pictureBox1.Location = new System.Drawing.Point(446, 6);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(132, 27);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox1.TabIndex = 6;
            this.pictureBox1.TabStop = false;
            // 
            // lblError
            // 
            this.lblError.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblError.AutoEllipsis = true;
            this.lblError.BackColor = System.Drawing.Color.Transparent;
            this.lblError.ForeColor = System.Drawing.Color.Red;
            this.lblError.Location = new System.Drawing.Point(13, 281);
            this.lblError.Name = "lblError";
            this.lblError.Size = new System.Drawing.Size(473, 15);
            this.lblError.TabIndex = 19;
            this.lblError.Text = "error message";
            // 
            // lblStatus
            // 
            this.lblStatus.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblStatus.AutoEllipsis = true;
            this.lblStatus.Location = new System.Drawing.Point(7, 256);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(483, 17);
            this.lblStatus.TabIndex = 17;
            this.lblStatus.Text = "status";
            // 
            // progressBar
            // 
            this.progressBar.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBar.Location = new System.Drawing.Point(8, 277);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(483, 23);
            this.progressBar.TabIndex = 18;
            // 
            // btnStart
            // 
            this.btnStart.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnStart.BackColor = System.Drawing.SystemColors.Control;
            this.btnStart.Location = new System.Drawing.Point(502, 277);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new System.Drawing.Size(73, 23);
            this.btnStart.TabIndex = 16;
            this.btnStart.Text = "Download";
            this.btnStart.UseVisualStyleBackColor = false;
            this.btnStart.Click += new System.EventHandler(this.btnDownload_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.pbxInfo);
            this.groupBox1.Controls.Add(this.lblCreationDate);
            this.groupBox1.Controls.Add(this.lblFilename);
            this.groupBox1.Controls.Add(this.lblDescription);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Location = new System.Drawing.Point(8, 52);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(2);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(2);
            this.groupBox1.Size = new System.Drawing.Size(567, 89);
            this.groupBox1.TabIndex = 20;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Flasher File";
            this.groupBox1.DragDrop += new System.Windows.Forms.DragEventHandler(this.flasherFile_DragDrop);
            this.groupBox1.DragEnter += new System.Windows.Forms.DragEventHandler(this.flasherFile_DragEnter);
            // 
            // pbxInfo
            // 
            this.pbxInfo.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.pbxInfo.Image = global::FlasherGUI.Properties.Resources.info_bw;
            this.pbxInfo.Location = new System.Drawing.Point(540, 59);
            this.pbxInfo.Margin = new System.Windows.Forms.Padding(2);
            this.pbxInfo.Name = "pbxInfo";
            this.pbxInfo.Size = new System.Drawing.Size(18, 20);
            this.pbxInfo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pbxInfo.TabIndex = 8;
            this.pbxInfo.TabStop = false;
            this.pbxInfo.Visible = false;
            // 
            // lblCreationDate
            // 
            this.lblCreationDate.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblCreationDate.Location = new System.Drawing.Point(98, 63);
            this.lblCreationDate.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblCreationDate.Name = "lblCreationDate";
            this.lblCreationDate.Size = new System.Drawing.Size(425, 14);
            this.lblCreationDate.TabIndex = 7;
            // 
            // lblFilename
            // 
            this.lblFilename.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblFilename.Location = new System.Drawing.Point(98, 43);
            this.lblFilename.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblFilename.Name = "lblFilename";
            this.lblFilename.Size = new System.Drawing.Size(457, 14);
            this.lblFilename.TabIndex = 6;
            this.lblFilename.MouseHover += new System.EventHandler(this.lblFilename_MouseHover);
            // 
            // lblDescription
            // 
            this.lblDescription.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblDescription.Location = new System.Drawing.Point(98, 24);
            this.lblDescription.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(457, 14);
            this.lblDescription.TabIndex = 5;
            this.lblDescription.MouseHover += new System.EventHandler(this.lblDescription_MouseHover);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(8, 63);
            this.label4.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(72, 13);
            this.label4.TabIndex = 2;
            this.label4.Text = "Creation Date";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(8, 43);
            this.label3.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(49, 13);
            this.label3.TabIndex = 1;
            this.label3.Text = "Filename";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(8, 24);
            this.label1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(60, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Description";
            // 
            // gbxTargetReader
            // 
            this.gbxTargetReader.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.gbxTargetReader.Controls.Add(this.lblFtdiDriverMissing);
            this.gbxTargetReader.Controls.Add(this.cbxReaderUsbPort);
            this.gbxTargetReader.Controls.Add(this.pbxRdrInfo);
            this.gbxTargetReader.Controls.Add(this.rbUseUsbPort);
            this.gbxTargetReader.Controls.Add(this.rbUseComPort);
            this.gbxTargetReader.Controls.Add(this.cbxBaudrate);
            this.gbxTargetReader.Controls.Add(this.label5);
            this.gbxTargetReader.Controls.Add(this.cbxReaderComPort);
            this.gbxTargetReader.Controls.Add(this.label2);
            this.gbxTargetReader.Controls.Add(this.lblUsbSpeed);
            this.gbxTargetReader.Location = new System.Drawing.Point(8, 153);
            this.gbxTargetReader.Margin = new System.Windows.Forms.Padding(2);
            this.gbxTargetReader.Name = "gbxTargetReader";
            this.gbxTargetReader.Padding = new System.Windows.Forms.Padding(2);
            this.gbxTargetReader.Size = new System.Drawing.Size(567, 86);
            this.gbxTargetReader.TabIndex = 21;
            this.gbxTargetReader.TabStop = false;
            this.gbxTargetReader.Text = "Target Reader";
            // 
            // pbxRdrInfo
            // 
            this.pbxRdrInfo.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pbxRdrInfo.Image = global::FlasherGUI.Properties.Resources.info_bw;
            this.pbxRdrInfo.Location = new System.Drawing.Point(540, 22);
            this.pbxRdrInfo.Margin = new System.Windows.Forms.Padding(2);
            this.pbxRdrInfo.Name = "pbxRdrInfo";
            this.pbxRdrInfo.Size = new System.Drawing.Size(18, 20);
            this.pbxRdrInfo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pbxRdrInfo.TabIndex = 10;
            this.pbxRdrInfo.TabStop = false;
            this.pbxRdrInfo.Visible = false;
            // 
            // rbUseUsbPort
            // 
            this.rbUseUsbPort.AutoSize = true;
            this.rbUseUsbPort.Location = new System.Drawing.Point(158, -2);
            this.rbUseUsbPort.Name = "rbUseUsbPort";
            this.rbUseUsbPort.Size = new System.Drawing.Size(47, 17);
            this.rbUseUsbPort.TabIndex = 5;
            this.rbUseUsbPort.Text = "USB";
            this.rbUseUsbPort.UseVisualStyleBackColor = true;
            this.rbUseUsbPort.CheckedChanged += new System.EventHandler(this.rbUseUsbPort_CheckedChanged);
            // 
            // rbUseComPort
            // 
            this.rbUseComPort.AutoSize = true;
            this.rbUseComPort.Checked = true;
            this.rbUseComPort.Location = new System.Drawing.Point(100, -2);
            this.rbUseComPort.Name = "rbUseComPort";
            this.rbUseComPort.Size = new System.Drawing.Size(49, 17);
            this.rbUseComPort.TabIndex = 4;
            this.rbUseComPort.TabStop = true;
            this.rbUseComPort.Text = "COM";
            this.rbUseComPort.UseVisualStyleBackColor = true;
            this.rbUseComPort.CheckedChanged += new System.EventHandler(this.rbUseComPort_CheckedChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(8, 57);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(50, 13);
            this.label5.TabIndex = 8;
            this.label5.Text = "Baudrate";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(8, 26);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(64, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = "Reader Port";
            // 
            // lblUsbSpeed
            // 
            this.lblUsbSpeed.AutoSize = true;
            this.lblUsbSpeed.Location = new System.Drawing.Point(98, 57);
            this.lblUsbSpeed.Name = "lblUsbSpeed";
            this.lblUsbSpeed.Size = new System.Drawing.Size(100, 13);
            this.lblUsbSpeed.TabIndex = 21;
            this.lblUsbSpeed.Text = "USB 2.0 Full Speed";
            this.lblUsbSpeed.Visible = false;
            // 
            // openFileDialog
            // 
            this.openFileDialog.DefaultExt = "bin";
            this.openFileDialog.Filter = "All Flasher Files (*.bin;*.vcp)|*.bin;*.vcp|Firmware Image Files (*.bin)|*.bin|VCP" +
                " Files (*.vcp)|*.vcp|All Files (*.*)|*.*";
            // 
            // toolTipFlasherFile
            // 
            this.toolTipFlasherFile.AutoPopDelay = 32000;
            this.toolTipFlasherFile.InitialDelay = 500;
            this.toolTipFlasherFile.IsBalloon = true;
            this.toolTipFlasherFile.ReshowDelay = 100;
            this.toolTipFlasherFile.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            this.toolTipFlasherFile.ToolTipTitle = "Extended Flasher File Info:";
            // 
            // saveFileDialog
            // 
            this.saveFileDialog.DefaultExt = "bin";
            this.saveFileDialog.Filter = "Flasher-Files (*.bin)|*.bin|All Files (*.*)|*.*";
            // 
            // toolTipReader
            // 
            this.toolTipReader.AutoPopDelay = 32000;
            this.toolTipReader.InitialDelay = 500;
            this.toolTipReader.IsBalloon = true;
            this.toolTipReader.ReshowDelay = 100;
            this.toolTipReader.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            this.toolTipReader.ToolTipTitle = "Extended USB Reader Info:";
            // 
            // FormMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(582, 314);
            this.Controls.Add(this.gbxTargetReader);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.lblError);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.btnStart);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.toolStrip1);
            this.Icon = ((System.Drawing.Icon) (resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(604, 353);
            this.MinimumSize = new System.Drawing.Size(454, 353);
            this.Name = "FormMain";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormMain_FormClosing);
            this.Resize += new System.EventHandler(this.FormMain_Resize);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize) (this.pictureBox1)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize) (this.pbxInfo)).EndInit();
            this.gbxTargetReader.ResumeLayout(false);
            this.gbxTargetReader.PerformLayout();
            ((System.ComponentModel.ISupportInitialize) (this.pbxRdrInfo)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton tsbAbout;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.ToolStripButton tsbOpenFile;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripDropDownButton tsddRecentFiles;
        private System.Windows.Forms.Label lblError;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Button btnStart;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label lblFilename;
        private System.Windows.Forms.Label lblDescription;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblCreationDate;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.GroupBox gbxTargetReader;
        private System.Windows.Forms.ComboBox cbxReaderComPort;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.OpenFileDialog openFileDialog;
        private System.Windows.Forms.ToolTip toolTipFlasherFile;
        private System.Windows.Forms.PictureBox pbxInfo;
        private System.Windows.Forms.ComboBox cbxBaudrate;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ToolStripButton tsbShowLog;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.SaveFileDialog saveFileDialog;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripButton tsbSettings;
        private System.Windows.Forms.RadioButton rbUseComPort;
        private System.Windows.Forms.RadioButton rbUseUsbPort;
        private System.Windows.Forms.PictureBox pbxRdrInfo;
        private System.Windows.Forms.ToolTip toolTipReader;
        private System.Windows.Forms.ComboBox cbxReaderUsbPort;
        private System.Windows.Forms.ToolStripButton tsbKeyStoreInfo;
        private System.Windows.Forms.ToolStripButton tsbReaderInfo;
        private System.Windows.Forms.Label lblFtdiDriverMissing;

        private System.Windows.Forms.Label lblUsbSpeed;
    }
}
