/*
 * A modal dialog that picks a permission place, can read every place's stored LC project ID
 * through the read delegate, and then sends the tag through the accept delegate with accept data
 * built from a mode byte and the chosen place. Once the list is filled, the up-down box and the
 * list view follow each other, so selecting in one moves the other. _places stays null until Get
 * Info succeeds, and the overwrite question is asked only after it has. A rejected tag shows the
 * reader's answer, turns OK into Retry and reveals Skip, which closes with DialogResult.Ignore.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using FlasherBL;
using FlasherBL.VCP;
using JR.Utils.GUI.Forms;

namespace FlasherGUI.Forms
{
    /// <summary>
    /// Picks the permission place (0x00..0x13) for an LC project ID permission tag. "Get Info"
    /// reads which LC project ID each place holds; OK accepts the tag with mode 0x00 and the place.
    /// A rejected tag keeps the dialog open to retry or skip.
    /// </summary>
    public class FormSelectPermissionPlace : Form
    {
        /// <summary>
        /// Highest place: the read loop, the array size (0x13 + 1 = 20 entries) and the up-down
        /// maximum all come from it, so a list row index equals its place number.
        /// </summary>
        private const byte MAX_PLACE = 0x13;
        private readonly CVcpTag _tag;
        /// <summary>
        /// Sends the tag to the reader; afterwards the outcome is read back from the tag itself
        /// (IsAcceptTagStatusOK, AcceptTagRspInfo).
        /// </summary>
        private readonly CFlasherVCP.AcceptTagDelegate _acceptTagDelegate;
        /// <summary>
        /// Called once per place, 0 through MAX_PLACE, by Get Info; an exception from any one call
        /// abandons the whole read.
        /// </summary>
        private readonly CFlasherVCP.GetLcProjectIdPermissionDelegate _getPermissionDelegate;
        // Read places; null until "Get Info" read them.
        private CPermissionInfo[] _places;
        private Label lblText;
        private Label lblPlace;
        private NumericUpDown nudPlace;
        private Label lblHexPlace;
        private ListView lvPlaces;
        private Label lblError;
        private Button btnGetInfo;
        private Button btnOK;
        private Button btnIgnore;
        private Button btnCancel;

        public FormSelectPermissionPlace(CVcpTag tag, CFlasherVCP.AcceptTagDelegate acceptTagDelegate,
            CFlasherVCP.GetLcProjectIdPermissionDelegate getLcProjectIdPermissionDelegate)
        {
            InitializeComponent();
            _tag = tag;
            _acceptTagDelegate = acceptTagDelegate;
            _getPermissionDelegate = getLcProjectIdPermissionDelegate;
            Text = string.Format("{0} {1} (Label: {2})", tag.ID, tag.Name, tag.LabelStr);
            lblText.Text = "Select the place to store the LC Project ID permission. An existing permission on that place is overwritten.";
            lblError.Text = string.Empty;
            lblError.ForeColor = Color.Red;
            // Fills the hex label for the starting value 0; _places is still null, so the list is
            // left alone.
            nudPlace_ValueChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Keeps the hex label and the list selection in step with the up-down value, for example
        /// value 19 shows "0x13" and selects and scrolls to row 19.
        /// </summary>
        private void nudPlace_ValueChanged(object sender, EventArgs e)
        {
            lblHexPlace.Text = string.Format("0x{0:X2}", (int)nudPlace.Value);
            if (_places != null)
            {
                // Clearing raises SelectedIndexChanged with no selection, which the list handler
                // ignores; selecting the row sets Value to the number it already has, so the two
                // handlers do not loop.
                lvPlaces.SelectedIndices.Clear();
                lvPlaces.SelectedIndices.Add((int)nudPlace.Value);
                lvPlaces.EnsureVisible((int)nudPlace.Value);
            }
        }

        // Under Mono a place typed over the selected text never reaches Value; the typed place sets it.
        private void nudPlace_TextChanged(object sender, EventArgs e)
        {
            int place;
            // Text that is not a number or lies outside 0..MAX_PLACE is ignored, for example "25"
            // leaves Value unchanged.
            if (int.TryParse(nudPlace.Text, out place) && place >= nudPlace.Minimum && place <= nudPlace.Maximum)
            {
                nudPlace.Value = place;
            }
        }

        private void lvPlaces_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The count is 0 while the selection is being cleared, so only a real single selection
            // moves the up-down box.
            if (lvPlaces.SelectedIndices.Count == 1)
            {
                nudPlace.Value = lvPlaces.SelectedIndices[0];
            }
        }

        /// <summary>
        /// Reads into a local array first, so _places and the list change only when all 20 reads
        /// succeed; after a failure the earlier state stays and Get Info remains enabled.
        /// </summary>
        private void btnGetInfo_Click(object sender, EventArgs e)
        {
            try
            {
                CPermissionInfo[] places = new CPermissionInfo[MAX_PLACE + 1];
                using (new CursorWait())
                {
                    // The byte counter stops at 0x14; this form of loop relies on MAX_PLACE
                    // staying below 0xFF.
                    for (byte place = 0; place <= MAX_PLACE; place++)
                    {
                        places[place] = _getPermissionDelegate(place);
                    }
                }
                _places = places;
                lvPlaces.Items.Clear();
                foreach (CPermissionInfo info in _places)
                {
                    // The place column comes from the returned info, not from the loop counter.
                    lvPlaces.Items.Add(new ListViewItem(new[] { string.Format("0x{0:X2}", info.Place), ProjectIdString(info) }));
                }
                lvPlaces.Visible = true;
                btnGetInfo.Enabled = false;
                // Selects the row of the current place now that the list exists.
                nudPlace_ValueChanged(this, EventArgs.Empty);
            }
            catch (Exception x)
            {
                FlexibleMessageBox.Show(this, x.Message, "Unable to get permission info", MessageBoxButtons.OK, FlexibleMessageBox.Icon.Error);
            }
        }

        /// <summary>
        /// Shows "(free)" for a null or empty ID; otherwise the ID bytes through CByteArray with a
        /// space separator.
        /// </summary>
        private static string ProjectIdString(CPermissionInfo info)
        {
            return (info.LcProjectId == null || info.LcProjectId.Length == 0) ? "(free)" : new CByteArray(info.LcProjectId).ToString(" ");
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            byte place = (byte)nudPlace.Value;
            try
            {
                lblError.Text = string.Empty;
                // Asks only when places were read and the chosen place holds an ID; any answer
                // other than Yes returns with nothing sent and the dialog still open.
                if (_places != null && _places[place].LcProjectId != null && _places[place].LcProjectId.Length > 0 &&
                    FlexibleMessageBox.Show(this, string.Format("Place 0x{0:X2} holds the LC Project ID {1}.\r\nOverwrite it?", place, ProjectIdString(_places[place])),
                        "Permission place in use", MessageBoxButtons.YesNo, FlexibleMessageBox.Icon.Question) != DialogResult.Yes)
                {
                    return;
                }
                // Accept data is mode 0x00 followed by the place, for example place 5 gives {
                // 0x00, 0x05 }.
                _tag.AcceptTagCmdInfo.Data = new byte[] { 0x00, place };
                using (new CursorWait())
                {
                    _acceptTagDelegate(_tag);
                }
                if (_tag.IsAcceptTagStatusOK)
                {
                    DialogResult = DialogResult.OK;
                }
                else
                {
                    // The renamed Retry button runs this same handler, so pressing it resends with
                    // whatever place is chosen at that moment.
                    lblError.Text = _tag.AcceptTagRspInfo;
                    btnOK.Text = "Retry";
                    btnIgnore.Visible = true;
                    btnIgnore.Select();
                }
            }
            catch (Exception x)
            {
                // An exception leaves the dialog open with its buttons as they were.
                FlexibleMessageBox.Show(this, x.Message, "Error", MessageBoxButtons.OK, FlexibleMessageBox.Icon.Error);
            }
        }

        /// <summary>
        /// OK has no DialogResult, so it closes the dialog only through btnOK_Click, while Skip and
        /// Cancel close it by their DialogResult; the list starts hidden until Get Info fills it.
        /// </summary>
        private void InitializeComponent()
        {
            lblText = new Label();
            lblPlace = new Label();
            nudPlace = new NumericUpDown();
            lblHexPlace = new Label();
            lvPlaces = new ListView();
            lblError = new Label();
            btnGetInfo = new Button();
            btnOK = new Button();
            btnIgnore = new Button();
            btnCancel = new Button();
            ((System.ComponentModel.ISupportInitialize)nudPlace).BeginInit();
            SuspendLayout();
            // lblText
            lblText.Location = new Point(12, 10);
            lblText.Name = "lblText";
            lblText.Size = new Size(356, 32);
            // lblPlace
            lblPlace.AutoSize = true;
            lblPlace.Location = new Point(12, 52);
            lblPlace.Name = "lblPlace";
            lblPlace.Text = "Permission place";
            // nudPlace
            nudPlace.Location = new Point(120, 50);
            nudPlace.Maximum = MAX_PLACE;
            nudPlace.Name = "nudPlace";
            nudPlace.Size = new Size(60, 20);
            nudPlace.TabIndex = 0;
            nudPlace.ValueChanged += new EventHandler(nudPlace_ValueChanged);
            nudPlace.TextChanged += new EventHandler(nudPlace_TextChanged);
            // lblHexPlace
            lblHexPlace.AutoSize = true;
            lblHexPlace.Location = new Point(186, 52);
            lblHexPlace.Name = "lblHexPlace";
            // btnGetInfo
            btnGetInfo.Location = new Point(268, 47);
            btnGetInfo.Name = "btnGetInfo";
            btnGetInfo.Size = new Size(100, 26);
            btnGetInfo.TabIndex = 1;
            btnGetInfo.Text = "Get Info";
            btnGetInfo.Click += new EventHandler(btnGetInfo_Click);
            // lvPlaces
            lvPlaces.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            lvPlaces.Columns.Add("Place", 60);
            lvPlaces.Columns.Add("LC Project ID", 270);
            lvPlaces.FullRowSelect = true;
            lvPlaces.HideSelection = false;
            lvPlaces.Location = new Point(12, 80);
            lvPlaces.MultiSelect = false;
            lvPlaces.Name = "lvPlaces";
            lvPlaces.Size = new Size(356, 150);
            lvPlaces.TabIndex = 2;
            lvPlaces.View = View.Details;
            lvPlaces.Visible = false;
            lvPlaces.SelectedIndexChanged += new EventHandler(lvPlaces_SelectedIndexChanged);
            // lblError
            lblError.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            lblError.Location = new Point(12, 236);
            lblError.Name = "lblError";
            lblError.Size = new Size(356, 30);
            // btnOK
            btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnOK.Location = new Point(103, 272);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(85, 26);
            btnOK.TabIndex = 3;
            btnOK.Text = "OK";
            btnOK.Click += new EventHandler(btnOK_Click);
            // btnIgnore
            btnIgnore.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnIgnore.DialogResult = DialogResult.Ignore;
            btnIgnore.Location = new Point(193, 272);
            btnIgnore.Name = "btnIgnore";
            btnIgnore.Size = new Size(85, 26);
            btnIgnore.TabIndex = 4;
            btnIgnore.Text = "Skip";
            btnIgnore.Visible = false;
            // btnCancel
            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(283, 272);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(85, 26);
            btnCancel.TabIndex = 5;
            btnCancel.Text = "Cancel";
            // FormSelectPermissionPlace
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new Size(380, 308);
            Controls.Add(lblText);
            Controls.Add(lblPlace);
            Controls.Add(nudPlace);
            Controls.Add(lblHexPlace);
            Controls.Add(btnGetInfo);
            Controls.Add(lvPlaces);
            Controls.Add(lblError);
            Controls.Add(btnOK);
            Controls.Add(btnIgnore);
            Controls.Add(btnCancel);
            MaximizeBox = false;
            MinimizeBox = false;
            MinimumSize = new Size(340, 300);
            Name = "FormSelectPermissionPlace";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ((System.ComponentModel.ISupportInitialize)nudPlace).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
