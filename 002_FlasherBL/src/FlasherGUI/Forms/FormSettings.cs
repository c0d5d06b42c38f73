/*
 * A dialog for one shared setting, the VCP flasher type held in CSettingsBL.Instance. The
 * constructor shows Simple only for that exact value and Detailed for any other. OK writes the
 * choice before the dialog closes through its DialogResult, and Cancel leaves the setting as it
 * was.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using FlasherBL;

namespace FlasherGUI.Forms
{
    /// <summary>
    /// Developer settings: how a VCP package is downloaded. OK applies the choice; it is stored
    /// with the settings when Flasher Pro closes.
    /// </summary>
    public class FormSettings : Form
    {
        private GroupBox gbxVcpFlasher;
        private RadioButton rbSimple;
        private RadioButton rbDetailed;
        private Button btnOK;
        private Button btnCancel;

        public FormSettings()
        {
            InitializeComponent();
            rbSimple.Checked = CSettingsBL.Instance.VcpFlasherType == CSettingsBL.EVcpFlasherType.Simple;
            rbDetailed.Checked = !rbSimple.Checked;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Runs before the dialog closes with OK.
            CSettingsBL.Instance.VcpFlasherType = rbDetailed.Checked ? CSettingsBL.EVcpFlasherType.Detailed : CSettingsBL.EVcpFlasherType.Simple;
        }

        private void InitializeComponent()
        {
            gbxVcpFlasher = new GroupBox();
            rbSimple = new RadioButton();
            rbDetailed = new RadioButton();
            btnOK = new Button();
            btnCancel = new Button();
            gbxVcpFlasher.SuspendLayout();
            SuspendLayout();
            // rbSimple
            rbSimple.AutoSize = true;
            rbSimple.Location = new Point(12, 22);
            rbSimple.Name = "rbSimple";
            rbSimple.TabIndex = 0;
            rbSimple.Text = "Simple: load all tags, ask only where the reader needs data";
            // rbDetailed
            rbDetailed.AutoSize = true;
            rbDetailed.Location = new Point(12, 46);
            rbDetailed.Name = "rbDetailed";
            rbDetailed.TabIndex = 1;
            rbDetailed.Text = "Detailed: show and accept each tag, with a way back";
            // gbxVcpFlasher
            gbxVcpFlasher.Controls.Add(rbSimple);
            gbxVcpFlasher.Controls.Add(rbDetailed);
            gbxVcpFlasher.Location = new Point(12, 12);
            gbxVcpFlasher.Name = "gbxVcpFlasher";
            gbxVcpFlasher.Size = new Size(380, 76);
            gbxVcpFlasher.TabStop = false;
            gbxVcpFlasher.Text = "VCP download";
            // btnOK
            btnOK.DialogResult = DialogResult.OK;
            btnOK.Location = new Point(212, 100);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(85, 26);
            btnOK.TabIndex = 2;
            btnOK.Text = "OK";
            btnOK.Click += new EventHandler(btnOK_Click);
            // btnCancel
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(307, 100);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(85, 26);
            btnCancel.TabIndex = 3;
            btnCancel.Text = "Cancel";
            // FormSettings
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new Size(404, 138);
            Controls.Add(gbxVcpFlasher);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormSettings";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Settings";
            gbxVcpFlasher.ResumeLayout(false);
            gbxVcpFlasher.PerformLayout();
            ResumeLayout(false);
        }
    }
}
