/*
 * Collects accept data for a VCP tag: at each edit the typed text is converted to bytes and stored
 * on the tag, and OK hands the tag to the caller's accept delegate. The result is read back from
 * the tag. The dialog closes with OK only when IsAcceptTagStatusOK is set; otherwise it shows the
 * tag's response text and reveals a Skip button that closes it with Ignore.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using FlasherBL;
using FlasherBL.VCP;

namespace FlasherGUI.Forms
{
    public class FormVcpGeneric : Form
    {
        private CVcpTag _tag;
        private CFlasherVCP.AcceptTagDelegate _acceptTagDelegate;
        private IContainer components;
        private TextBox tbxData;
        private Button btnOK;
        private Label lblError;
        private Label label1;
        private ToolTip toolTip;
        private Button btnIgnore;

        public FormVcpGeneric(CVcpTag tag, CFlasherVCP.AcceptTagDelegate acceptTagDelegate)
        {
            InitializeComponent();
            _tag = tag;
            _acceptTagDelegate = acceptTagDelegate;
            label1.Text = String.Format("Flasher Pro does not know this VCP tag and whether it needs accept data.If you know those data, please enter them in {0} format.", _tag.AcceptTagCmdInfo.Encoding.ToString());
            toolTip.SetToolTip(tbxData, tag.AcceptTagCmdInfo.ToolTip);
            lblError.Text = string.Empty;
            lblError.ForeColor = Color.Red;
            Text = String.Format("{0} {1} (Label: {2})", tag.ID, tag.Name, tag.LabelStr);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {        
            // The CursorWait object is disposed when the delegate either returns or throws.
            using(new CursorWait())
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
                // btnOK has no DialogResult, so the dialog stays open after a rejected tag. Skip
                // then closes it with Ignore.
                btnIgnore.Visible = true;
                btnIgnore.Select();
            }
        }

        private void tbxData_TextChanged(object sender, EventArgs e)
        {
            try
            {
                // When the maximum length is 0, the typed text is never stored on the tag, and OK
                // keeps whatever enabled state it already had.
                if(_tag.AcceptTagCmdInfo.MaxDataLength == 0)
                    return;
                switch (_tag.AcceptTagCmdInfo.Encoding)
                {
                    case CVcpTag.CAcceptTagCmdInfo.EEncoding.Hex:
                        // Any exception from parsing or assigning turns the box red and disables
                        // OK. Data then keeps the last value that converted, and OK cannot be
                        // pressed while the text fails to convert.
                        _tag.AcceptTagCmdInfo.Data = new CByteArray(tbxData.Text).ToArray();
                        break;
                    case CVcpTag.CAcceptTagCmdInfo.EEncoding.UTF8:                    
                    // Every encoding other than Hex is stored as UTF-8 bytes.
                    default:              
                        _tag.AcceptTagCmdInfo.Data = Encoding.UTF8.GetBytes(tbxData.Text);
                        break;
                }
                tbxData.BackColor = SystemColors.Window;
                btnOK.Enabled = true;
            }
            catch
            {
                tbxData.BackColor = Color.Red;
                btnOK.Enabled = false;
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
            btnOK = new Button();
            lblError = new Label();
            label1 = new Label();
            toolTip = new ToolTip(components);
            tbxData = new TextBox();
            btnIgnore = new Button();
            SuspendLayout();
            // 
            // btnOK
            // 
            btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnOK.BackColor = SystemColors.Control;
            btnOK.Location = new Point(257, 132);
            btnOK.Margin = new Padding(4);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(97, 28);
            btnOK.TabIndex = 3;
            btnOK.Text = "OK";
            btnOK.UseVisualStyleBackColor = false;
            btnOK.Click += new EventHandler(btnOK_Click);
            // 
            // lblError
            // 
            lblError.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            lblError.AutoSize = true;
            lblError.Location = new Point(12, 77);
            lblError.Margin = new Padding(4, 0, 4, 0);
            lblError.Name = "lblError";
            lblError.Size = new Size(40, 17);
            lblError.TabIndex = 1;
            lblError.Text = "Error";
            // 
            // label1
            // 
            label1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            label1.Location = new Point(12, 11);
            label1.Margin = new Padding(4, 0, 4, 0);
            label1.Name = "label1";
            label1.Size = new Size(343, 56);
            label1.TabIndex = 0;
            label1.Text = "Flasher Pro does not know this VCP tag and whether it needs accept data.\r\n";
            // 
            // tbxData
            // 
            tbxData.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tbxData.Location = new Point(16, 98);
            tbxData.Margin = new Padding(4);
            tbxData.Name = "tbxData";
            tbxData.Size = new Size(337, 22);
            tbxData.TabIndex = 2;
            tbxData.TextChanged += new EventHandler(tbxData_TextChanged);
            // 
            // btnIgnore
            // 
            btnIgnore.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnIgnore.BackColor = SystemColors.Control;
            btnIgnore.DialogResult = DialogResult.Ignore;
            btnIgnore.Location = new Point(152, 130);
            btnIgnore.Margin = new Padding(4);
            btnIgnore.Name = "btnIgnore";
            btnIgnore.Size = new Size(97, 28);
            btnIgnore.TabIndex = 4;
            btnIgnore.Text = "Skip";
            toolTip.SetToolTip(btnIgnore, "Do not accept this tag.");
            btnIgnore.UseVisualStyleBackColor = false;
            btnIgnore.Visible = false;
            // 
            // FormVcpGeneric
            // 
            AcceptButton = btnOK;
            AutoScaleDimensions = new SizeF(8F, 16F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(368, 173);
            Controls.Add(btnIgnore);
            Controls.Add(lblError);
            Controls.Add(label1);
            Controls.Add(btnOK);
            Controls.Add(tbxData);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Margin = new Padding(4);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormVcpGeneric";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Enter Accept Data";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
