/*
 * A modal dialog for one tag of a detailed VCP download. The constructor shows the data row only
 * when the tag takes accept data, filling it from the tag's current data as hex or UTF-8. Each
 * edit is parsed and length-checked, and valid bytes are written straight into the tag's
 * AcceptTagCmdInfo.Data, so Accept sends the last valid input. Accept calls the delegate and
 * closes with OK only when the reader accepted; otherwise the reader's answer is added to the text
 * shown.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using FlasherBL;
using FlasherBL.VCP;

namespace FlasherGUI.Forms
{
    /// <summary>
    /// Detailed VCP download: shows one loaded tag with the reader's answer and lets the user
    /// accept it (with accept data where the tag takes some), go on without accepting
    /// (DialogResult.Ignore), go back to the previous tag (DialogResult.Retry, if allowed) or
    /// cancel the download.
    /// </summary>
    public class FormVcpAccept : Form
    {
        private readonly CVcpTag _tag;
        private readonly CFlasherVCP.AcceptTagDelegate _acceptTagDelegate;
        private TextBox tbxInfo;
        private Label lblData;
        private TextBox tbxData;
        private Button btnPrevious;
        private Button btnAccept;
        private Button btnNext;
        private Button btnCancel;
        private ToolTip toolTip;

        public FormVcpAccept(CVcpTag tag, CFlasherVCP.AcceptTagDelegate acceptTagDelegate, bool allowPrevious)
        {
            InitializeComponent();
            _tag = tag;
            _acceptTagDelegate = acceptTagDelegate;
            Text = string.Format("{0} {1} (Label: {2})", tag.ID, tag.Name, tag.LabelStr);
            btnPrevious.Visible = allowPrevious;
            // MaxDataLength 0 means the tag takes no data; the data box stays hidden and Accept
            // starts enabled.
            bool takesData = tag.AcceptTagCmdInfo.MaxDataLength > 0;
            lblData.Visible = takesData;
            tbxData.Visible = takesData;
            if (takesData)
            {
                lblData.Text = string.Format("Accept data ({0}):", tag.AcceptTagCmdInfo.Encoding);
                toolTip.SetToolTip(tbxData, tag.AcceptTagCmdInfo.ToolTip);
                // Setting Text raises tbxData_TextChanged, so the starting data is checked at once
                // and Accept is disabled if it is out of range.
                tbxData.Text = (tag.AcceptTagCmdInfo.Encoding == CVcpTag.CAcceptTagCmdInfo.EEncoding.Hex)
                    ? new CByteArray(tag.AcceptTagCmdInfo.Data).ToString(" ")
                    : Encoding.UTF8.GetString(tag.AcceptTagCmdInfo.Data);
            }
            ShowInfo(null);
        }

        /// <summary>
        /// Builds the text from optional plain tag info, the reader's answer and, when acceptInfo
        /// is not null, an Accept section, with blank lines between the parts.
        /// </summary>
        private void ShowInfo(string acceptInfo)
        {
            StringBuilder sb = new StringBuilder();
            if (!string.IsNullOrEmpty(_tag.PlainTagInfo))
            {
                sb.AppendLine(_tag.PlainTagInfo).AppendLine();
            }
            sb.AppendLine("Reader:").AppendLine(_tag.GetTagRspInfo);
            if (acceptInfo != null)
            {
                sb.AppendLine().AppendLine("Accept:").AppendLine(acceptInfo);
            }
            tbxInfo.Text = sb.ToString();
        }

        private void tbxData_TextChanged(object sender, EventArgs e)
        {
            try
            {
                byte[] data = (_tag.AcceptTagCmdInfo.Encoding == CVcpTag.CAcceptTagCmdInfo.EEncoding.Hex)
                    ? new CByteArray(tbxData.Text).ToArray()
                    : Encoding.UTF8.GetBytes(tbxData.Text);
                // With MinDataLength 2 and MaxDataLength 4, "01 02 03 04 05" gives 5 bytes and is
                // rejected; parse errors end in the same catch.
                if (data.Length < _tag.AcceptTagCmdInfo.MinDataLength || data.Length > _tag.AcceptTagCmdInfo.MaxDataLength)
                {
                    throw new FormatException();
                }
                _tag.AcceptTagCmdInfo.Data = data;
                tbxData.BackColor = SystemColors.Window;
                btnAccept.Enabled = true;
            }
            catch
            {
                // Data keeps its last valid value while the text is rejected.
                tbxData.BackColor = Color.Red;
                btnAccept.Enabled = false;
            }
        }

        private void btnAccept_Click(object sender, EventArgs e)
        {
            using (new CursorWait())
            {
                _acceptTagDelegate.Invoke(_tag);
            }
            if (_tag.IsAcceptTagStatusOK)
            {
                DialogResult = DialogResult.OK;
            }
            else
            {
                // Stays open with the reader's answer; Next goes on without the tag.
                ShowInfo(_tag.AcceptTagRspInfo);
                btnNext.Select();
            }
        }

        /// <summary>
        /// Accept has no DialogResult and closes only through btnAccept_Click; Previous (Retry),
        /// Next (Ignore) and Cancel close by their DialogResult, and Enter presses Accept.
        /// </summary>
        private void InitializeComponent()
        {
            tbxInfo = new TextBox();
            lblData = new Label();
            tbxData = new TextBox();
            btnPrevious = new Button();
            btnAccept = new Button();
            btnNext = new Button();
            btnCancel = new Button();
            toolTip = new ToolTip();
            SuspendLayout();
            // tbxInfo
            tbxInfo.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tbxInfo.Font = new Font(FontFamily.GenericMonospace, 9F);
            tbxInfo.Location = new Point(8, 8);
            tbxInfo.Multiline = true;
            tbxInfo.Name = "tbxInfo";
            tbxInfo.ReadOnly = true;
            tbxInfo.ScrollBars = ScrollBars.Both;
            tbxInfo.Size = new Size(424, 190);
            tbxInfo.TabStop = false;
            tbxInfo.WordWrap = false;
            // lblData
            lblData.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            lblData.AutoSize = true;
            lblData.Location = new Point(8, 210);
            lblData.Name = "lblData";
            // tbxData
            tbxData.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tbxData.Location = new Point(130, 207);
            tbxData.Name = "tbxData";
            tbxData.Size = new Size(302, 20);
            tbxData.TabIndex = 0;
            tbxData.TextChanged += new EventHandler(tbxData_TextChanged);
            // btnPrevious
            btnPrevious.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            btnPrevious.DialogResult = DialogResult.Retry;
            btnPrevious.Location = new Point(8, 238);
            btnPrevious.Name = "btnPrevious";
            btnPrevious.Size = new Size(85, 26);
            btnPrevious.TabIndex = 1;
            btnPrevious.Text = "< Previous";
            toolTip.SetToolTip(btnPrevious, "Go back to the previous tag.");
            // btnAccept
            btnAccept.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnAccept.Location = new Point(167, 238);
            btnAccept.Name = "btnAccept";
            btnAccept.Size = new Size(85, 26);
            btnAccept.TabIndex = 2;
            btnAccept.Text = "Accept";
            toolTip.SetToolTip(btnAccept, "Accept this tag and go to the next one.");
            btnAccept.Click += new EventHandler(btnAccept_Click);
            // btnNext
            btnNext.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnNext.DialogResult = DialogResult.Ignore;
            btnNext.Location = new Point(257, 238);
            btnNext.Name = "btnNext";
            btnNext.Size = new Size(85, 26);
            btnNext.TabIndex = 3;
            btnNext.Text = "Next >";
            toolTip.SetToolTip(btnNext, "Go to the next tag without accepting this one.");
            // btnCancel
            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(347, 238);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(85, 26);
            btnCancel.TabIndex = 4;
            btnCancel.Text = "Cancel";
            toolTip.SetToolTip(btnCancel, "Cancel the download.");
            // FormVcpAccept
            AcceptButton = btnAccept;
            CancelButton = btnCancel;
            ClientSize = new Size(440, 272);
            Controls.Add(tbxInfo);
            Controls.Add(lblData);
            Controls.Add(tbxData);
            Controls.Add(btnPrevious);
            Controls.Add(btnAccept);
            Controls.Add(btnNext);
            Controls.Add(btnCancel);
            MaximizeBox = false;
            MinimizeBox = false;
            MinimumSize = new Size(400, 240);
            Name = "FormVcpAccept";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
