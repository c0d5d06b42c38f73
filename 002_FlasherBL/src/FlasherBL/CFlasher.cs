using System;
using System.Threading;
using System.Windows.Forms;
using FlasherBL.Reader;

namespace FlasherBL
{
    /// <summary>
    /// Runs a download on a worker thread and reports to the client control through events,
    /// which are invoked on the client's thread. Without a file it only offers the reader
    /// choices; the derived flashers do the download.
    /// </summary>
    public class CFlasher
    {
        #region Members
        private Control _client;

        public enum EResult
        {
            Ok,
            Error,
            Cancelled,
        }

        public CFlasherFile FlasherFile { get; protected set; }

        public virtual uint[] SupportedBaudrates
        {
            get { return new uint[] { 38400, 115200, 1000000 }; }
        }

        public virtual bool SupportsUsb
        {
            get { return true; }
        }

        public CReaderBase Reader { get; private set; }

        public bool IsBusy { get; private set; }

        /// <summary>
        /// Set to request a cancel; the download stops at its next CheckForCancel.
        /// </summary>
        public bool Cancelled { get; set; }
        #endregion

        #region Events
        public delegate void ProgressChanged(int progress, string message);
        public delegate void TaskCompleted(EResult result, string message);
        public delegate DialogResult UserQuery(string message, string caption, MessageBoxButtons buttons, MessageBoxIcon icon);

        public event ProgressChanged ProgressChangedEvent;
        public event TaskCompleted TaskCompletedEvent;
        public event UserQuery UserQueryEvent;
        #endregion

        #region Methods
        /// <summary>
        /// Starts the download to reader on a worker thread; TaskCompletedEvent tells its end.
        /// </summary>
        public void Download(Control client, CReaderBase reader)
        {
            _client = client;
            Reader = reader;
            Cancelled = false;
            IsBusy = true;
            new Thread(Run) { IsBackground = true }.Start();
        }

        private void Run()
        {
            EResult result;
            string message;
            try
            {
                message = DoDownload();
                result = EResult.Ok;
                CLogger.Instance.Add(new CLogObject(CLogObject.EType.PROGRESS_INFO, message));
            }
            catch (CDownloadException ex)
            {
                message = ex.Message;
                result = EResult.Cancelled;
                CLogger.Instance.Add(new CLogObject(CLogObject.EType.PROGRESS_INFO, message));
            }
            catch (Exception ex)
            {
                message = ex.Message;
                result = EResult.Error;
                CLogger.Instance.Add(new CLogObject(CLogObject.EType.ERROR_INFO, CFlasherException.DumpException(ex)));
            }
            IsBusy = false;
            Cancelled = false;
            if (TaskCompletedEvent != null)
            {
                ClientInvoke(TaskCompletedEvent, new object[] { result, message });
            }
        }

        protected virtual string DoDownload()
        {
            throw new CFlasherException("No flasher file loaded");
        }

        protected void ReportProgress(int progress, string message)
        {
            CLogger.Instance.Add(new CLogObject(CLogObject.EType.PROGRESS_INFO, message));
            if (ProgressChangedEvent != null)
            {
                ClientInvoke(ProgressChangedEvent, new object[] { progress, message });
            }
        }

        /// <summary>
        /// Asks the user through the client; without a client handler the answer is OK.
        /// </summary>
        protected DialogResult QueryUser(string message, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            if (UserQueryEvent != null)
            {
                return (DialogResult)ClientInvoke(UserQueryEvent, new object[] { message, caption, buttons, icon });
            }
            return DialogResult.OK;
        }

        /// <summary>
        /// Ends the download as cancelled after the user cancelled a question.
        /// </summary>
        protected void ThrowByDialogCancel(string message)
        {
            CLogger.Instance.Add(new CLogObject(CLogObject.EType.PROGRESS_INFO, message));
            throw new CDownloadException(CDownloadException.EType.FWDL_CANCELED);
        }

        protected void CheckForCancel()
        {
            if (Cancelled)
            {
                throw new CDownloadException(CDownloadException.EType.FWDL_CANCELED);
            }
        }

        /// <summary>
        /// Calls the handler on the client's thread and returns its result; ref arguments come
        /// back in args.
        /// </summary>
        protected object ClientInvoke(Delegate handler, object[] args)
        {
            if (_client != null && _client.InvokeRequired)
            {
                return _client.Invoke(handler, args);
            }
            return handler.DynamicInvoke(args);
        }
        #endregion
    }
}
