/*
 * Lists one row per download item, in list order, so a row's index is also its index in imageList.
 * The first row starts selected. Download is enabled only while exactly one row is selected, and a
 * double-click accepts that row.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using FlasherBL.VCP;

namespace FlasherGUI.Forms
{
    /// <summary>
    /// Picks the one image of a VCP package (that carries several) to download.
    /// SelectedTagIndex is the index of the chosen image in the list.
    /// </summary>
    public class FormSelectImage : Form
    {
        private ListView lvImages;
        private Button btnOK;
        private Button btnCancel;

        public FormSelectImage(List<CDownloadItem> imageList)
        {
            InitializeComponent();
            foreach (CDownloadItem item in imageList)
            {
                lvImages.Items.Add(new ListViewItem(new[] { item.Description, item.ImageTypeString, item.ImageOsVersionString,
                    item.DisplaySize.ToString("N0") }));
            }
            if (lvImages.Items.Count > 0)
            {
                // This raises SelectedIndexChanged, since the handler is already attached, and so
                // enables Download.
                lvImages.Items[0].Selected = true;
            }
        }

        /// <summary>
        /// Index in the image list; 0 unless the user chose another.
        /// </summary>
        public int SelectedTagIndex
        {
            // With no selection this returns 0, the same value as the first row; only DialogResult
            // tells the two apart.
            get { return lvImages.SelectedIndices.Count == 1 ? lvImages.SelectedIndices[0] : 0; }
        }

        private void lvImages_SelectedIndexChanged(object sender, EventArgs e)
        {
            btnOK.Enabled = lvImages.SelectedIndices.Count == 1;
        }

        private void lvImages_DoubleClick(object sender, EventArgs e)
        {
            // Setting DialogResult on a modal form closes it, just as the Download button does.
            if (btnOK.Enabled)
            {
                DialogResult = DialogResult.OK;
            }
        }

        private void InitializeComponent()
        {
            lvImages = new ListView();
            btnOK = new Button();
            btnCancel = new Button();
            SuspendLayout();
            // lvImages
            lvImages.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            lvImages.Columns.Add("Description", 220);
            lvImages.Columns.Add("Type", 110);
            lvImages.Columns.Add("OS version", 80);
            lvImages.Columns.Add("Size", 70, HorizontalAlignment.Right);
            lvImages.FullRowSelect = true;
            lvImages.HideSelection = false;
            lvImages.Location = new Point(8, 8);
            lvImages.MultiSelect = false;
            lvImages.Name = "lvImages";
            lvImages.Size = new Size(504, 170);
            lvImages.TabIndex = 0;
            lvImages.View = View.Details;
            lvImages.SelectedIndexChanged += new EventHandler(lvImages_SelectedIndexChanged);
            lvImages.DoubleClick += new EventHandler(lvImages_DoubleClick);
            // btnOK
            btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnOK.DialogResult = DialogResult.OK;
            btnOK.Location = new Point(332, 188);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(85, 26);
            btnOK.TabIndex = 1;
            btnOK.Text = "Download";
            // btnCancel
            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(427, 188);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(85, 26);
            btnCancel.TabIndex = 2;
            btnCancel.Text = "Cancel";
            // FormSelectImage
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new Size(520, 222);
            Controls.Add(lvImages);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            MaximizeBox = false;
            MinimizeBox = false;
            MinimumSize = new Size(360, 200);
            Name = "FormSelectImage";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Select the image to download";
            ResumeLayout(false);
        }
    }
}
