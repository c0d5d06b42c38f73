using System.ComponentModel;
using System.Threading;

namespace FlasherBL
{
    /// <summary>
    /// A BindingList that may be changed from a worker thread while a grid shows it: each change
    /// runs on the thread that created the list, when that thread has a synchronization context.
    /// </summary>
    public class ThreadedBindingList<T> : BindingList<T>
    {
        private SynchronizationContext _context = SynchronizationContext.Current;

        private void OnOwnThread(SendOrPostCallback change)
        {
            if (_context == null || _context == SynchronizationContext.Current)
            {
                change(null);
            }
            else
            {
                _context.Send(change, null);
            }
        }

        protected override void InsertItem(int index, T item)
        {
            OnOwnThread(x => base.InsertItem(index, item));
        }

        protected override void RemoveItem(int index)
        {
            OnOwnThread(x => base.RemoveItem(index));
        }

        protected override void ClearItems()
        {
            OnOwnThread(x => base.ClearItems());
        }
    }
}
