/*
 * Checks the typed password's UTF-8 length against the tag's accept-command bounds, then on OK
 * stores its bytes on the tag and runs the accept delegate under a wait cursor. Only an accepted
 * status closes with OK; a rejection shows the tag's response and offers Retry or Skip (Ignore),
 * and Cancel closes at any time.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using FlasherBL.VCP;

namespace FlasherGUI.Forms
{
    /// <summary>
    /// Asks for the password a VCP password tag needs (UTF-8, up to the tag's maximum length, may
    /// be empty) and accepts the tag with it. A rejected password keeps the dialog open to retry
    /// or skip the tag.
    /// </summary>
    public class FormVcpPassword : Form
    {
        private readonly CVcpTag _tag;
        private readonly CFlasherVCP.AcceptTagDelegate _acceptTagDelegate;
        private Label lblText;
        private TextBox tbxPassword;
        private CheckBox cbxShow;
        private Label lblError;
        private Button btnOK;
        private Button btnIgnore;
        private Button btnCancel;

        public FormVcpPassword(CVcpTag tag, CFlasherVCP.AcceptTagDelegate acceptTagDelegate)
        {
            InitializeComponent();
            _tag = tag;
            _acceptTagDelegate = acceptTagDelegate;
            Text = string.Format("{0} {1} (Label: {2})", tag.ID, tag.Name, tag.LabelStr);
            lblError.Text = string.Empty;
            lblError.ForeColor = Color.Red;
        }

        private void tbxPassword_TextChanged(object sender, EventArgs e)
        {
            // Bytes, not characters, are counted: with a maximum of 10, five 'é' (two bytes each)
            // fit but six do not.
            int length = Encoding.UTF8.GetByteCount(tbxPassword.Text);
            // Both bounds are inclusive; outside them the box turns red and OK is disabled.
            bool ok = length <= _tag.AcceptTagCmdInfo.MaxDataLength && length >= _tag.AcceptTagCmdInfo.MinDataLength;
            tbxPassword.BackColor = ok ? SystemColors.Window : Color.Red;
            btnOK.Enabled = ok;
        }

        private void cbxShow_CheckedChanged(object sender, EventArgs e)
        {
            tbxPassword.UseSystemPasswordChar = !cbxShow.Checked;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // The delegate gets only the tag, so the password reaches it through this field.
            _tag.AcceptTagCmdInfo.Data = Encoding.UTF8.GetBytes(tbxPassword.Text);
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
                lblError.Text = _tag.AcceptTagRspInfo;
                btnOK.Text = "Retry";
                btnIgnore.Visible = true;
                // Selecting the rejected text and focusing the box lets the next keystroke replace
                // it.
                tbxPassword.SelectAll();
                tbxPassword.Select();
            }
        }

        private void InitializeComponent()
        {
            lblText = new Label();
            tbxPassword = new TextBox();
            cbxShow = new CheckBox();
            lblError = new Label();
            btnOK = new Button();
            btnIgnore = new Button();
            btnCancel = new Button();
            SuspendLayout();
            // lblText
            lblText.Location = new Point(12, 12);
            lblText.Name = "lblText";
            lblText.Size = new Size(340, 20);
            lblText.Text = "The VCP package is protected. Enter its password:";
            // tbxPassword
            tbxPassword.Location = new Point(15, 36);
            tbxPassword.Name = "tbxPassword";
            tbxPassword.Size = new Size(337, 20);
            tbxPassword.TabIndex = 0;
            tbxPassword.UseSystemPasswordChar = true;
            tbxPassword.TextChanged += new EventHandler(tbxPassword_TextChanged);
            // cbxShow
            cbxShow.AutoSize = true;
            cbxShow.Location = new Point(15, 62);
            cbxShow.Name = "cbxShow";
            cbxShow.TabIndex = 1;
            cbxShow.Text = "Show password";
            cbxShow.CheckedChanged += new EventHandler(cbxShow_CheckedChanged);
            // lblError
            lblError.Location = new Point(12, 86);
            lblError.Name = "lblError";
            lblError.Size = new Size(340, 30);
            // btnOK
            btnOK.Location = new Point(87, 124);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(85, 26);
            btnOK.TabIndex = 2;
            btnOK.Text = "OK";
            btnOK.Click += new EventHandler(btnOK_Click);
            // btnIgnore
            btnIgnore.DialogResult = DialogResult.Ignore;
            btnIgnore.Location = new Point(177, 124);
            btnIgnore.Name = "btnIgnore";
            btnIgnore.Size = new Size(85, 26);
            btnIgnore.TabIndex = 3;
            btnIgnore.Text = "Skip";
            btnIgnore.Visible = false;
            // btnCancel
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(267, 124);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(85, 26);
            btnCancel.TabIndex = 4;
            btnCancel.Text = "Cancel";
            // FormVcpPassword
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new Size(364, 160);
            Controls.Add(lblText);
            Controls.Add(tbxPassword);
            Controls.Add(cbxShow);
            Controls.Add(lblError);
            Controls.Add(btnOK);
            Controls.Add(btnIgnore);
            Controls.Add(btnCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormVcpPassword";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
