namespace FlasherGUI.Forms
{
    partial class FormSelectKeyplace
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.btnOK = new System.Windows.Forms.Button();
            this.lblKeyText = new System.Windows.Forms.Label();
            this.nudKeyPlace = new System.Windows.Forms.NumericUpDown();
            this.cKeyInfoBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.label1 = new System.Windows.Forms.Label();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.btnGetKeyInfo = new System.Windows.Forms.Button();
            this.btnIgnore = new System.Windows.Forms.Button();
            this.lblError = new System.Windows.Forms.Label();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.indexDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.TypeString = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.KdfString = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.StorageType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.lblHexPlace = new System.Windows.Forms.Label();
            this.lblStorageType = new System.Windows.Forms.Label();
            this.cbxEnableKeyIndexSelection = new System.Windows.Forms.CheckBox();
            this.gbxSelectKeyIndex = new System.Windows.Forms.GroupBox();
            ((System.ComponentModel.ISupportInitialize)(this.nudKeyPlace)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cKeyInfoBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.gbxSelectKeyIndex.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.BackColor = System.Drawing.SystemColors.Control;
            this.btnOK.Location = new System.Drawing.Point(389, 507);
            this.btnOK.Margin = new System.Windows.Forms.Padding(4);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(97, 28);
            this.btnOK.TabIndex = 7;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = false;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // lblKeyText
            // 
            this.lblKeyText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lblKeyText.Location = new System.Drawing.Point(11, 11);
            this.lblKeyText.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblKeyText.Name = "lblKeyText";
            this.lblKeyText.Size = new System.Drawing.Size(476, 55);
            this.lblKeyText.TabIndex = 0;
            this.lblKeyText.Text = "Text";
            // 
            // nudKeyPlace
            // 
            this.nudKeyPlace.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.cKeyInfoBindingSource, "Index", true));
            this.nudKeyPlace.Location = new System.Drawing.Point(94, 23);
            this.nudKeyPlace.Margin = new System.Windows.Forms.Padding(4);
            this.nudKeyPlace.Maximum = new decimal(new int[] { 135, 0, 0, 0 });
            this.nudKeyPlace.Name = "nudKeyPlace";
            this.nudKeyPlace.Size = new System.Drawing.Size(71, 22);
            this.nudKeyPlace.TabIndex = 1;
            this.nudKeyPlace.ValueChanged += new System.EventHandler(this.nudKeyPlace_ValueChanged);
            this.nudKeyPlace.TextChanged += new System.EventHandler(this.nudKeyPlace_TextChanged);
            // 
            // cKeyInfoBindingSource
            // 
            this.cKeyInfoBindingSource.DataSource = typeof(FlasherBL.VCP.CKeyInfo);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 25);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(69, 17);
            this.label1.TabIndex = 0;
            this.label1.Text = "Key index";
            // 
            // toolTip
            // 
            this.toolTip.AutomaticDelay = 100;
            this.toolTip.AutoPopDelay = 20000;
            this.toolTip.InitialDelay = 20;
            this.toolTip.ReshowDelay = 20;
            // 
            // btnGetKeyInfo
            // 
            this.btnGetKeyInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnGetKeyInfo.BackColor = System.Drawing.SystemColors.Control;
            this.btnGetKeyInfo.Location = new System.Drawing.Point(366, 102);
            this.btnGetKeyInfo.Margin = new System.Windows.Forms.Padding(4);
            this.btnGetKeyInfo.Name = "btnGetKeyInfo";
            this.btnGetKeyInfo.Size = new System.Drawing.Size(120, 28);
            this.btnGetKeyInfo.TabIndex = 3;
            this.btnGetKeyInfo.Text = "Get Key Info";
            this.toolTip.SetToolTip(this.btnGetKeyInfo, "Press this button to get info of each key in the user key storage.");
            this.btnGetKeyInfo.UseVisualStyleBackColor = false;
            this.btnGetKeyInfo.Click += new System.EventHandler(this.btnGetKeyInfo_Click);
            // 
            // btnIgnore
            // 
            this.btnIgnore.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnIgnore.BackColor = System.Drawing.SystemColors.Control;
            this.btnIgnore.DialogResult = System.Windows.Forms.DialogResult.Ignore;
            this.btnIgnore.Location = new System.Drawing.Point(280, 507);
            this.btnIgnore.Margin = new System.Windows.Forms.Padding(4);
            this.btnIgnore.Name = "btnIgnore";
            this.btnIgnore.Size = new System.Drawing.Size(97, 28);
            this.btnIgnore.TabIndex = 6;
            this.btnIgnore.Text = "Skip";
            this.toolTip.SetToolTip(this.btnIgnore, "Do not accept this tag.");
            this.btnIgnore.UseVisualStyleBackColor = false;
            // 
            // lblError
            // 
            this.lblError.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lblError.AutoSize = true;
            this.lblError.Location = new System.Drawing.Point(11, 474);
            this.lblError.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblError.Name = "lblError";
            this.lblError.Size = new System.Drawing.Size(40, 17);
            this.lblError.TabIndex = 5;
            this.lblError.Text = "Error";
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridView1.AutoGenerateColumns = false;
            this.dataGridView1.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.dataGridView1.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.dataGridView1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.indexDataGridViewTextBoxColumn,
            this.TypeString,
            this.KdfString,
            this.StorageType});
            this.dataGridView1.DataSource = this.cKeyInfoBindingSource;
            this.dataGridView1.Location = new System.Drawing.Point(11, 157);
            this.dataGridView1.Margin = new System.Windows.Forms.Padding(4);
            this.dataGridView1.MultiSelect = false;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.RowHeadersWidth = 51;
            this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView1.Size = new System.Drawing.Size(476, 302);
            this.dataGridView1.StandardTab = true;
            this.dataGridView1.TabIndex = 4;
            this.dataGridView1.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.dataGridView1_CellFormatting);
            this.dataGridView1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dataGridView1_KeyDown);
            // 
            // indexDataGridViewTextBoxColumn
            // 
            this.indexDataGridViewTextBoxColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.indexDataGridViewTextBoxColumn.DataPropertyName = "Index";
            this.indexDataGridViewTextBoxColumn.HeaderText = "Index";
            this.indexDataGridViewTextBoxColumn.MinimumWidth = 6;
            this.indexDataGridViewTextBoxColumn.Name = "indexDataGridViewTextBoxColumn";
            this.indexDataGridViewTextBoxColumn.ReadOnly = true;
            this.indexDataGridViewTextBoxColumn.ToolTipText = "Index of the key storage";
            this.indexDataGridViewTextBoxColumn.Width = 66;
            // 
            // TypeString
            // 
            this.TypeString.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.TypeString.DataPropertyName = "TypeString";
            this.TypeString.HeaderText = "Type";
            this.TypeString.MinimumWidth = 6;
            this.TypeString.Name = "TypeString";
            this.TypeString.ReadOnly = true;
            this.TypeString.ToolTipText = "Type of stored key";
            this.TypeString.Width = 65;
            // 
            // KdfString
            // 
            this.KdfString.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.KdfString.DataPropertyName = "KdfString";
            this.KdfString.HeaderText = "Usage";
            this.KdfString.MinimumWidth = 6;
            this.KdfString.Name = "KdfString";
            this.KdfString.ReadOnly = true;
            this.KdfString.ToolTipText = "Key derive function or usage";
            this.KdfString.Width = 74;
            // 
            // StorageType
            // 
            this.StorageType.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.StorageType.DataPropertyName = "StorageType";
            this.StorageType.HeaderText = "Storage Type";
            this.StorageType.MinimumWidth = 6;
            this.StorageType.Name = "StorageType";
            this.StorageType.ReadOnly = true;
            // 
            // lblHexPlace
            // 
            this.lblHexPlace.Location = new System.Drawing.Point(173, 22);
            this.lblHexPlace.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblHexPlace.Name = "lblHexPlace";
            this.lblHexPlace.Size = new System.Drawing.Size(52, 22);
            this.lblHexPlace.TabIndex = 2;
            this.lblHexPlace.Text = "Hex";
            this.lblHexPlace.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblStorageType
            // 
            this.lblStorageType.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.cKeyInfoBindingSource, "StorageType", true));
            this.lblStorageType.Location = new System.Drawing.Point(216, 22);
            this.lblStorageType.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblStorageType.Name = "lblStorageType";
            this.lblStorageType.Size = new System.Drawing.Size(89, 22);
            this.lblStorageType.TabIndex = 3;
            this.lblStorageType.Text = "Storage type";
            this.lblStorageType.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cbxEnableKeyIndexSelection
            // 
            this.cbxEnableKeyIndexSelection.AutoSize = true;
            this.cbxEnableKeyIndexSelection.Checked = true;
            this.cbxEnableKeyIndexSelection.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbxEnableKeyIndexSelection.Location = new System.Drawing.Point(20, 79);
            this.cbxEnableKeyIndexSelection.Name = "cbxEnableKeyIndexSelection";
            this.cbxEnableKeyIndexSelection.Size = new System.Drawing.Size(197, 21);
            this.cbxEnableKeyIndexSelection.TabIndex = 1;
            this.cbxEnableKeyIndexSelection.Text = "Enable key index selection";
            this.cbxEnableKeyIndexSelection.UseVisualStyleBackColor = true;
            this.cbxEnableKeyIndexSelection.Visible = false;
            this.cbxEnableKeyIndexSelection.CheckedChanged += new System.EventHandler(this.cbxEnableKeyIndexSelection_CheckedChanged);
            // 
            // gbxSelectKeyIndex
            // 
            this.gbxSelectKeyIndex.Controls.Add(this.lblStorageType);
            this.gbxSelectKeyIndex.Controls.Add(this.lblHexPlace);
            this.gbxSelectKeyIndex.Controls.Add(this.label1);
            this.gbxSelectKeyIndex.Controls.Add(this.nudKeyPlace);
            this.gbxSelectKeyIndex.Location = new System.Drawing.Point(11, 83);
            this.gbxSelectKeyIndex.Name = "gbxSelectKeyIndex";
            this.gbxSelectKeyIndex.Size = new System.Drawing.Size(322, 57);
            this.gbxSelectKeyIndex.TabIndex = 2;
            this.gbxSelectKeyIndex.TabStop = false;
            // 
            // FormSelectKeyplace
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(495, 549);
            this.Controls.Add(this.cbxEnableKeyIndexSelection);
            this.Controls.Add(this.btnGetKeyInfo);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.btnIgnore);
            this.Controls.Add(this.lblError);
            this.Controls.Add(this.lblKeyText);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.gbxSelectKeyIndex);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(485, 294);
            this.Name = "FormSelectKeyplace";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Select Key Place";
            ((System.ComponentModel.ISupportInitialize)(this.nudKeyPlace)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cKeyInfoBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.gbxSelectKeyIndex.ResumeLayout(false);
            this.gbxSelectKeyIndex.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Label lblKeyText;
        private System.Windows.Forms.NumericUpDown nudKeyPlace;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Label lblError;
        private System.Windows.Forms.Button btnIgnore;
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.BindingSource cKeyInfoBindingSource;
        private System.Windows.Forms.Button btnGetKeyInfo;
        private System.Windows.Forms.Label lblHexPlace;
        private System.Windows.Forms.Label lblStorageType;
        private System.Windows.Forms.DataGridViewTextBoxColumn indexDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn TypeString;
        private System.Windows.Forms.DataGridViewTextBoxColumn KdfString;
        private System.Windows.Forms.DataGridViewTextBoxColumn StorageType;
        private System.Windows.Forms.CheckBox cbxEnableKeyIndexSelection;
        private System.Windows.Forms.GroupBox gbxSelectKeyIndex;
    }
}
