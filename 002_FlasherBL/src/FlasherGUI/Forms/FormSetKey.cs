/*
 * A dialog that collects a key place, type, usage and hex key text, which the caller reads
 * afterwards through KeyInfo and Key. The constructor fills both combo boxes from the enums,
 * leaving out marker values, and preselects from the given CKeyInfo. Each change to the place
 * text, the type or the key text runs UpdateGuiState. That method shows the hex place and the
 * expected length, and enables Set Key only when the key parses and its byte count fits the type.
 * Set Key and Cancel close through their DialogResult values.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FlasherBL;
using FlasherBL.VCP;

namespace FlasherGUI.Forms
{
    /// <summary>
    /// Asks for a user key to store: key place (0x00..0x87), type, usage (KDF) and the key bytes
    /// in hex. KeyInfo and Key give the choice after OK.
    /// </summary>
    public class FormSetKey : Form
    {
        // Key length in bytes of the types whose length is known; other types take any length.
        private static readonly Dictionary<CKeyInfo.EType, int> KeyLengths = new Dictionary<CKeyInfo.EType, int>
        {
            { CKeyInfo.EType.DES, 8 },
            { CKeyInfo.EType.DES2K, 16 },
            { CKeyInfo.EType.DES3K, 24 },
            { CKeyInfo.EType.AES128, 16 },
            { CKeyInfo.EType.AES256, 32 },
            { CKeyInfo.EType.MIFARE, 6 },
            { CKeyInfo.EType.AES256VCP, 32 },
            { CKeyInfo.EType.AES128_LTK, 16 },
            { CKeyInfo.EType.AES128_DUK, 16 },
            { CKeyInfo.EType.AES128_INIT, 16 },
        };

        private Label lblPlace;
        private NumericUpDown nudPlace;
        private Label lblHexPlace;
        private Label lblType;
        private ComboBox cbxType;
        private Label lblKdf;
        private ComboBox cbxKdf;
        private Label lblKey;
        private TextBox tbxKey;
        private Label lblKeyLength;
        private Button btnOK;
        private Button btnCancel;

        public FormSetKey(CKeyInfo keyInfo)
        {
            InitializeComponent();
            // Only types a key can be stored as: not the markers EMPTY, USER_KEY, SECOND_PLACE, UNKNOWN.
            foreach (CKeyInfo.EType type in Enum.GetValues(typeof(CKeyInfo.EType)))
            {
                // Depends on the enum order: every value below USER_KEY except EMPTY counts as
                // storable, so a type placed at or above USER_KEY is not offered.
                if (type != CKeyInfo.EType.EMPTY && (byte)type < (byte)CKeyInfo.EType.USER_KEY)
                {
                    // Each item pairs the enum value with its description; DisplayMember "Value"
                    // shows the description, and SelectedType and IndexOf read the Key.
                    cbxType.Items.Add(new KeyValuePair<CKeyInfo.EType, string>(type, CEnumUtils.GetDescription(type)));
                }
            }
            foreach (CKeyInfo.EKdf kdf in Enum.GetValues(typeof(CKeyInfo.EKdf)))
            {
                if (kdf != CKeyInfo.EKdf.UNKNOWN)
                {
                    cbxKdf.Items.Add(new KeyValuePair<CKeyInfo.EKdf, string>(kdf, CEnumUtils.GetDescription(kdf)));
                }
            }
            cbxType.DisplayMember = cbxKdf.DisplayMember = "Value";
            // Clamped because setting Value above Maximum throws; with MaxKeyPlace 0x87, an index
            // 0x90 becomes 0x87.
            nudPlace.Value = Math.Min(keyInfo.Index, CUserKeyStore.MaxKeyPlace);
            // A place that holds a key preselects its type and usage; otherwise AES 128 without KDF.
            int typeIndex = IndexOf(cbxType, keyInfo.Type);
            // IndexOf returns -1 for a type that is not listed, such as a marker, and AES 128 is
            // selected instead.
            cbxType.SelectedIndex = typeIndex >= 0 ? typeIndex : IndexOf(cbxType, CKeyInfo.EType.AES128);
            int kdfIndex = IndexOf(cbxKdf, keyInfo.Kdf);
            // Index 0 is the first non-UNKNOWN usage in enum order.
            cbxKdf.SelectedIndex = kdfIndex >= 0 ? kdfIndex : 0;
            // Brings the hex place, the length label and Set Key in line with the preselection.
            UpdateGuiState();
        }

        /// <summary>
        /// The place, type and usage chosen. The place is the box's text: under Mono, Value
        /// misses a place typed over the selected text.
        /// </summary>
        public CKeyInfo KeyInfo
        {
            // Builds a new CKeyInfo on each read; the constructor takes type, usage and place, in
            // that order.
            get { return new CKeyInfo((byte)SelectedType, (byte)((KeyValuePair<CKeyInfo.EKdf, string>)cbxKdf.SelectedItem).Key, byte.Parse(nudPlace.Text)); }
        }

        /// <summary>
        /// The key bytes entered.
        /// </summary>
        public CByteArray Key
        {
            // Parses the hex text again on each read; UpdateGuiState treats any exception from it
            // as invalid input.
            get { return new CByteArray(tbxKey.Text); }
        }

        private CKeyInfo.EType SelectedType
        {
            get { return ((KeyValuePair<CKeyInfo.EType, string>)cbxType.SelectedItem).Key; }
        }

        /// <summary>
        /// Linear search comparing each item's Key with default equality; returns -1 when absent,
        /// and T must match the box's item type or the cast fails.
        /// </summary>
        private static int IndexOf<T>(ComboBox comboBox, T value)
        {
            for (int i = 0; i < comboBox.Items.Count; i++)
            {
                if (EqualityComparer<T>.Default.Equals(((KeyValuePair<T, string>)comboBox.Items[i]).Key, value))
                {
                    return i;
                }
            }
            return -1;
        }

        private void Input_Changed(object sender, EventArgs e)
        {
            UpdateGuiState();
        }

        private void UpdateGuiState()
        {
            // Setting nudPlace.Value in the constructor can arrive here before a type is selected,
            // when SelectedType would fail on a null item.
            if (cbxType.SelectedItem == null)
            {
                return;
            }
            // The place used is the box's text (see KeyInfo)
            int place;
            // The label is left empty while the text is not a number.
            lblHexPlace.Text = int.TryParse(nudPlace.Text, out place) ? string.Format("0x{0:X2}", place) : string.Empty;
            int length;
            bool known = KeyLengths.TryGetValue(SelectedType, out length);
            // For example AES256 gives "32 bytes (64 hex digits)".
            lblKeyLength.Text = known ? string.Format("{0} bytes ({1} hex digits)", length, length * 2) : "hex digits";
            bool ok;
            try
            {
                int entered = Key.Length;
                // A known length must match exactly, so a DES key of 7 bytes keeps Set Key
                // disabled; other types accept any non-empty key.
                ok = known ? entered == length : entered > 0;
                lblKeyLength.Text += string.Format(", {0} entered", entered);
            }
            catch
            {
                ok = false;
            }
            // An empty box stays white even though Set Key is disabled; only entered text that
            // fails is tinted.
            tbxKey.BackColor = (ok || tbxKey.Text.Length == 0) ? SystemColors.Window : Color.MistyRose;
            btnOK.Enabled = ok;
        }

        /// <summary>
        /// Set Key has no click handler and closes by DialogResult.OK, so the check rests on it
        /// being disabled; usage changes are not wired to UpdateGuiState.
        /// </summary>
        private void InitializeComponent()
        {
            lblPlace = new Label();
            nudPlace = new NumericUpDown();
            lblHexPlace = new Label();
            lblType = new Label();
            cbxType = new ComboBox();
            lblKdf = new Label();
            cbxKdf = new ComboBox();
            lblKey = new Label();
            tbxKey = new TextBox();
            lblKeyLength = new Label();
            btnOK = new Button();
            btnCancel = new Button();
            ((System.ComponentModel.ISupportInitialize)nudPlace).BeginInit();
            SuspendLayout();
            // lblPlace
            lblPlace.AutoSize = true;
            lblPlace.Location = new Point(12, 16);
            lblPlace.Name = "lblPlace";
            lblPlace.Text = "Key index";
            // nudPlace
            nudPlace.Location = new Point(90, 13);
            nudPlace.Maximum = CUserKeyStore.MaxKeyPlace;
            nudPlace.Name = "nudPlace";
            nudPlace.Size = new Size(60, 20);
            nudPlace.TabIndex = 0;
            nudPlace.TextChanged += new EventHandler(Input_Changed);
            // lblHexPlace
            lblHexPlace.AutoSize = true;
            lblHexPlace.Location = new Point(156, 16);
            lblHexPlace.Name = "lblHexPlace";
            // lblType
            lblType.AutoSize = true;
            lblType.Location = new Point(12, 46);
            lblType.Name = "lblType";
            lblType.Text = "Type";
            // cbxType
            cbxType.DropDownStyle = ComboBoxStyle.DropDownList;
            cbxType.Location = new Point(90, 43);
            cbxType.Name = "cbxType";
            cbxType.Size = new Size(290, 21);
            cbxType.TabIndex = 1;
            cbxType.SelectedIndexChanged += new EventHandler(Input_Changed);
            // lblKdf
            lblKdf.AutoSize = true;
            lblKdf.Location = new Point(12, 76);
            lblKdf.Name = "lblKdf";
            lblKdf.Text = "Usage";
            // cbxKdf
            cbxKdf.DropDownStyle = ComboBoxStyle.DropDownList;
            cbxKdf.Location = new Point(90, 73);
            cbxKdf.Name = "cbxKdf";
            cbxKdf.Size = new Size(290, 21);
            cbxKdf.TabIndex = 2;
            // lblKey
            lblKey.AutoSize = true;
            lblKey.Location = new Point(12, 106);
            lblKey.Name = "lblKey";
            lblKey.Text = "Key (hex)";
            // tbxKey
            tbxKey.Font = new Font(FontFamily.GenericMonospace, 9F);
            tbxKey.Location = new Point(90, 103);
            tbxKey.Name = "tbxKey";
            tbxKey.Size = new Size(290, 20);
            tbxKey.TabIndex = 3;
            tbxKey.TextChanged += new EventHandler(Input_Changed);
            // lblKeyLength
            lblKeyLength.AutoSize = true;
            lblKeyLength.Location = new Point(87, 128);
            lblKeyLength.Name = "lblKeyLength";
            // btnOK
            btnOK.DialogResult = DialogResult.OK;
            btnOK.Location = new Point(200, 154);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(85, 26);
            btnOK.TabIndex = 4;
            btnOK.Text = "Set Key";
            // btnCancel
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(295, 154);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(85, 26);
            btnCancel.TabIndex = 5;
            btnCancel.Text = "Cancel";
            // FormSetKey
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new Size(392, 190);
            Controls.AddRange(new Control[] { lblPlace, nudPlace, lblHexPlace, lblType, cbxType, lblKdf, cbxKdf, lblKey, tbxKey, lblKeyLength, btnOK, btnCancel });
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormSetKey";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Set User Key";
            ((System.ComponentModel.ISupportInitialize)nudPlace).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
