/*
 * Builds a fixed-size modal dialog and fills its labels from the executing assembly's attributes,
 * with a fallback when an attribute is missing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace FlasherGUI.Forms
{
    /// <summary>
    /// Product name, version and copyright of Flasher Pro.
    /// </summary>
    public class FormAbout : Form
    {
        private PictureBox pbxLogo;
        private Label lblProduct;
        private Label lblVersion;
        private Label lblCopyright;
        private Button btnOK;

        public FormAbout()
        {
            InitializeComponent();
            Assembly assembly = typeof(FormAbout).Assembly;
            string product = assembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? Application.ProductName;
            Text = "About " + product;
            lblProduct.Text = product;
            // Without an informational version, this falls back to the assembly version, whose
            // ToString gives four dotted parts.
            lblVersion.Text = "Version " + (assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion
                ?? assembly.GetName().Version.ToString());
            lblCopyright.Text = assembly.GetCustomAttribute<AssemblyCopyrightAttribute>()?.Copyright ?? string.Empty;
        }

        private void InitializeComponent()
        {
            pbxLogo = new PictureBox();
            lblProduct = new Label();
            lblVersion = new Label();
            lblCopyright = new Label();
            btnOK = new Button();
            ((ISupportInitialize)pbxLogo).BeginInit();
            SuspendLayout();
            // pbxLogo
            pbxLogo.Image = Properties.Resources.ZENDENIX_Logo1;
            pbxLogo.Location = new Point(16, 16);
            pbxLogo.Name = "pbxLogo";
            pbxLogo.Size = new Size(132, 27);
            pbxLogo.SizeMode = PictureBoxSizeMode.Zoom;
            pbxLogo.TabStop = false;
            // lblProduct
            lblProduct.AutoSize = true;
            lblProduct.Font = new Font(Font, FontStyle.Bold);
            lblProduct.Location = new Point(16, 56);
            lblProduct.Name = "lblProduct";
            // lblVersion
            lblVersion.AutoSize = true;
            lblVersion.Location = new Point(16, 78);
            lblVersion.Name = "lblVersion";
            // lblCopyright
            lblCopyright.AutoSize = true;
            lblCopyright.Location = new Point(16, 100);
            lblCopyright.Name = "lblCopyright";
            // btnOK
            btnOK.DialogResult = DialogResult.OK;
            btnOK.Location = new Point(196, 128);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(80, 26);
            btnOK.TabIndex = 0;
            btnOK.Text = "OK";
            // FormAbout
            AcceptButton = btnOK;
            CancelButton = btnOK;
            ClientSize = new Size(290, 166);
            Controls.Add(pbxLogo);
            Controls.Add(lblProduct);
            Controls.Add(lblVersion);
            Controls.Add(lblCopyright);
            Controls.Add(btnOK);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormAbout";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ((ISupportInitialize)pbxLogo).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
