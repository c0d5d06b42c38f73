/*
 * Shows the logger's shared entry list in a read-only grid and lets the user choose, with three
 * check boxes, which entry kinds the logger shows. The constructor binds the grid to
 * CLogger.Instance.LogList and restores the boxes from CSettings. CheckedChanged then pushes their
 * states into CLogger.Instance.ShownLogTypes, on that first run and on every later toggle. Closing
 * writes the box states, size and location back to CSettings, and each cell is colored from the
 * row's hidden Type column.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FlasherBL;

namespace FlasherGUI.Forms
{
    public class FormLog : Form
    {
        private IContainer components;
        private DataGridView dataGridView1;
        private CheckBox cbxShowFrames;
        private GroupBox groupBox1;
        private CheckBox cbxShowInfo;
        private CheckBox cbxShowRawData;
        private Button btnClose;
        private BindingSource bsLogger;
        private DataGridViewTextBoxColumn timeDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn typeStrDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn typeDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn detailsDataGridViewTextBoxColumn;

        public FormLog()
        {
            InitializeComponent();
            // Replaces the design-time DataSource, typeof(CLogObject), with the live list; the
            // columns stay bound through their DataPropertyName values Time, TypeStr, Type and
            // Details.
            bsLogger.DataSource = CLogger.Instance.LogList;
            // Handlers are attached before the saved states are applied so restored values reach
            // the logger.
            cbxShowInfo.CheckedChanged += new EventHandler(CheckedChanged);
            cbxShowFrames.CheckedChanged += new EventHandler(CheckedChanged);
            cbxShowRawData.CheckedChanged += new EventHandler(CheckedChanged);
            cbxShowFrames.Checked    = CSettings.Instance.ShowLoggedFrames;
            cbxShowRawData.Checked   = CSettings.Instance.ShowLoggedRawData;
            cbxShowInfo.Checked      = CSettings.Instance.ShowLoggedInfos;
            // A box whose saved value is false raises no event, because Checked already starts
            // false, so all three states are handed to the logger once more.
            CheckedChanged(this, EventArgs.Empty);
        }

        private void FormLog_Load(object sender, EventArgs e)
        {
            // Only the size is applied here, since StartPosition is CenterParent; the MinimumSize
            // of 500x298 still limits a smaller saved size.
            Size = CSettings.Instance.FormLogSize;
        }

        private void CheckedChanged(object sender, EventArgs e)
        {
            // Starts from the logger's current flags, so bits outside the three groups, such as
            // ERROR_INFO, are kept, and each box only sets or clears its own group. Example: with
            // frames off and raw data and info on, TX_FRAME, RX_FRAME_GOOD and RX_FRAME_BAD are
            // cleared, TX_DATA, RX_DATA and PROGRESS_INFO are set, and every other bit stays as it
            // was.
            CLogObject.EType flags = CLogger.Instance.ShownLogTypes;
            if (cbxShowFrames.Checked)
            {
                flags |= CLogObject.EType.TX_FRAME | CLogObject.EType.RX_FRAME_GOOD | CLogObject.EType.RX_FRAME_BAD ;
            }
            else
            {
                flags &=  ~ (CLogObject.EType.TX_FRAME | CLogObject.EType.RX_FRAME_GOOD | CLogObject.EType.RX_FRAME_BAD );                
            }
            if (cbxShowRawData.Checked)
            {
                flags |= CLogObject.EType.TX_DATA | CLogObject.EType.RX_DATA ;
            }
            else
            {
                flags &= ~(CLogObject.EType.RX_DATA | CLogObject.EType.TX_DATA );
            }
            if (cbxShowInfo.Checked)
            {
                flags |= CLogObject.EType.PROGRESS_INFO ; 
            }
            else
            {
                flags &= ~CLogObject.EType.PROGRESS_INFO ;
            }
            CLogger.Instance.ShownLogTypes = flags;
        }

        private void FormLog_FormClosing(object sender, FormClosingEventArgs e)
        {
            CSettings.Instance.ShowLoggedFrames = cbxShowFrames.Checked;
            CSettings.Instance.ShowLoggedRawData = cbxShowRawData.Checked;
            CSettings.Instance.ShowLoggedInfos = cbxShowInfo.Checked;
            CSettings.Instance.FormLogSize = Size;
            CSettings.Instance.FormLogLocation = Location;
        }


        private void dataGridView1_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            try
            {
                // Column 2 is the hidden column bound to Type, so the enum value can be read even
                // though it is not displayed. If the value is null or not an EType, the cast
                // throws and the empty catch leaves the cell's style unchanged.
                CLogObject.EType type = (CLogObject.EType)dataGridView1[2, e.RowIndex].Value;
                // Only exact single values match, so any other value, including a combination of
                // flags, gets the form's default fore color. Every cell of a row reads the same
                // Type, so the whole row shares one color.
                switch (type)
                {
                    case CLogObject.EType.PROGRESS_INFO : e.CellStyle.ForeColor = Color.Blue ; break;
                    case CLogObject.EType.RX_FRAME_BAD : e.CellStyle.ForeColor = Color.Orange ; break;
                    case CLogObject.EType.ERROR_INFO    : e.CellStyle.ForeColor = Color.Red ; break;
                    default                      : e.CellStyle.ForeColor = DefaultForeColor; break;
                }
            }
            catch
            {
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormLog));
            dataGridView1 = new DataGridView();
            timeDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            typeStrDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            typeDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            detailsDataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
            bsLogger = new BindingSource(components);
            cbxShowFrames = new CheckBox();
            groupBox1 = new GroupBox();
            cbxShowInfo = new CheckBox();
            cbxShowRawData = new CheckBox();
            btnClose = new Button();
            ((ISupportInitialize)dataGridView1).BeginInit();
            ((ISupportInitialize)bsLogger).BeginInit();
            groupBox1.SuspendLayout();
            SuspendLayout();
            // 
            // dataGridView1
            // 
            dataGridView1.AllowUserToAddRows = false;
            dataGridView1.AllowUserToDeleteRows = false;
            dataGridView1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            dataGridView1.AutoGenerateColumns = false;
            dataGridView1.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            dataGridView1.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
            dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridView1.Columns.AddRange(new DataGridViewColumn[] {
                timeDataGridViewTextBoxColumn,
                typeStrDataGridViewTextBoxColumn,
                typeDataGridViewTextBoxColumn,
                detailsDataGridViewTextBoxColumn});
            dataGridView1.DataSource = bsLogger;
            dataGridView1.Location = new Point(0, 0);
            dataGridView1.Name = "dataGridView1";
            dataGridView1.ReadOnly = true;
            dataGridView1.RowHeadersVisible = false;
            dataGridView1.Size = new Size(492, 205);
            dataGridView1.TabIndex = 0;
            dataGridView1.CellFormatting += new DataGridViewCellFormattingEventHandler(dataGridView1_CellFormatting);
            // 
            // timeDataGridViewTextBoxColumn
            // 
            timeDataGridViewTextBoxColumn.DataPropertyName = "Time";
            timeDataGridViewTextBoxColumn.HeaderText = "Time";
            timeDataGridViewTextBoxColumn.Name = "timeDataGridViewTextBoxColumn";
            timeDataGridViewTextBoxColumn.ReadOnly = true;
            timeDataGridViewTextBoxColumn.Width = 55;
            // 
            // typeStrDataGridViewTextBoxColumn
            // 
            typeStrDataGridViewTextBoxColumn.DataPropertyName = "TypeStr";
            typeStrDataGridViewTextBoxColumn.HeaderText = "Type";
            typeStrDataGridViewTextBoxColumn.Name = "typeStrDataGridViewTextBoxColumn";
            typeStrDataGridViewTextBoxColumn.ReadOnly = true;
            typeStrDataGridViewTextBoxColumn.Width = 56;
            // 
            // typeDataGridViewTextBoxColumn
            // 
            typeDataGridViewTextBoxColumn.DataPropertyName = "Type";
            typeDataGridViewTextBoxColumn.HeaderText = "Type";
            typeDataGridViewTextBoxColumn.Name = "typeDataGridViewTextBoxColumn";
            typeDataGridViewTextBoxColumn.ReadOnly = true;
            typeDataGridViewTextBoxColumn.Visible = false;
            typeDataGridViewTextBoxColumn.Width = 65;
            // 
            // detailsDataGridViewTextBoxColumn
            // 
            detailsDataGridViewTextBoxColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            detailsDataGridViewTextBoxColumn.DataPropertyName = "Details";
            detailsDataGridViewTextBoxColumn.HeaderText = "Details";
            detailsDataGridViewTextBoxColumn.Name = "detailsDataGridViewTextBoxColumn";
            detailsDataGridViewTextBoxColumn.ReadOnly = true;
            // 
            // bsLogger
            // 
            bsLogger.AllowNew = false;
            bsLogger.DataSource = typeof(CLogObject);
            // 
            // cbxShowFrames
            // 
            cbxShowFrames.AutoSize = true;
            cbxShowFrames.CheckAlign = ContentAlignment.MiddleRight;
            cbxShowFrames.Location = new Point(11, 23);
            cbxShowFrames.Name = "cbxShowFrames";
            cbxShowFrames.Size = new Size(131, 17);
            cbxShowFrames.TabIndex = 0;
            cbxShowFrames.Text = "ZENDENIX TX/RX Frames";
            cbxShowFrames.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            groupBox1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            groupBox1.Controls.Add(cbxShowInfo);
            groupBox1.Controls.Add(cbxShowRawData);
            groupBox1.Controls.Add(cbxShowFrames);
            groupBox1.Location = new Point(4, 211);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new Size(378, 52);
            groupBox1.TabIndex = 2;
            groupBox1.TabStop = false;
            groupBox1.Text = "Shown Log Types";
            // 
            // cbxShowInfo
            // 
            cbxShowInfo.AutoSize = true;
            cbxShowInfo.CheckAlign = ContentAlignment.MiddleRight;
            cbxShowInfo.Location = new Point(311, 23);
            cbxShowInfo.Name = "cbxShowInfo";
            cbxShowInfo.Size = new Size(44, 17);
            cbxShowInfo.TabIndex = 2;
            cbxShowInfo.Text = "Info";
            cbxShowInfo.UseVisualStyleBackColor = true;
            // 
            // cbxShowRawData
            // 
            cbxShowRawData.AutoSize = true;
            cbxShowRawData.CheckAlign = ContentAlignment.MiddleRight;
            cbxShowRawData.Location = new Point(170, 23);
            cbxShowRawData.Name = "cbxShowRawData";
            cbxShowRawData.Size = new Size(111, 17);
            cbxShowRawData.TabIndex = 1;
            cbxShowRawData.Text = "Raw TX/RX Data";
            cbxShowRawData.UseVisualStyleBackColor = true;
            // 
            // btnClose
            // 
            btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnClose.BackColor = SystemColors.Control;
            btnClose.DialogResult = DialogResult.OK;
            btnClose.Location = new Point(399, 228);
            btnClose.Name = "btnClose";
            btnClose.Size = new Size(81, 26);
            btnClose.TabIndex = 1;
            btnClose.Text = "Close";
            btnClose.UseVisualStyleBackColor = false;
            // 
            // FormLog
            // 
            AcceptButton = btnClose;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnClose;
            ClientSize = new Size(492, 268);
            Controls.Add(btnClose);
            Controls.Add(groupBox1);
            Controls.Add(dataGridView1);
            Icon = (Icon)resources.GetObject("$this.Icon");
            MaximizeBox = false;
            MinimizeBox = false;
            MinimumSize = new Size(500, 298);
            Name = "FormLog";
            ShowInTaskbar = false;
            SizeGripStyle = SizeGripStyle.Hide;
            StartPosition = FormStartPosition.CenterParent;
            Text = "ZENDENIX Flasher Pro Log";
            FormClosing += new FormClosingEventHandler(FormLog_FormClosing);
            Load += new EventHandler(FormLog_Load);
            ((ISupportInitialize)dataGridView1).EndInit();
            ((ISupportInitialize)bsLogger).EndInit();
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            ResumeLayout(false);
        }

    }
}
