/*
 * Shows a dialog that reads the reader once, after the dialog has first appeared. It connects and
 * requires a chip ID, then tries the firmware download info in its own try block, and always
 * disconnects. An error outside that inner block reaches the Shown handler, which reports it and
 * closes the dialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using FlasherBL;
using FlasherBL.Reader;
using FlasherBL.SM6000;
using JR.Utils.GUI.Forms;

namespace FlasherGUI.Forms
{
    /// <summary>
    /// Shows what the reader reports about itself: its chip ID and, from an SM-6000 reader, the
    /// product IDs and versions of its firmware download info.
    /// </summary>
    public class FormReaderInfo : Form
    {
        private readonly CReaderBase _reader;
        private ListView lvInfo;
        private ColumnHeader chItem;
        private ColumnHeader chValue;
        private Button btnClose;

        public FormReaderInfo(CReaderBase reader)
        {
            InitializeComponent();
            _reader = reader;
            Text = "Reader Info - " + reader.Name;
        }

        /// <summary>
        /// Shown runs after the form is first displayed, so the read blocks the UI thread while the
        /// window is already visible.
        /// </summary>
        private void FormReaderInfo_Shown(object sender, EventArgs e)
        {
            try
            {
                using (new CursorWait())
                {
                    ReadInfo();
                }
            }
            catch (Exception ex)
            {
                // Nothing to show without an answering reader.
                FlexibleMessageBox.Show(this, ex.Message, "Reader Info Error", MessageBoxButtons.OK, FlexibleMessageBox.Icon.Error);
                // Closing from Shown ends the modal dialog right after the error box.
                Close();
            }
        }

        /// <summary>
        /// The chip ID must come; the SM-6000 download info is shown as not available when the
        /// reader does not know that command.
        /// </summary>
        private void ReadInfo()
        {
            lvInfo.Items.Clear();
            _reader.Connect();
            try
            {
                CGetChipID chipId = new CGetChipID(_reader);
                chipId.TxRx();
                AddItem("Chip ID", new CByteArray(chipId.ChipID).ToString(" "));
                // Repaints now, so the chip ID row is visible while the next command waits for its
                // answer on the blocked UI thread.
                Refresh();

                try
                {
                    CSwdlGetInfo info = new CSwdlGetInfo(_reader, 0);
                    info.TxRx();
                    AddItem("Hardware PID", PidString(typeof(CFlasherFile6000.EHwPid), info.ChipPid));
                    AddItem("OS PID", PidString(typeof(CFlasherFile6000.EOsPid), info.DownloadedPid));
                    AddItem("OS version", CUtils.VersionUIntToString(info.DownloadedVersion));
                    AddItem("SE version", CUtils.VersionUIntToString(info.SEVersion));
                    AddItem("Boot version", CUtils.VersionUIntToString(info.NRFBootVersion, 2));
                    AddItem("Min. image OS version", CUtils.VersionUIntToString(info.MinImgOsVersion));
                }
                catch (Exception ex)
                {
                    AddItem("Firmware info", "Not available (" + ex.Message + ")");
                }
            }
            finally
            {
                // Runs even when the chip ID read throws; that exception then goes on to the Shown
                // handler.
                _reader.Disconnect();
            }
            // A width of -2 makes the ListView size the column to fit; as the last column, it also
            // fills the remaining width.
            chValue.Width = -2;
        }

        private static string PidString(Type pidEnum, byte pid)
        {
            // For example, pid 10 gives "0x0A" followed, in parentheses, by what
            // CEnumUtils.GetDescription returns for that enum and value.
            return string.Format("0x{0:X2} ({1})", pid, CEnumUtils.GetDescription(pidEnum, pid));
        }

        private void AddItem(string item, string value)
        {
            lvInfo.Items.Add(new ListViewItem(new[] { item, value }));
        }

        private void InitializeComponent()
        {
            lvInfo = new ListView();
            chItem = new ColumnHeader();
            chValue = new ColumnHeader();
            btnClose = new Button();
            SuspendLayout();
            // lvInfo
            lvInfo.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            lvInfo.Columns.AddRange(new[] { chItem, chValue });
            lvInfo.FullRowSelect = true;
            lvInfo.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            lvInfo.Location = new Point(8, 8);
            lvInfo.Name = "lvInfo";
            lvInfo.Size = new Size(400, 170);
            lvInfo.TabIndex = 0;
            lvInfo.View = View.Details;
            chItem.Text = "Item";
            chItem.Width = 150;
            chValue.Text = "Value";
            chValue.Width = 240;
            // btnClose
            btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnClose.DialogResult = DialogResult.OK;
            btnClose.Location = new Point(323, 188);
            btnClose.Name = "btnClose";
            btnClose.Size = new Size(85, 26);
            btnClose.TabIndex = 1;
            btnClose.Text = "Close";
            // FormReaderInfo
            AcceptButton = btnClose;
            CancelButton = btnClose;
            ClientSize = new Size(416, 222);
            Controls.Add(lvInfo);
            Controls.Add(btnClose);
            MaximizeBox = false;
            MinimizeBox = false;
            MinimumSize = new Size(300, 200);
            Name = "FormReaderInfo";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Shown += new EventHandler(FormReaderInfo_Shown);
            ResumeLayout(false);
        }
    }
}
