/*
 * Lets the user pick one of 136 key storage slots for a tag and then passes the tag to the accept
 * delegate. The constructor fills _keyInfo with one placeholder per slot and binds it to
 * cKeyInfoBindingSource, which feeds nudKeyPlace, the storage type label and the grid. It also
 * sets the prompt per tag ID and sets _storeKey to false for removal tags. UpdateGuiState checks
 * the typed index on every edit and moves the binding position. btnOK_Click may check the slot,
 * writes the index bytes into AcceptTagCmdInfo.Data and then calls the accept delegate;
 * btnGetKeyInfo_Click reads every slot and shows the grid.
 */
using FlasherBL;
using FlasherBL.VCP;
using JR.Utils.GUI.Forms;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;


namespace FlasherGUI.Forms
{
    public partial class FormSelectKeyplace : Form
    {
        /// <summary>
        /// Slots run 0 to 135, which matches the nudKeyPlace Maximum of 135; list position and
        /// binding position both depend on this count.
        /// </summary>
        private const Byte KEY_PLACE_COUNT = 0x88; // 136
        private CVcpTag _tag;
        /// <summary>
        /// Entry i always describes slot i: entries are replaced in place and never inserted or
        /// reordered.
        /// </summary>
        private List<CKeyInfo> _keyInfo = new List<CKeyInfo>();
        private CFlasherVCP.AcceptTagDelegate _acceptTagDelegate;
        private CFlasherVCP.GetKeyInfoDelegate _getKeyInfoDelegate;
        /// <summary>
        /// True when the tag stores a key and false when it removes one; btnOK_Click uses it to
        /// choose between the overwrite prompt and the "no key to remove" message.
        /// </summary>
        private bool _storeKey = true;

        public FormSelectKeyplace(CVcpTag tag, CFlasherVCP.AcceptTagDelegate acceptTagDelegate, CFlasherVCP.GetKeyInfoDelegate getKeyInfoDelegate)
        {
            InitializeComponent();
            _tag = tag;
            _acceptTagDelegate = acceptTagDelegate;
            _getKeyInfoDelegate = getKeyInfoDelegate;
            lblError.Text = string.Empty;
            lblError.ForeColor = System.Drawing.Color.Red;
            Text = string.Format("{0} {1} (Label: {2})", tag.ID, tag.Name, tag.LabelStr);
            lblHexPlace.Text = string.Empty;
            dataGridView1.Visible = false;
            // The grid starts hidden, so the form shrinks to its minimum size; btnGetKeyInfo_Click
            // later adds the grid's 302 pixel height.
            this.Size = this.MinimumSize;

            for (byte i = 0; i < KEY_PLACE_COUNT; i++)
            {
                // UNKNOWN marks a slot that has not been read yet, so btnOK_Click skips its
                // occupancy checks for that slot.
                _keyInfo.Add(new CKeyInfo((byte)CKeyInfo.EType.UNKNOWN, 0, i));
            }

            // Once the list is bound, the current item's Index drives nudKeyPlace.Value, and
            // selecting a grid row moves that current item.
            cKeyInfoBindingSource.DataSource = _keyInfo;

            switch (tag.ID)
            {
                case CConfigAppCmd.TAG_USERVCP_READER:
                case CConfigAppCmd.TAG_USERVCP_PICOPASS:
                case CConfigAppCmd.TAG_USERVCP_ISO14443A:
                    lblKeyText.Text = "Let the target reader choose the key index to store the User VCP Key or optionally select an (even) key index yourself";
                    toolTip.SetToolTip(cbxEnableKeyIndexSelection, "Check to select the key index yourself (not supported by all readers)");
                    // The designer leaves the box checked but hidden. Unchecking it here raises
                    // CheckedChanged, which disables nudKeyPlace, so the reader picks the index
                    // unless the user checks the box. Tags that skip this keep the box checked and
                    // hidden, so their chosen index is always applied.
                    cbxEnableKeyIndexSelection.Checked = false;
                    cbxEnableKeyIndexSelection.Visible = true;
                    break;

                case CConfigAppCmd.TAG_USERVCP_MAD_KEY_SET:
                case CConfigAppCmd.TAG_USERVCP_MAD_KEY_SET_UID:
                case CConfigAppCmd.TAG_USERVCP_MAD_KEY_SET_WITH_CHALLENGE:
                    lblKeyText.Text = "Select an (even) key index to store the User VCP Key";
                    break;

                case CConfigAppCmd.TAG_MOBILE_KEYSET:
                    {
                        CMobileKeySet mks = _tag as CMobileKeySet;
                        // Setting Value raises ValueChanged, which runs UpdateGuiState; for
                        // example, K2Aindex 10 shows 0x0A and moves the binding position to 10.
                        this.nudKeyPlace.Value = mks.K2Aindex;
                        lblKeyText.Text = string.Format("The tag requests to store the mobile key set K2A/K2E at index {0}/{1}. You may optionally select the K2A index yourself (with K2E at index +1)", mks.K2Aindex, mks.K2Eindex);
                        this.toolTip.SetToolTip(this.cbxEnableKeyIndexSelection, "Check to select the key index yourself (not supported by all readers)");
                        cbxEnableKeyIndexSelection.Checked = false;
                        cbxEnableKeyIndexSelection.Visible = true;
                    }
                    break;

                case CConfigAppCmd.TAG_DELETE_MOBILE_KEYSET:
                    {
                        CMobileKeySet mks = _tag as CMobileKeySet;
                        // Removal tag, so btnOK_Click warns about an empty slot instead of asking
                        // before an overwrite.
                        _storeKey = false;
                        this.nudKeyPlace.Value = mks.K2Aindex;
                        lblKeyText.Text = string.Format("The tag requests to remove the mobile key set K2A/K2E at index {0}/{1}. You may optionally select the K2A index yourself (with K2E at index +1)", mks.K2Aindex, mks.K2Eindex);
                        this.toolTip.SetToolTip(this.cbxEnableKeyIndexSelection, "Check to select the key index yourself (not supported by all readers)");
                        cbxEnableKeyIndexSelection.Checked = false;
                        cbxEnableKeyIndexSelection.Visible = true;
                    }
                    break;

                case CConfigAppCmd.TAG_2ND_GEN_MOBILE_KEYSET:
                    {
                        CLblKeyset mks = _tag as CLblKeyset;
                        lblKeyText.Text = string.Format("Select the K2A key index to store the mobile {0} key set K2A/K2E (with K2E at index +1)", mks.Algo);
                    }
                    break;

                case CConfigAppCmd.TAG_DELETE_2ND_GEN_MOBILE_KEYSET:
                    lblKeyText.Text = "Select the K2A key index (K2E at index +1) to remove the mobile key set K2A/K2E";
                    _storeKey = false;
                    break;

                case CConfigAppCmd.TAG_2ND_GEN_USER_KEY:
                case CConfigAppCmd.TAG_2ND_GEN_USER_TXPK:
                    {
                        if (tag.ID == CConfigAppCmd.TAG_2ND_GEN_USER_TXPK)
                        {
                            // For this tag the index starts at 2 instead of the default 0.
                            nudKeyPlace.Value = 2;
                        }
                        CLblKey keyTag = tag as CLblKey;
                        // One tag class covers both storing and removing, and RemoveKey decides
                        // which prompt and which _storeKey value apply.
                        if (keyTag.RemoveKey == true)
                        {
                            lblKeyText.Text = "Select index to remove a user key";
                            _storeKey = false;
                        }
                        else
                        {
                            lblKeyText.Text = string.Format("Select index to store the user key (Type={0}, Usage={1})",
                            CEnumUtils.GetDescription(typeof(CKeyInfo.EType), keyTag.Algo),
                            CEnumUtils.GetDescription(typeof(CKeyInfo.EKdf), keyTag.KDF));
                        }
                    }
                    break;

                case CConfigAppCmd.TAG_LC_MESSAGE_KEY:
                    {
                        lblKeyText.Text = string.Format("Select index to store LC message key for LC Project ID \"{0}\"", tag.GetTagData.ToString());
                    }
                    break;

                default:
                    lblKeyText.Text = "Select index to store key";
                    break;
            }

            // Brings the hex label, colours and OK state in line with the starting index before
            // the form is shown.
            UpdateGuiState();
        }


        private void nudKeyPlace_ValueChanged(object sender, EventArgs e)
        {
            // Writes Value back into Text so that UpdateGuiState, which parses Text, sees the
            // committed number after arrow steps or bound updates.
            nudKeyPlace.Text = Convert.ToString(nudKeyPlace.Value);
            UpdateGuiState();
        }


        private void nudKeyPlace_TextChanged(object sender, EventArgs e)
        {
            // Runs on each keystroke, so partly typed text such as an empty box disables OK until
            // the text is valid.
            UpdateGuiState();
        }


        private void UpdateGuiState()
        {
            int address;
            // Validate the typed text, not Value. On TextChanged the typed digits are not yet
            // committed to Value (under Mono, digits typed over a selection never are), and Value
            // is always inside the range anyway.
            bool parseOK = int.TryParse(nudKeyPlace.Text, out address) && address >= nudKeyPlace.Minimum &&
                address <= nudKeyPlace.Maximum;

            // For example, "12" shows 0x0C and selects slot 12, while "200" or "abc" turns the box
            // red, shows "!" and disables OK.
            if (parseOK)
            {
                lblHexPlace.ForeColor = SystemColors.ControlText;
                lblHexPlace.Text = string.Format("0x{0:X2}", address);
                // Valid because list position equals slot index. This shows the selected slot's
                // storage type and row, and the binding sets Value to the typed place.
                cKeyInfoBindingSource.Position = address;
                nudKeyPlace.BackColor = System.Drawing.SystemColors.Window;
            }
            else
            {
                lblHexPlace.ForeColor = Color.Red;
                lblHexPlace.Text = "!";
                nudKeyPlace.BackColor = Color.Red;
            }

            // btnGetKeyInfo_Click calls this after it disables OK, so a valid index enables OK
            // again here.
            btnOK.Enabled = parseOK;
        }


        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                // btnOK has no DialogResult in the designer, so every early return, failure or
                // exception leaves the dialog open; only an accepted tag sets OK.
                lblError.Text = String.Empty;

                // If feature is enabled to select the key index, set the index in the tag command parameters
                if (cbxEnableKeyIndexSelection.Checked)
                {
                    // Value lies between 0 and 135, so the byte cast keeps it unchanged; index2 is
                    // the next slot used by key sets, for example 10 and 11.
                    byte index = (byte)nudKeyPlace.Value;
                    byte index2 = (byte)(index + 1);

                    // try to get the key info, because there is no check by the tag, if the key is already existing
                    try
                    {
                        // Re-reads only the chosen slot, so the checks below and its grid row
                        // reflect the current reader state.
                        _keyInfo[index] = _getKeyInfoDelegate.Invoke(index);
                    }
                    catch { }  // cannot get the key info, but still allow to go forward

                    // The checks run only when the slot was read. Storing over a slot that is
                    // neither UNKNOWN nor EMPTY asks for confirmation, and removing from an EMPTY
                    // slot stops; either early return leaves the dialog open.
                    if (_keyInfo[index].Type != CKeyInfo.EType.UNKNOWN)
                    {
                        if (_storeKey && _keyInfo[index].Type != CKeyInfo.EType.EMPTY)
                        {
                            var s = $"The selected key index {_keyInfo[index].Index} contains already a key of type {_keyInfo[index].TypeString}/{_keyInfo[index].KdfString}\r\nSure to overwrite the existing key?";
                            if (FlexibleMessageBox.Show(this, s,
                                "Key index already in use", MessageBoxButtons.YesNo, FlexibleMessageBox.Icon.Question) == DialogResult.No)
                            {
                                return;
                            }
                        }
                        else if (!_storeKey && _keyInfo[index].Type == CKeyInfo.EType.EMPTY)
                        {
                            // remove key, but cannot detect a key
                            var s = $"There is no key to remove at the selected key index {_keyInfo[index].Index}";
                            FlexibleMessageBox.Show(this, s,
                                "No key to remove", MessageBoxButtons.OK, FlexibleMessageBox.Icon.Info);
                            return;
                        }
                    }

                    // Sets the command data layout that each tag kind expects. Other tag IDs leave
                    // Data as it was.
                    switch (_tag.ID)
                    {
                        // single key index
                        case CConfigAppCmd.TAG_USERVCP_READER:
                        case CConfigAppCmd.TAG_USERVCP_PICOPASS:
                        case CConfigAppCmd.TAG_USERVCP_ISO14443A:
                        case CConfigAppCmd.TAG_2ND_GEN_USER_TXPK:
                            _tag.AcceptTagCmdInfo.Data = new byte[] { index };
                            break;

                        // key set at index and index + 1
                        case CConfigAppCmd.TAG_MOBILE_KEYSET:
                        case CConfigAppCmd.TAG_DELETE_MOBILE_KEYSET:
                            _tag.AcceptTagCmdInfo.Data = new byte[] { index, index2 };
                            break;

                        // first key index
                        case CConfigAppCmd.TAG_USERVCP_MAD_KEY_SET:
                        case CConfigAppCmd.TAG_USERVCP_MAD_KEY_SET_UID:
                        case CConfigAppCmd.TAG_USERVCP_MAD_KEY_SET_WITH_CHALLENGE:
                        case CConfigAppCmd.TAG_2ND_GEN_USER_KEY:
                        case CConfigAppCmd.TAG_LC_MESSAGE_KEY:
                            // For example, index 4 gives {0x00, 0x04}.
                            _tag.AcceptTagCmdInfo.Data = new byte[] { 0x00, index };
                            break;

                        // provide 3 byte cmd info data
                        case CConfigAppCmd.TAG_2ND_GEN_MOBILE_KEYSET:
                        case CConfigAppCmd.TAG_DELETE_2ND_GEN_MOBILE_KEYSET:
                            // For example, index 10 gives {0x00, 0x0A, 0x0B}.
                            _tag.AcceptTagCmdInfo.Data = new byte[] { 0x00, index, index2 };
                            break;

                        default:
                            break;
                    }
                }

                // The wait cursor covers the accept call, and the using block restores it even if
                // the call throws.
                using (new CursorWait())
                {
                    // Afterwards the tag's IsAcceptTagStatusOK and AcceptTagRspInfo decide whether
                    // the dialog closes or offers a retry.
                    _acceptTagDelegate(_tag);
                }

                //User has to accept the tag during read - set dialog result OK; otherwise try again or ignore
                if (_tag.IsAcceptTagStatusOK)
                    DialogResult = DialogResult.OK;
                else
                {
                    // Shows the reader's response, relabels OK as Retry and moves focus to Skip,
                    // whose Ignore result closes the dialog.
                    lblError.Text = _tag.AcceptTagRspInfo;
                    btnOK.Text = "Retry";
                    btnIgnore.Select();
                }
            }
            catch (Exception x)
            {
                // Any exception during checking or accepting is shown in a message, and the dialog
                // stays open for another try.
                FlexibleMessageBox.Show(x.Message, "Error", MessageBoxButtons.OK, FlexibleMessageBox.Icon.Error);
            }
        }

        private void dataGridView1_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Set special color for key-storages
            try
            {
                // Each row is bound to a CKeyInfo from _keyInfo; if the cast or lookup fails, the
                // empty catch leaves the default style.
                switch (((CKeyInfo)dataGridView1.Rows[e.RowIndex].DataBoundItem).Type)
                {
                    case CKeyInfo.EType.EMPTY:
                        // Empty slots keep the normal text colour, which leaves only occupied
                        // slots highlighted.
                        e.CellStyle.ForeColor = Control.DefaultForeColor;
                        break;
                    case CKeyInfo.EType.SECOND_PLACE:
                        // SECOND_PLACE slots get yellow so they stand out from other occupied
                        // slots.
                        e.CellStyle.BackColor = Color.Yellow;
                        break;
                    default:
                        // All other types, UNKNOWN included, are shown yellow-green.
                        e.CellStyle.BackColor = Color.YellowGreen;
                        break;
                }
            }
            catch
            {
            }
        }


        private void btnGetKeyInfo_Click(object sender, EventArgs e)
        {
            try
            {
                // Saves the current index so it can be reselected after the list entries are
                // replaced.
                int focusedkeyIndex = decimal.ToInt32(nudKeyPlace.Value);

                using (new CursorWait())
                {
                    // Makes 136 delegate calls in a row. If one throws, the loop stops, the error
                    // is shown and the entries already read stay replaced.
                    for (byte index = 0; index < KEY_PLACE_COUNT; index++)
                    {
                        _keyInfo[index] = _getKeyInfoDelegate(index);
                    }
                }

                if (!dataGridView1.Visible)
                {
                    // Runs only on the first read: it grows the window by the grid's height and
                    // then shows the grid.
                    this.Height += 302;
                    dataGridView1.Visible = true;
                    btnOK.Enabled = false;
                }

                cKeyInfoBindingSource.Position = focusedkeyIndex;
                // Scrolls so the selected row sits up to four rows below the top; for example,
                // index 20 puts row 16 first and index 2 puts row 0 first.
                dataGridView1.FirstDisplayedScrollingRowIndex = Math.Max(focusedkeyIndex - 4, 0);
                dataGridView1.AutoResizeColumns();
                // Full reads happen once; after this only btnOK_Click refreshes single slots.
                btnGetKeyInfo.Enabled = false;
                UpdateGuiState();
            }
            catch (Exception x)
            {
                FlexibleMessageBox.Show(x.Message, "Unable to get Key Info", MessageBoxButtons.OK, FlexibleMessageBox.Icon.Error);
            }
        }


        private void dataGridView1_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter in the grid runs the OK handler directly, and the selected row has already set
            // nudKeyPlace through the binding.
            if (e.KeyCode == Keys.Return)
            {
                btnOK_Click(sender, e);
                // Keeps the grid from also treating Enter as a move to the next row.
                e.SuppressKeyPress = true;
            }
        }


        private void cbxEnableKeyIndexSelection_CheckedChanged(object sender, EventArgs e)
        {
            // With the box unchecked, the index cannot be edited and btnOK_Click leaves the tag's
            // command data as it is.
            nudKeyPlace.Enabled = cbxEnableKeyIndexSelection.Checked;
        }
    }
}
