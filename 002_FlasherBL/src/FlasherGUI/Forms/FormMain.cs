/*
 * Runs the main window of a reader-flashing tool. At start it restores window placement, reader
 * port, baud rate and recent files from CSettings. The user picks a flasher file and a COM or USB
 * port, then starts or cancels a download through the current CFlasher. Opening a file swaps in a
 * flasher from CFlasherFactory and subscribes this form's handlers to its progress, completion and
 * query events; VCP flashers also route tag and image questions to modal dialogs. Each change of
 * port, baud rate, file or busy state ends in UpdateGuiState, and settings are written back once,
 * in FormClosing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using FlasherBL.Reader;
using FlasherBL;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using JR.Utils.GUI.Forms;

using FlasherBL.VCP;

namespace FlasherGUI.Forms
{


    public partial class FormMain : Form
    {

        /// <summary>
        /// Starts as a plain CFlasher with no file, so FlasherFile is null and the Download button
        /// stays disabled until OpenFlasherFile replaces it.
        /// </summary>
        private CFlasher _flasher = new CFlasher();
        /// <summary>
        /// Replaced in the constructor by CReaderBase.CreateReader, and rebuilt whenever the port
        /// combos or radio buttons change, so other code should not cache this reference.
        /// </summary>
        private CReaderBase _reader = new CSerialReader();
        /// <summary>
        /// Filled by CUtils.GetAvailableUsbPorts, then read by
        /// cbxReaderUsbPort_SelectedIndexChanged to find the info text for the selected USB device.
        /// </summary>
        private CUsbInfo _usbInfo;
        /// <summary>
        /// Captured once after InitializeComponent so ResetProgressBar can undo the green set on
        /// success.
        /// </summary>
        private Color _defaultProgressColor;
        private CMruManager _mruManager;
        /// <summary>
        /// Placement of the last FormVcpAccept dialog, kept across calls so the next accept dialog
        /// reopens where the user left it; the size stays empty until the first such dialog closes.
        /// </summary>
        Point _formVcpAcceptLocation;
        Size _formVcpAcceptSize;
        /// <summary>
        /// Last window state seen by FormMain_Resize; its default is Normal, so a resize is only
        /// handled once the state actually changes.
        /// </summary>
        FormWindowState _currentWindowState;

        #region Init
        /// <summary>
        /// Argument "-developer" turns on developer mode, and the first argument that names an
        /// existing file is opened as a flasher file once the GUI is set up.
        /// </summary>
        public FormMain(string[] args)
        {
            // The controls must exist before anything below touches them.
            InitializeComponent();

            List<string> arguments = new List<string>(args);
            
            // Builds the title from the assembly's product name and version.
            Text = Application.ProductName + " V" + Application.ProductVersion;

            _defaultProgressColor = progressBar.ForeColor;
            lblError.Visible = false;
            // Lets the file group box accept dropped files; UpdateGuiState later turns this off
            // while flashing.
            groupBox1.AllowDrop = true;

            _usbInfo = new CUsbInfo();
            // The MRU manager fills the recent-files drop-down, and clicking an entry calls
            // OpenFile_Click with its path.
            _mruManager = new CMruManager(tsddRecentFiles);
            _mruManager.RecentFileClickEvent += OpenFile_Click;

            // evaluate arguments
            CSettings.Instance.IsDeveloper = (arguments.Find(x => x.Equals("-developer")) != null);


            // Any failure while reading stored settings is swallowed, so the window still opens
            // with designer defaults and the serial reader from the field.
            try
            {
                // Manual placement is required for the stored Location to take effect, and the
                // visibility check below may change it back to centering.
                StartPosition = FormStartPosition.Manual;
                Size = CSettings.Instance.FormMainSize;
                Location = CSettings.Instance.FormMainLocation;
                // A window saved as minimized is restored as Normal so the app never starts hidden
                // in the taskbar.
                WindowState = (CSettings.Instance.FormMainWindowState == FormWindowState.Minimized) ? FormWindowState.Normal :
                                CSettings.Instance.FormMainWindowState;

                // CreateReader builds the reader type from the stored ComSelected value, which
                // FormClosing saves from _reader.Port.
                _reader = CReaderBase.CreateReader(CSettings.Instance.ComSelected);
                _reader.Name = CSettings.Instance.ReaderPort;
                _reader.Baudrate = CSettings.Instance.ReaderBaudrate;

                // A first run or a fresh settings file has no list yet, and Clear/AddRange in
                // FormClosing need a non-null collection.
                if (CSettings.Instance.RecentFileList == null)
                {
                    CSettings.Instance.RecentFileList = new StringCollection();
                }
                // The list is copied to an array because LoadRecentFileList takes a string array.
                string[] MruList = new string[CSettings.Instance.RecentFileList.Count];
                CSettings.Instance.RecentFileList.CopyTo(MruList, 0);
                _mruManager.LoadRecentFileList(MruList);
            }
            catch
            {
            }

            // Make sure app GUI is placed inside visible scren area. Fall back to default if necessary.
            if (!IsVisibleOnAnyScreen(new Rectangle(Location, Size)))
            {
                // If less than a 150 by 100 pixel part of the stored bounds lies on any screen
                // (say a monitor was removed), Windows centers the form instead.
                StartPosition = FormStartPosition.CenterScreen;
            }

            // Remove developer functions
            if (!CSettings.Instance.IsDeveloper)
            {
                // The settings button is removed from the tool strip, not just hidden, so only
                // developer mode can reach FormSettings.
                toolStrip1.Items.Remove(tsbSettings);
            }
                        

            // Get USB/FTDI reader ports
            GetAvailableUsbFtdiPorts();

            // Get COM reader ports
            cbxReaderComPort.Items.AddRange(CUtils.GetAvailablePorts());

            // Initialize reader baudrate combo
            ReloadBaudrateCombo(_flasher);
            // The SelectedIndexChanged handlers are not wired yet, so setting combo texts here
            // does not rebuild _reader or overwrite its stored baud rate.
            cbxBaudrate.Text = _reader.Baudrate;

            // Choose and setup current reader port
            rbUseUsbPort.Checked = _reader.Port != 0;
            // Setting rbUseUsbPort.Checked raises its CheckedChanged handler, but the USB combo is
            // still empty then, so that handler only refreshes the GUI; the explicit call below
            // builds the reader once the text is set.
            if (rbUseUsbPort.Checked)
            {
                // A saved port that is not connected now is still added, so the user sees the last
                // choice instead of an empty box.
                if (!cbxReaderUsbPort.Items.Contains(_reader.Name))
	                cbxReaderUsbPort.Items.Add(_reader.Name);
                cbxReaderUsbPort.Text = _reader.Name;
                // Called directly because its event is wired only further down; it picks
                // CUsbReader or CFtdiReader from the text prefix and sets up the reader info
                // tooltip.
                cbxReaderUsbPort_SelectedIndexChanged(this, EventArgs.Empty);
            }
            else
            {
                // Same as the USB branch: keeps a saved COM name visible even if the port is
                // missing now.
                if (!cbxReaderComPort.Items.Contains(_reader.Name))
	                cbxReaderComPort.Items.Add(_reader.Name);
                cbxReaderComPort.Text = _reader.Name;
            }

            // Clears the designer's placeholder text; ResetProgressBar writes "Ready to download"
            // once a file is opened.
            lblStatus.Text = string.Empty;

            // Register event handlers            
            cbxBaudrate.SelectedIndexChanged += new EventHandler(cbxBaudrate_SelectedIndexChanged);
            // These handlers are wired only now, after the combos got their start values, so the
            // setup above does not fire them.
            cbxReaderUsbPort.SelectedIndexChanged += new EventHandler(cbxReaderUsbPort_SelectedIndexChanged);
            cbxReaderComPort.SelectedIndexChanged += new EventHandler(cbxReaderComPort_SelectedIndexChanged);

            // Sets all enabled and visible flags before the window is shown, and then again after
            // a command-line file is opened.
            UpdateGuiState();

            // open file from command line
            string flasherFile = arguments.Find(x => File.Exists(x));
            // If no argument names an existing file, the window opens with no file and Download
            // stays disabled.
            if (flasherFile != null)
            {
                OpenFlasherFile(flasherFile);
            }
        }
        #endregion

        #region Forms Events

        /// <summary>
        /// Keeps the app open while a download runs, and on every close attempt stores placement,
        /// reader choice and recent files.
        /// </summary>
        private void FormMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // User is trying to close app but flashing is still running!
                if (e.CloseReason == CloseReason.UserClosing && _flasher.IsBusy)
                {
                    // Only user closes are blocked; closing for other reasons such as shutdown
                    // goes ahead even if the flasher is busy.
                    e.Cancel = true;

                    FlexibleMessageBox.Show(this, "Please cancel download first before closing the " + Application.ProductName + " application.",
                            "Download still running", MessageBoxButtons.OK, FlexibleMessageBox.Icon.Warning);
                }

                // When maximized or minimized, RestoreBounds gives the normal-state bounds, so the
                // next start gets a sensible window and not the maximized area.
                CSettings.Instance.FormMainLocation = (WindowState == FormWindowState.Normal) ? Location : RestoreBounds.Location;
                CSettings.Instance.FormMainSize = (WindowState == FormWindowState.Normal) ? Size : RestoreBounds.Size;
                CSettings.Instance.FormMainWindowState = WindowState;

                // The reader's name, baud rate and Port value are what the constructor feeds to
                // CreateReader and the combos on the next start.
                CSettings.Instance.ReaderPort = _reader.Name;
                CSettings.Instance.ReaderBaudrate = _reader.Baudrate;
                CSettings.Instance.ComSelected = _reader.Port;

                // The stored list is replaced with the manager's current list, which includes
                // additions and removals made in this session.
                CSettings.Instance.RecentFileList.Clear();
                CSettings.Instance.RecentFileList.AddRange(_mruManager.RecentFileList);

                // Saving only at closing might not be a good idea, but it is efficient ...
                CSettings.Instance.Save();
            }
            catch 
            { }
        }
        
        /// <summary>
        /// The About dialog is modal; any error while building or showing it is ignored.
        /// </summary>
        private void AboutInfo_Click(object sender, EventArgs e)
        {
            try
            {
                FormAbout fa = new FormAbout();
                fa.ShowDialog();
            }
            catch 
            { }
        }
              
        /// <summary>
        /// Called by the MRU manager with the clicked path; a missing file is not opened, and the
        /// user may drop it from the list.
        /// </summary>
        private void OpenFile_Click(string filename)
        {
            if (!File.Exists(filename))
            {
                if (FlexibleMessageBox.Show(this, string.Format("{0} doesn't exist. Remove from recent file list?", filename),
                    "File not found", MessageBoxButtons.YesNo, FlexibleMessageBox.Icon.Question) == DialogResult.Yes)
                {
                    _mruManager.RemoveRecentFile(filename);
                }
                return;
            }

            OpenFlasherFile(filename);
        }
        
        /// <summary>
        /// The dialog starts in the folder of the last opened file, and that folder is saved before
        /// the file is opened.
        /// </summary>
        private void btnOpenFile_Click(object sender, EventArgs e)
        {
            openFileDialog.InitialDirectory = CSettings.Instance.OpenFilePath;
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                CSettings.Instance.OpenFilePath = Path.GetDirectoryName(openFileDialog.FileName);

                OpenFlasherFile(openFileDialog.FileName);
            }
        }
        #endregion

        #region GUI Handling

        /// <summary>
        /// Update GUI based on current application state and various settings
        /// </summary>
        private void UpdateGuiState()
        {
            // Read these variables once to have a consistent state
            
            bool isComPortOk = cbxReaderComPort.Text != string.Empty;           
            // Empty combo text means no item is selected, since the port and baud rate combos are
            // drop-down lists.
            bool isUsbPortOk = cbxReaderUsbPort.Text != string.Empty;           
            bool isBaudrateOk = cbxBaudrate.Text != string.Empty;

            // Null until OpenFlasherFile has loaded a file into the flasher.
            bool isFlasherFileOk = (_flasher.FlasherFile != null);

            // The reader tooltip is non-empty only when cbxReaderUsbPort_SelectedIndexChanged
            // found device info for the chosen USB reader.
            bool isInfoOk = (toolTipReader.GetToolTip(pbxRdrInfo) != string.Empty);

            // The USB combo mixes two reader kinds told apart by the text prefix, "USB: " or
            // "FTDI: ".
            bool useUsbStd = (rbUseUsbPort.Checked && cbxReaderUsbPort.Text.Contains("USB: "));
            bool useUsbFtdi = (rbUseUsbPort.Checked && cbxReaderUsbPort.Text.Contains("FTDI: "));
            bool useCOM = rbUseComPort.Checked;

            // Baud rate is needed for COM and FTDI readers but not for plain USB readers. For
            // example, USB checked with text "USB: …" and an empty baud combo still counts as
            // selected, while the same with "FTDI: …" does not.
            bool isReaderSelected = (isComPortOk && useCOM && isBaudrateOk) || (isUsbPortOk && useUsbStd) || (isUsbPortOk && useUsbFtdi && isBaudrateOk);


            // From here on, write only state. Don't read state variables!

            btnStart.Enabled = (isReaderSelected && isFlasherFileOk && !_flasher.Cancelled);
            btnStart.Text = (_flasher.IsBusy) ? "Cancel" : "Download";

            // Flashing state           
            cbxReaderComPort.Enabled = !_flasher.IsBusy;
            cbxReaderUsbPort.Enabled = !_flasher.IsBusy;
            // Plain USB readers take no baud rate, so the combo is both disabled here and replaced
            // by the USB speed label below.
            cbxBaudrate.Enabled = (!_flasher.IsBusy) && (!useUsbStd);


            // Info Panel
            groupBox1.AllowDrop = !_flasher.IsBusy;
            tsbOpenFile.Enabled = !_flasher.IsBusy;
            tsbShowLog.Enabled = !_flasher.IsBusy;
            tsbSettings.Enabled = !_flasher.IsBusy;
            // Key store and reader info dialogs talk to _reader, so they need a complete reader
            // selection and an idle flasher.
            tsbKeyStoreInfo.Enabled = (!_flasher.IsBusy) && isReaderSelected;
            tsbReaderInfo.Enabled = (!_flasher.IsBusy) && isReaderSelected;

            tsddRecentFiles.Enabled = !_flasher.IsBusy;
            
            rbUseComPort.Enabled = !_flasher.IsBusy;
            rbUseUsbPort.Enabled = !_flasher.IsBusy;

            // The info icon carries the file's detailed info tooltip set in OpenFlasherFile.
            pbxInfo.Visible = isFlasherFileOk;
            pbxRdrInfo.Visible = useUsbStd && isUsbPortOk && isInfoOk;            
            
            cbxBaudrate.Visible = !useUsbStd;            
            lblUsbSpeed.Visible = useUsbStd;

            // Both port combos share one spot in the group box; the radio buttons decide which one
            // is shown.
            cbxReaderComPort.Visible = useCOM;
            cbxReaderUsbPort.Visible = !useCOM;
        }

        /// <summary>
        /// Set progress bar to ready (=0%) and reset colors and messages
        /// </summary>
        private void ResetProgressBar()
        {
            // Puts the bar back to zero and to the color captured in the constructor, after a
            // success turned it green.
            progressBar.Value = 0;
            progressBar.ForeColor = _defaultProgressColor;
            lblStatus.Text = "Ready to download";
            lblError.Visible = false;
        }


        /// <summary>
        /// Use selected USB-Port
        /// Set reader to be used.
        /// </summary>
        private void cbxReaderUsbPort_SelectedIndexChanged(object sender, EventArgs e)
        {            
            // The prefix decides the reader class; text with neither prefix, such as an empty
            // combo, leaves _reader unchanged.
            if (cbxReaderUsbPort.Text.Contains("USB: "))
            {
                // To support legacy settings, select CUsbReader class
                _reader = new CUsbReader();
                // A reader without a matching serial number shows no device info.
                toolTipReader.SetToolTip(pbxRdrInfo, string.Empty);
                // The combo index is used as the index into UsbDeviceInfo, so USB entries must
                // stay at the head of the list, as GetAvailableUsbFtdiPorts adds them before FTDI
                // ones.
                if ((_usbInfo.UsbSerialNumbers.Count > 0) && _usbInfo.UsbSerialNumbers.Any(s => cbxReaderUsbPort.Text.Contains(s)))
                {
                    toolTipReader.SetToolTip(pbxRdrInfo, _usbInfo.UsbDeviceInfo[cbxReaderUsbPort.SelectedIndex]);
                }
                // The reader keeps the full combo text, prefix included, as its name; the
                // constructor and the drop-down refresh compare against that exact text.
                _reader.Name = cbxReaderUsbPort.Text;
                _reader.Baudrate = cbxBaudrate.Text;                
            }
            else if (cbxReaderUsbPort.Text.Contains("FTDI: "))
            {
                // An FTDI reader is built like the plain USB one but gets no info tooltip, so
                // pbxRdrInfo stays hidden for it.
                _reader = new CFtdiReader();
                _reader.Name = cbxReaderUsbPort.Text;
                _reader.Baudrate = cbxBaudrate.Text;
            }
                        
            UpdateGuiState();
        }

        /// <summary>
        /// Use selected COM-Port
        /// Set reader to be used.
        /// </summary>
        private void cbxReaderComPort_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Each COM selection builds a fresh serial reader with the current baud rate, dropping
            // any USB reader made before.
            _reader = new CSerialReader();
            _reader.Name = cbxReaderComPort.Text;
            _reader.Baudrate = cbxBaudrate.Text;
            
            UpdateGuiState();
        }

        /// <summary>
        /// Reload COM port list
        /// </summary>
        private void cbxReaderComPort_DropDown(object sender, EventArgs e)
        {
            // The selection is remembered because clearing the items also clears the combo text.
            string selectedPort = cbxReaderComPort.Text;
            
            cbxReaderComPort.Items.Clear();
            cbxReaderComPort.Items.AddRange(CUtils.GetAvailablePorts());

            // A port that is still present is selected again, so reopening the list keeps the
            // user's choice.
            if (cbxReaderComPort.Items.Contains(selectedPort))
            {
                cbxReaderComPort.Text = selectedPort;
            }

            // If the old port vanished, the combo is now empty and the GUI must refresh so
            // Download and the reader buttons become disabled.
            if ((selectedPort != "") && (cbxReaderComPort.Text == ""))
            {
                UpdateGuiState();
            }
        }


        /// <summary>
        /// Reload USB port list
        /// </summary>
        private void cbxReaderUsbPort_DropDown(object sender, EventArgs e)
        {
            // Same refresh as the COM list, but for USB and FTDI devices; the old selection
            // survives only if its full text, serial number included, is still listed.
            string selectedPort = cbxReaderUsbPort.Text;

            cbxReaderUsbPort.Items.Clear();
            // Items were just cleared, so this fills the list from scratch and does not append
            // duplicates.
            GetAvailableUsbFtdiPorts();

            if (cbxReaderUsbPort.Items.Contains(selectedPort))
            {
                cbxReaderUsbPort.Text = selectedPort;
            }

            if ((selectedPort != "") && (cbxReaderUsbPort.Text == ""))
            {
                UpdateGuiState();
            }
        }


        /// <summary>
        /// Set reader baudrate
        /// </summary>
        private void cbxBaudrate_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Only the baud rate of the current reader changes; the reader object itself is kept.
            _reader.Baudrate = cbxBaudrate.Text;

            UpdateGuiState();
        }
        
        /// <summary>
        /// Get connected USB and FTDI ports, update combo box
        /// </summary>
        private void GetAvailableUsbFtdiPorts()
        {
            // Set by CUtils.GetAvailableFtdiPorts when the driver needed for FTDI devices is
            // missing, which shows the red "(!)" label.
            bool isFtdiDriverMissing = false;

            Cursor.Current = Cursors.WaitCursor;

            // USB readers are listed only if the current flasher supports them; the constructor
            // calls this with the default CFlasher, and the list refreshes on the next drop-down.
            if (_flasher.SupportsUsb)
            {
                // USB entries are added before FTDI entries, which keeps combo indices in line
                // with _usbInfo.UsbDeviceInfo.
                cbxReaderUsbPort.Items.AddRange(CUtils.GetAvailableUsbPorts(_usbInfo));
            }

            cbxReaderUsbPort.Items.AddRange(CUtils.GetAvailableFtdiPorts(ref isFtdiDriverMissing));

            lblFtdiDriverMissing.Visible = isFtdiDriverMissing;

            Cursor.Current = Cursors.Default;
        }
        
        /// <summary>
        /// Update the list of supported reader baudrates in or for flasher
        /// </summary>
        private void ReloadBaudrateCombo(CFlasher flasher)
        {
            // Keeps the old choice so it can be selected again when the new flasher supports more
            // than one rate.
            string oldBaudrate = cbxBaudrate.Text;
            cbxBaudrate.Items.Clear();
            // Each supported rate becomes its decimal text, so combo text and _reader.Baudrate
            // hold the same string form.
            cbxBaudrate.Items.AddRange(Array.ConvertAll(flasher.SupportedBaudrates, x => x.ToString()));

            // Auto select baudrate from flasher file, if it is only the one and only in list
            if (cbxBaudrate.Items.Count == 1)
            {
                // With one supported rate, for example a list of just 115200, that rate is
                // selected so the user does not have to pick it.
                cbxBaudrate.SelectedItem = cbxBaudrate.Items[0];
            }
            else
            {
                cbxBaudrate.Text = oldBaudrate;
            }
        }
        #endregion

        #region Event Handlers for CFlasher

        /// <summary>
        /// Progress changed event handler
        /// </summary>
        private void ProgressChangedEventHandler(int progress, string message)
        {
            // Called by the flasher with a percent value for the bar and a status line.
            lblStatus.Text = message;
            progressBar.Value = progress;
        }
                

        /// <summary>
        /// Generic MessageBox Event Handler for forms running in separate thread
        /// </summary>
        private DialogResult UserQueryEventHandler(string strMessage, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            // Maps the Windows Forms icon to the FlexibleMessageBox icon so the flasher can ask
            // yes/no or OK questions in this window's style.
            return FlexibleMessageBox.Show(this, strMessage, caption, buttons, FlexibleMessageBox.ToIcon(icon));
        }

        /// <summary>
        /// Event handler to switch between available VCP Accept tag dialogs
        /// </summary>
        private DialogResult AcceptTagQueryEventHandler(CFlasherVCP.EAcceptTagType type, CVcpTag tag, CFlasherVCP.AcceptTagDelegate acceptTagDelegate, CFlasherVCP.GetKeyInfoDelegate getKeyInfoDelegate, CFlasherVCP.GetLcProjectIdPermissionDelegate getLcProjectIdPermissionDelegate)
        {
            // Declared as the base type so the accept dialog's size and location can be read after
            // ShowDialog returns.
            Form form = null;
            DialogResult result = DialogResult.OK;

            try
            {
                // The tag type picks the dialog; each dialog gets the flasher's accept delegate,
                // and the key and permission dialogs also get their lookup delegates.
                switch (type)
                {
                    case CFlasherVCP.EAcceptTagType.Password: 
                        FormVcpPassword fvp = new FormVcpPassword(tag, acceptTagDelegate);
                        result = fvp.ShowDialog();
                        break;
                    case CFlasherVCP.EAcceptTagType.KeyPlace: 
                        FormSelectKeyplace fsk = new FormSelectKeyplace(tag, acceptTagDelegate, getKeyInfoDelegate);
                        result = fsk.ShowDialog();
                        break;
                    case CFlasherVCP.EAcceptTagType.LcProjectIdPermissionPlace: 
                        FormSelectPermissionPlace fspp = new FormSelectPermissionPlace(tag, acceptTagDelegate, getLcProjectIdPermissionDelegate);
                        result = fspp.ShowDialog();
                        break;
                    case CFlasherVCP.EAcceptTagType.GenericAcceptGetNext:                        
                    case CFlasherVCP.EAcceptTagType.GenericGetPreviousAcceptGetNext:
                        // The flag enables a way back to the previous tag only for the GetPrevious
                        // variant.
                        form = new FormVcpAccept(tag, acceptTagDelegate, type == CFlasherVCP.EAcceptTagType.GenericGetPreviousAcceptGetNext);
                        // Restore size and location if stored
                        if (!_formVcpAcceptSize.IsEmpty)
                        {
                            form.Size = _formVcpAcceptSize;
                            form.Location = _formVcpAcceptLocation;
                            form.StartPosition = FormStartPosition.Manual;
                        } 
                        // The size and location are saved after the dialog closes, whatever the
                        // user chose, so the next accept dialog opens the same way.
                        result = form.ShowDialog();

                        _formVcpAcceptSize = form.Size;
                        _formVcpAcceptLocation = form.Location;
                        break;
                    // Any other tag type gets the generic VCP dialog.
                    default:
                        FormVcpGeneric fvg = new FormVcpGeneric(tag, acceptTagDelegate);
                        result = fvg.ShowDialog();
                        break;
                }
                return result;
            }
            catch (Exception ex)
            {
                // A failure while building or showing a dialog is shown to the user and answered
                // as Cancel, so the flasher sees a refusal instead of an exception.
                FlexibleMessageBox.Show(this, ex.Message, "Error");
                return DialogResult.Cancel;
            }            
        }


        /// <summary>
        /// Image Query Event Handler
        /// </summary>        
        private DialogResult ImageQueryEventHandler(List<CDownloadItem> imageList, ref int selectedTagIndex)
        {
            // Lets the user choose one image from the flasher's list; the chosen index is written
            // back through the ref parameter.
            FormSelectImage form = new FormSelectImage(imageList);           
            DialogResult result = form.ShowDialog();
            // Copied back even when the dialog is cancelled, so the flasher must check the
            // returned result before trusting the index.
            selectedTagIndex = form.SelectedTagIndex;

            return result;
        }
        


        /// <summary>
        /// Task completed Event Handler from CFlasher
        /// Sets some warning or error messages to display in GUI!
        /// </summary>       
        private void TaskCompletedEventHandler(CFlasher.EResult result, string message)
        {
            // Shows the outcome in a message box, then resets the GUI to idle.
            try
            {
                btnStart.Enabled = true;
                if (result == CFlasher.EResult.Ok)
                {
                    // The bar turns green while the success box is open; ResetProgressBar below
                    // restores the default color once the box is closed.
                    progressBar.ForeColor = Color.Green;

                    // Success normally shows the OK icon, but a message reporting skipped VCP tags
                    // is shown as a warning.
                    var icon = FlexibleMessageBox.Icon.Ok;
                    // Display warning message if VCP files where skipped
                    if (message.Contains("Skipped VCP tags"))
                    {
                        icon = FlexibleMessageBox.Icon.Warning;
                    }
                    FlexibleMessageBox.Show(this, message, "Download Done", MessageBoxButtons.OK, icon);
                }
                else if (result == CFlasher.EResult.Error)
                {
                    // The flasher's error text is shown as it is; cancelled tasks get no message
                    // box at all.
                    FlexibleMessageBox.Show(this, message, "Download Failed", MessageBoxButtons.OK, FlexibleMessageBox.Icon.Error);                   
                }
                else 
                {
                    // canceled
                }
            }
            catch (Exception ex)
            {
                FlexibleMessageBox.Show(this, ex.Message, "Error");
            }
            
            // After the task the flasher reports not busy, so this re-enables inputs, and
            // ResetProgressBar then shows "Ready to download".
            UpdateGuiState();
            ResetProgressBar();
        }

        #endregion

        #region Flasher

        /// <summary>
        /// Start or cancel flashing.
        /// </summary>
        private void btnDownload_Click(object sender, EventArgs e)
        {
            // The same button starts a download when idle and cancels it when busy; its text is
            // switched by UpdateGuiState.
            try
            {
                if (!_flasher.IsBusy)
                {                    
                    // Clears the bar and any earlier error before the new run reports progress.
                    ResetProgressBar();
                    // The form is passed so the flasher can raise its events back to this window.
                    _flasher.Download(this, _reader);                                        
                }
                else
                {
                    // Cancel only sets the flag; the download ends later, and
                    // TaskCompletedEventHandler then resets the GUI.
                    _flasher.Cancelled = true;
                }

                UpdateGuiState();
            }
            catch (Exception ex)
            {
                FlexibleMessageBox.Show(this, ex.Message, "Error");
            }
        }
        
        /// <summary>
        /// Check if it is a single file that can be dropped.
        /// </summary>
        private void flasherFile_DragEnter(object sender, DragEventArgs e)
        {
            // Data that is not a file list makes GetData return null, so the Length check throws
            // and the catch turns the drop effect off.
            try
            {
                Array fileDrop = (Array)e.Data.GetData(DataFormats.FileDrop);

                // Only a single existing file is accepted; several files or a folder leave the
                // effect at its default of None, so no drop happens.
                if (fileDrop.Length == 1 &&
                    File.Exists(fileDrop.GetValue(0).ToString()))
                {
                    e.Effect = DragDropEffects.Copy;
                }
            }
            catch
            {
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Open flasher file if only one file is droped
        /// </summary>
        private void flasherFile_DragDrop(object sender, DragEventArgs e)
        {
            try
            {
                // Repeats the DragEnter checks, because only a single existing file may be opened.
                Array fileDrop = (Array)e.Data.GetData(DataFormats.FileDrop);

                if (fileDrop.Length == 1 &&
                    File.Exists(fileDrop.GetValue(0).ToString()))
                {
                    OpenFlasherFile(fileDrop.GetValue(0).ToString());
                }
            }
            catch
            {
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Open and evaluate flasher file. The right flasher object will be created, too.
        /// </summary>
        private void OpenFlasherFile(string fileName)
        {
            // On any failure the file is reported as invalid and removed from the recent list, so
            // a bad file does not stay offered.
            try
            {
                // CursorWait wraps the file load and GUI update, which can take a noticeable time.
                using (new CursorWait())
                {
                    // Evaluate file
                    _flasher = CFlasherFactory.Instance.GetFlasher(fileName);

                    // Setup Event Handler
                    _flasher.ProgressChangedEvent += new CFlasher.ProgressChanged(ProgressChangedEventHandler);
                    // The handlers are attached to the new flasher object; the old one is replaced
                    // in _flasher.
                    _flasher.TaskCompletedEvent += new CFlasher.TaskCompleted(TaskCompletedEventHandler);
                    // The VCP-only events are subscribed only when the factory returned exactly a
                    // CFlasherVCP, as the type test compares exact types.
                    _flasher.UserQueryEvent += new CFlasher.UserQuery(UserQueryEventHandler);
                    
                    // If a VCP reader is needed, set extra event handlers
                    if (_flasher.GetType() == typeof(CFlasherVCP))
                    {
                        (_flasher as CFlasherVCP).AcceptTagQueryEvent += new CFlasherVCP.AcceptTagQuery(AcceptTagQueryEventHandler);
                        (_flasher as CFlasherVCP).ImageQueryEvent += new CFlasherVCP.ImageQuery(ImageQueryEventHandler);
                    }
                    // Show some file details
                    lblDescription.Text = _flasher.FlasherFile.Description;
                    // Only the file name part is shown; the full path goes into the recent-file
                    // list.
                    lblFilename.Text = Path.GetFileName(_flasher.FlasherFile.Filename);
                    lblCreationDate.Text = _flasher.FlasherFile.CreationDate;
                    // Balloon text for the info icon, which UpdateGuiState shows once a file is
                    // loaded.
                    toolTipFlasherFile.SetToolTip(pbxInfo, _flasher.FlasherFile.GetDetailedInfo());
                    
                    // Set possible reader baudrates and reset progress bar (show status ready)
                    ReloadBaudrateCombo(_flasher);
                    // The rate list is rebuilt from the new flasher, and a single supported rate
                    // is selected at once.
                    ResetProgressBar();
                    // The log is cleared for each newly opened file.
                    CLogger.Instance.ClearLog();

                    // Runs after the rate list changes, because the new selection affects whether
                    // Download is enabled.
                    UpdateGuiState();
                    // The file is added to the recent list only after it loaded and was shown
                    // without error.
                    _mruManager.AddRecentFile(fileName);

                    // Brings the window to the front after a drop or a command-line open, and puts
                    // focus on Download so Enter starts it.
                    Activate();
                    btnStart.Focus();
                }
            }
            catch (Exception)
            {
                FlexibleMessageBox.Show(this, "Invalid flasher file.", "Open File Error", MessageBoxButtons.OK, FlexibleMessageBox.Icon.Error);
                _mruManager.RemoveRecentFile(fileName);
            }

        }
        #endregion                

        #region Label Text Ellipsis

        /// <summary>
        /// If text is longer than space set tooltip to full text
        /// </summary>
        private void ShowExpandedText(Control ctrl)
        {
            // Measures the text in the control's own font to see whether it was cut off by the
            // ellipsis.
            SizeF stringSize;
            using (Graphics graphics = ctrl.CreateGraphics())
            {
                stringSize = graphics.MeasureString(ctrl.Text, ctrl.Font);
            }

            // For example, a 457-pixel label whose text measures 520 pixels gets the full text as
            // tooltip; text that fits hides any tooltip left from before.
            if (ctrl.Size.Width < stringSize.Width)
            {
                toolTip1.SetToolTip(ctrl, ctrl.Text);
            }
            else
            {
                toolTip1.Hide(ctrl);
            }
        }

        /// <summary>
        /// The description and file name labels share this check for text cut off by the ellipsis.
        /// </summary>
        private void lblDescription_MouseHover(object sender, EventArgs e)
        {
            ShowExpandedText(sender as Control);
        }

        private void lblFilename_MouseHover(object sender, EventArgs e)
        {
            ShowExpandedText(sender as Control);
        }

        #endregion

        #region Dialogs

        /// <summary>
        /// Show log file as rich text
        /// </summary>
        private void tsbShowLog_Click(object sender, EventArgs e)
        {
            // The wait cursor covers the log form's load and is reset in finally whether or not
            // the dialog fails.
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                FormLog log = new FormLog();
                log.ShowDialog();
            }
            catch
            { }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Edit settings
        /// </summary>
        private void tsbSettings_Click(object sender, EventArgs e)
        {
            // Reachable only in developer mode, since the constructor removes the button
            // otherwise.
            try
            {
                FormSettings settings = new FormSettings();
                settings.ShowDialog();
            }
            catch
            { }
        }
        #endregion

        #region Multi Monitor

        /// <summary>
        /// Check form dimensions on multi monitor systems!
        /// If window is not fully displayed set on primary screen
        /// </summary>        
        private void FormMain_Resize(object sender, EventArgs e)
        {
            // Something changed? Don't do this at every size or move. Do it only at window state change!
            if (WindowState != _currentWindowState)
            {
                // Normal window state?
                if (WindowState == FormWindowState.Normal)
                {
                    // The location is copied before the form is moved, so it can be put back.
                    Point oldLocation = new Point(Location.X, Location.Y);

                    // Is form fully placed on any screen?
                    Rectangle frm = new Rectangle(oldLocation, Size);
                    // Bounds are checked only when switching to the Normal state, for example when
                    // restoring from maximized on a setup whose monitors changed.
                    if (IsVisibleOnAnyScreen(frm))
                    {
                        // Restore location again to make sure we have no flicker!
                        // Flicker can happen due to frm location different to Location (invisible border)
                        Location = new Point(0, 0);
                        Location = oldLocation;
                    }
                    else
                    {
                        // Move form to primary screen
                        Location = Screen.PrimaryScreen.Bounds.Location;
                        Location = Screen.PrimaryScreen.Bounds.Location;
                    }
                }
                // Stored for every state, so the next change from maximized back to Normal is
                // detected.
                _currentWindowState = WindowState;
            }
        }


        /// <summary>
        /// True if at least one screen shows more than 150 by 100 pixels of the rectangle. For
        /// example, a 582 by 314 form with only 120 pixels of its width on screen fails the width
        /// test there.
        /// </summary>
        bool IsVisibleOnAnyScreen(Rectangle rect)
        {
            foreach (Screen screen in Screen.AllScreens)
            {
                // Intersect returns an empty rectangle when there is no overlap, so the size test
                // rejects screens the form does not touch.
                Rectangle intersect = Rectangle.Intersect(screen.Bounds, rect);
                // Need to be on screen and must have visible size!
                if (intersect.Size.Height > 100 && intersect.Size.Width > 150)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Switching to COM rebuilds the reader from the COM combo, so _reader always matches the
        /// visible combo.
        /// </summary>
        private void rbUseComPort_CheckedChanged(object sender, EventArgs e)
        {
            if (rbUseComPort.Checked)
            {
                cbxReaderComPort_SelectedIndexChanged(this, EventArgs.Empty);
            }
            UpdateGuiState();
        }

        /// <summary>
        /// Switching to USB rebuilds the reader from the USB combo's text prefix; an empty USB
        /// combo leaves _reader unchanged.
        /// </summary>
        private void rbUseUsbPort_CheckedChanged(object sender, EventArgs e)
        {
            if (rbUseUsbPort.Checked)
            {
                cbxReaderUsbPort_SelectedIndexChanged(this, EventArgs.Empty);
            }
            UpdateGuiState();
        }

        /// <summary>
        /// Opens the key store dialog with the current reader; any error from building it or
        /// talking to the reader is shown as a message box.
        /// </summary>
        private void tsbKeyStoreInfo_Click(object sender, EventArgs e)
        {
            try
            {
                // The wait cursor covers the dialog's construction, which has to talk to the
                // reader.
                using (new CursorWait())
                {
                    FormShowKeyStore form = new FormShowKeyStore(_reader);
                    form.ShowDialog(this);
                }
            }
            catch (Exception ex)
            {
                FlexibleMessageBox.Show(this, ex.Message, "Show User Key Store Error", MessageBoxButtons.OK, FlexibleMessageBox.Icon.Error);
            }
        }

        /// <summary>
        /// Shows reader info for the current reader; errors are shown to the user and do not end
        /// the app.
        /// </summary>
        private void tsbReaderInfo_Click(object sender, EventArgs e)
        {
            try
            {
                FormReaderInfo form = new FormReaderInfo(_reader);
                form.ShowDialog();
            }
            catch (Exception ex)
            {
                FlexibleMessageBox.Show(this, ex.Message, "Reader Info Error", MessageBoxButtons.OK, FlexibleMessageBox.Icon.Error);
            }
        }
    }
}
