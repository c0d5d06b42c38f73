/*
 * Loads the user key store from a reader into a cached list and shows it in a read-only grid. The
 * cache is filled when the form is first shown and again on each refresh. Delete and set actions
 * go through the cache with the reader, and ApplyFilter then rebinds the grid either to the cache
 * or to a copy without empty places, depending on a checkbox whose state is stored in settings.
 * Each handler that talks to the reader disables the whole form first, re-enables it in a finally
 * block and shows any exception in a message box.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using JR.Utils.GUI.Forms;
using FlasherBL;

namespace FlasherGUI.Forms {
    /// <summary>
    /// Shows the keystore of stored user keys from the reader.
    /// </summary>
    public class FormShowKeyStore : Form {
        #region Member variables
        // reader interface
        private FlasherBL.Reader.CReaderBase _reader;
        // cached key store
        private CUserKeyStore _keyStore = new CUserKeyStore();

        private IContainer components;
        private Button btnOK;
        private ToolTip toolTip;
        private DataGridView dataGridView1;
        /// <summary>
        /// The designer binds the grid to this source, but the constructor and ApplyFilter replace
        /// the grid's DataSource directly.
        /// </summary>
        private BindingSource cUserKeyStoreBindingSource;
        private Button btnRefresh;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem tsmiDeleteKeys;
        private ToolStripMenuItem tsmiSetKey;
        private ToolStripMenuItem tsmiRefresh;
        private CheckBox cbxHideEmptyKeyPlaces;
        private DataGridViewTextBoxColumn indexDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn TypeString;
        private DataGridViewTextBoxColumn KdfString;
        private DataGridViewTextBoxColumn Fingerprint;
        private DataGridViewTextBoxColumn StorageType;
        #endregion

        #region Construction
        /// <summary>
        /// Initializes the form.
        /// </summary>
        public FormShowKeyStore(FlasherBL.Reader.CReaderBase reader) {
            InitializeComponent();
            _reader = reader;
            // The cache is still empty here; it is filled only when the Shown handler runs.
            dataGridView1.DataSource = _keyStore;
            // When the stored setting is true, this raises CheckedChanged, which writes the value
            // back and filters the still-empty cache.
            cbxHideEmptyKeyPlaces.Checked = CSettings.Instance.HideEmptyKeyPlaces;
        }
        #endregion

        #region Event Handlers
        private void FormShowKeyStore_Shown(object sender, EventArgs e) {
            try {
                enableButtonsAndMenues(false);
                // A read failure is reported below, and the finally block enables the form again.
                _keyStore.ReadUserKeyStore(_reader);
                ApplyFilter();
            } catch (Exception ex) {
                FlexibleMessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, FlexibleMessageBox.ToIcon(MessageBoxIcon.Error));
            } finally {
                enableButtonsAndMenues();
            }
        }

        private void dataGridView1_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e) {
            try {
                // Row colors follow the key type: empty places keep the default text color,
                // SECOND_PLACE rows are yellow and all other types yellow-green. The catch
                // swallows failures such as header cells, where RowIndex is -1 and the row lookup
                // throws.
                switch (((FlasherBL.VCP.CKeyInfo)dataGridView1.Rows[e.RowIndex].DataBoundItem).Type) {
                    case FlasherBL.VCP.CKeyInfo.EType.EMPTY:
                        e.CellStyle.ForeColor = Control.DefaultForeColor;
                        break;
                    case FlasherBL.VCP.CKeyInfo.EType.SECOND_PLACE:
                        e.CellStyle.BackColor = System.Drawing.Color.Yellow;
                        break;
                    default:
                        e.CellStyle.BackColor = System.Drawing.Color.YellowGreen;
                        break;
                }
            } catch {
            }
        }

        private void btnRefresh_Click(object sender, EventArgs e) {
            try {
                // Clearing and resetting the bindings first stops the grid from showing old rows
                // while the store is read again.
                _keyStore.Clear();
                cUserKeyStoreBindingSource.ResetBindings(false);
                using (new CursorWait()) {
                    enableButtonsAndMenues(false);
                    _keyStore.ReadUserKeyStore(_reader);
                    ApplyFilter();
                }
            } catch (Exception ex) {
                FlexibleMessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, FlexibleMessageBox.ToIcon(MessageBoxIcon.Error));
            } finally {
                enableButtonsAndMenues();
            }
        }

        private void btnDelete_Click(object sender, EventArgs e) {
            try {
                // With no selection nothing happens; empty places among the selected rows are
                // skipped, so the reader is asked to delete stored keys only.
                if (dataGridView1.SelectedRows.Count > 0) {
                    enableButtonsAndMenues(false);
                    using (new CursorWait()) {
                        string msg = "Selected keys will be deleted!\nDo you want to continue?";
                        if (FlexibleMessageBox.Show(this, msg, "Confirm Key Removal", MessageBoxButtons.YesNo, FlexibleMessageBox.Icon.Warning) == DialogResult.Yes) {
                            foreach (DataGridViewRow row in dataGridView1.SelectedRows) {
                                var key = (FlasherBL.VCP.CKeyInfo)row.DataBoundItem;
                                if (key.Type != FlasherBL.VCP.CKeyInfo.EType.EMPTY) {
                                    // Each key is deleted on its own; if one call throws, the loop
                                    // stops and the keys deleted before it stay deleted.
                                    _keyStore.DeleteKey(_reader, key.Index);
                                }
                            }
                            ApplyFilter();
                        }
                    }
                }
            } catch (Exception ex) {
                FlexibleMessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, FlexibleMessageBox.ToIcon(MessageBoxIcon.Error));
            } finally {
                enableButtonsAndMenues();
            }
        }

        private void btnSetKey_Click(object sender, EventArgs e) {
            try {
                // get current element if grid is not empty
                var key = new FlasherBL.VCP.CKeyInfo((byte)FlasherBL.VCP.CKeyInfo.EType.USER_KEY, 0, 0);
                enableButtonsAndMenues(false);
                // The key offered to the dialog is the first selected row, else the first
                // displayed row, else a new user key at index 0. The index is -1 when no rows are
                // shown. Double-clicking any cell, including a header, also lands here.
                int index = dataGridView1.FirstDisplayedScrollingRowIndex;
                if (dataGridView1.SelectedRows.Count >= 1) {
                    key = (FlasherBL.VCP.CKeyInfo)dataGridView1.SelectedRows[0].DataBoundItem;
                } else if (index >= 0) {
                    key = (FlasherBL.VCP.CKeyInfo)dataGridView1.Rows[index].DataBoundItem;
                }
                // open settings for key binding
                using (FormSetKey fSetKey = new FormSetKey(key)) {
                    if (fSetKey.ShowDialog() == DialogResult.OK) {
                        // set the new key
                        using (new CursorWait()) {
                            // The dialog's key info and key bytes are written through the cache,
                            // and the grid is rebuilt afterwards.
                            _keyStore.SetKey(_reader, fSetKey.KeyInfo, fSetKey.Key.ToArray());
                            ApplyFilter();
                        }
                    }
                }
            } catch (Exception ex) {
                FlexibleMessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, FlexibleMessageBox.ToIcon(MessageBoxIcon.Error));
            } finally {
                enableButtonsAndMenues();
            }
        }

        private void contextMenuStrip1_Opening(object sender, System.ComponentModel.CancelEventArgs e) {
            // Only Delete depends on a selection; Set Key and Refresh stay enabled.
            tsmiDeleteKeys.Enabled = dataGridView1.SelectedRows.Count > 0;
        }

        private void enableButtonsAndMenues(bool enable = true) {
            if (enable) {
                // Pending window messages are processed before the form becomes usable again.
                Application.DoEvents();
            }
            Enabled = enable;
        }

        private void dataGridView1_KeyDown(object sender, KeyEventArgs e) {
            if (e.KeyCode == Keys.Return) {
                // Return closes the dialog from inside the grid, matching the Close button, which
                // is both accept and cancel button.
                Close();
            }
        }

        private void cbxHideEmptyKeyPlaces_CheckedChanged(object sender, EventArgs e) {
            // The choice is saved at once, so the next time the form opens it starts with the same
            // filter.
            CSettings.Instance.HideEmptyKeyPlaces = cbxHideEmptyKeyPlaces.Checked;
            ApplyFilter();
        }
        #endregion

        #region Private Member
        /// <summary>
        /// Applies certain filter to the already active and presented data grid view.
        /// </summary>
        private void ApplyFilter() {
            // set appropriate filter to bring overview on key store
            if (cbxHideEmptyKeyPlaces.Checked) {
                // The filtered view is a separate list holding the same key objects, so deletes
                // and sets always go to _keyStore and only appear after this rebuild.
                CUserKeyStore uks = new CUserKeyStore();
                foreach (var ki in _keyStore) {
                    if (ki.Type != FlasherBL.VCP.CKeyInfo.EType.EMPTY) {
                        uks.Add(ki);
                    }
                }
                dataGridView1.DataSource = uks;
            } else {
                dataGridView1.DataSource = _keyStore;
            }
            dataGridView1.Update();
            // The selection is cleared after every rebuild, so Delete stays disabled until the
            // user selects rows again.
            dataGridView1.ClearSelection();
        }
        #endregion

        #region Designer
        /// <summary>
        /// Releases the resources used by the form.
        /// </summary>
        protected override void Dispose(bool disposing) {
            // Disposes the components container, which owns the tooltip, context menu and binding
            // source.
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Wires the context menu items Delete, Ctrl+S and F5 to the same handlers as the buttons
        /// and grid events.
        /// </summary>
        private void InitializeComponent() {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormShowKeyStore));
            btnOK = new Button();
            toolTip = new ToolTip(components);
            cbxHideEmptyKeyPlaces = new CheckBox();
            dataGridView1 = new DataGridView();
            contextMenuStrip1 = new ContextMenuStrip(components);
            tsmiDeleteKeys = new ToolStripMenuItem();
            tsmiSetKey = new ToolStripMenuItem();
            tsmiRefresh = new ToolStripMenuItem();
            cUserKeyStoreBindingSource = new BindingSource(components);
            btnRefresh = new Button();
            indexDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            TypeString = new DataGridViewTextBoxColumn();
            KdfString = new DataGridViewTextBoxColumn();
            Fingerprint = new DataGridViewTextBoxColumn();
            StorageType = new DataGridViewTextBoxColumn();
            ((ISupportInitialize)dataGridView1).BeginInit();
            contextMenuStrip1.SuspendLayout();
            ((ISupportInitialize)cUserKeyStoreBindingSource).BeginInit();
            SuspendLayout();
            // btnOK
            btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnOK.BackColor = System.Drawing.SystemColors.Control;
            btnOK.DialogResult = DialogResult.OK;
            btnOK.Location = new System.Drawing.Point(472, 611);
            btnOK.Margin = new Padding(4);
            btnOK.Name = "btnOK";
            btnOK.Size = new System.Drawing.Size(97, 28);
            btnOK.TabIndex = 9;
            btnOK.Text = "Close";
            btnOK.UseVisualStyleBackColor = false;
            // toolTip
            toolTip.AutomaticDelay = 100;
            toolTip.AutoPopDelay = 20000;
            toolTip.InitialDelay = 20;
            toolTip.ReshowDelay = 20;
            // cbxHideEmptyKeyPlaces
            cbxHideEmptyKeyPlaces.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            cbxHideEmptyKeyPlaces.AutoSize = true;
            cbxHideEmptyKeyPlaces.Location = new System.Drawing.Point(12, 616);
            cbxHideEmptyKeyPlaces.Name = "cbxHideEmptyKeyPlaces";
            cbxHideEmptyKeyPlaces.Size = new System.Drawing.Size(167, 20);
            cbxHideEmptyKeyPlaces.TabIndex = 11;
            cbxHideEmptyKeyPlaces.Text = "Hide empty key places";
            toolTip.SetToolTip(cbxHideEmptyKeyPlaces, "Check to hide empty key places and show only the ones with a stored user key.");
            cbxHideEmptyKeyPlaces.UseVisualStyleBackColor = true;
            cbxHideEmptyKeyPlaces.CheckedChanged += cbxHideEmptyKeyPlaces_CheckedChanged;
            // dataGridView1
            dataGridView1.AllowUserToAddRows = false;
            dataGridView1.AllowUserToDeleteRows = false;
            dataGridView1.AllowUserToOrderColumns = true;
            dataGridView1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            dataGridView1.AutoGenerateColumns = false;
            dataGridView1.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            dataGridView1.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
            dataGridView1.BorderStyle = BorderStyle.None;
            dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridView1.Columns.AddRange(new DataGridViewColumn[] {
                indexDataGridViewTextBoxColumn,
                TypeString,
                KdfString,
                Fingerprint,
                StorageType});
            dataGridView1.ContextMenuStrip = contextMenuStrip1;
            dataGridView1.DataSource = cUserKeyStoreBindingSource;
            dataGridView1.Location = new System.Drawing.Point(2, -2);
            dataGridView1.Margin = new Padding(4);
            dataGridView1.Name = "dataGridView1";
            dataGridView1.ReadOnly = true;
            dataGridView1.RowHeadersVisible = false;
            dataGridView1.RowHeadersWidth = 51;
            dataGridView1.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dataGridView1.Size = new System.Drawing.Size(574, 580);
            dataGridView1.StandardTab = true;
            dataGridView1.TabIndex = 6;
            dataGridView1.CellDoubleClick += btnSetKey_Click;
            dataGridView1.CellFormatting += dataGridView1_CellFormatting;
            dataGridView1.KeyDown += dataGridView1_KeyDown;
            // contextMenuStrip1
            contextMenuStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            contextMenuStrip1.Items.AddRange(new ToolStripItem[] {
                tsmiDeleteKeys,
                tsmiSetKey,
                tsmiRefresh});
            contextMenuStrip1.Name = "contextMenuStrip1";
            contextMenuStrip1.Size = new System.Drawing.Size(199, 76);
            contextMenuStrip1.Opening += contextMenuStrip1_Opening;
            // tsmiDeleteKeys
            tsmiDeleteKeys.Name = "tsmiDeleteKeys";
            tsmiDeleteKeys.ShortcutKeys = Keys.Delete;
            tsmiDeleteKeys.Size = new System.Drawing.Size(198, 24);
            tsmiDeleteKeys.Text = "Delete Key(s)";
            tsmiDeleteKeys.Click += btnDelete_Click;
            // tsmiSetKey
            tsmiSetKey.Name = "tsmiSetKey";
            tsmiSetKey.ShortcutKeys = Keys.Control | Keys.S;
            tsmiSetKey.Size = new System.Drawing.Size(198, 24);
            tsmiSetKey.Text = "Set Key";
            tsmiSetKey.Click += btnSetKey_Click;
            // tsmiRefresh
            tsmiRefresh.Name = "tsmiRefresh";
            tsmiRefresh.ShortcutKeys = Keys.F5;
            tsmiRefresh.Size = new System.Drawing.Size(198, 24);
            tsmiRefresh.Text = "Refresh";
            tsmiRefresh.Click += btnRefresh_Click;
            // cUserKeyStoreBindingSource
            cUserKeyStoreBindingSource.DataSource = typeof(CUserKeyStore);
            // btnRefresh
            btnRefresh.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnRefresh.BackColor = System.Drawing.SystemColors.Control;
            btnRefresh.Location = new System.Drawing.Point(356, 611);
            btnRefresh.Margin = new Padding(4);
            btnRefresh.Name = "btnRefresh";
            btnRefresh.Size = new System.Drawing.Size(97, 28);
            btnRefresh.TabIndex = 10;
            btnRefresh.Text = "Refresh";
            btnRefresh.UseVisualStyleBackColor = false;
            btnRefresh.Click += btnRefresh_Click;
            // indexDataGridViewTextBoxColumn
            indexDataGridViewTextBoxColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            indexDataGridViewTextBoxColumn.DataPropertyName = "Index";
            indexDataGridViewTextBoxColumn.HeaderText = "Index";
            indexDataGridViewTextBoxColumn.MinimumWidth = 50;
            indexDataGridViewTextBoxColumn.Name = "indexDataGridViewTextBoxColumn";
            indexDataGridViewTextBoxColumn.ReadOnly = true;
            indexDataGridViewTextBoxColumn.ToolTipText = "Index of the key storage";
            indexDataGridViewTextBoxColumn.Width = 50;
            // TypeString
            TypeString.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            TypeString.DataPropertyName = "TypeString";
            TypeString.HeaderText = "Type";
            TypeString.MinimumWidth = 100;
            TypeString.Name = "TypeString";
            TypeString.ReadOnly = true;
            TypeString.ToolTipText = "Type of stored key";
            TypeString.Width = 120;
            // KdfString
            KdfString.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            KdfString.DataPropertyName = "KdfString";
            KdfString.HeaderText = "Usage";
            KdfString.MinimumWidth = 100;
            KdfString.Name = "KdfString";
            KdfString.ReadOnly = true;
            KdfString.ToolTipText = "Key derive function or usage";
            KdfString.Width = 160;
            // Fingerprint
            Fingerprint.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            Fingerprint.DataPropertyName = "Fingerprint";
            Fingerprint.HeaderText = "Fingerprint";
            Fingerprint.MinimumWidth = 6;
            Fingerprint.Name = "Fingerprint";
            Fingerprint.ReadOnly = true;
            Fingerprint.ToolTipText = "Key fingerprint";
            Fingerprint.Width = 130;
            // StorageType
            StorageType.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            StorageType.DataPropertyName = "StorageType";
            StorageType.HeaderText = "Storage Type";
            StorageType.MinimumWidth = 100;
            StorageType.Name = "StorageType";
            StorageType.ReadOnly = true;
            // FormShowKeyStore
            AcceptButton = btnOK;
            CancelButton = btnOK;
            AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(578, 653);
            Controls.Add(cbxHideEmptyKeyPlaces);
            Controls.Add(btnRefresh);
            Controls.Add(dataGridView1);
            Controls.Add(btnOK);
            Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            Margin = new Padding(4);
            MaximizeBox = false;
            MinimizeBox = false;
            MinimumSize = new System.Drawing.Size(450, 500);
            Name = "FormShowKeyStore";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Show User Key Store";
            Shown += FormShowKeyStore_Shown;
            ((ISupportInitialize)dataGridView1).EndInit();
            contextMenuStrip1.ResumeLayout(false);
            ((ISupportInitialize)cUserKeyStoreBindingSource).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
    }
}
