using System;
using System.Windows.Forms;

namespace FlasherGUI
{
    /// <summary>
    /// Shows the wait cursor until disposed: using (new CursorWait()) { ... }.
    /// </summary>
    public sealed class CursorWait : IDisposable
    {
        private readonly Cursor _previous;

        public CursorWait()
        {
            _previous = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
        }

        public void Dispose()
        {
            Cursor.Current = _previous ?? Cursors.Default;
        }
    }
}
