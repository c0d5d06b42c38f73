/*
 * Keeps one shared log of CLogObject entries in two lists: a full history and a filtered view that
 * is exposed through LogList. Add appends each entry to the history, and also to the view when its
 * type matches ShownLogTypes. Changing ShownLogTypes or calling ClearLog rebuilds the view from
 * the history.
 */
using System;
using System.Collections.Generic;

namespace FlasherBL
{
    public class CLogger
    {
        private static CLogger _instance = null;
        private static readonly object instanceLock = new object();

        private List<CLogObject> _originalLogList = new List<CLogObject>();
        private ThreadedBindingList<CLogObject> _shownLogList = new ThreadedBindingList<CLogObject>();
        private CLogObject.EType _shownLogTypes = CLogObject.EType.ALL;

        public ThreadedBindingList<CLogObject> LogList
        {
            get { return _shownLogList; }
        }

        public CLogObject.EType ShownLogTypes
        {
            get { return _shownLogTypes; }
            set
            {
                // The view is rebuilt only when the filter really changes, because a rebuild
                // clears and refills the whole view.
                if (_shownLogTypes != value)
                {
                    _shownLogTypes = value;
                    UpdateFilteredLog();
                }
            }
        }

        CLogger()
        {
        }

        public static CLogger Instance
        {
            get
            {
                // The lock ensures that threads racing on first access create only one instance.
                lock (instanceLock)
                {
                    if (_instance == null)
                    {
                        _instance = new CLogger();
                    }
                    return _instance;
                }
            }
        }

        public void Add(CLogObject logObject)
        {
            _originalLogList.Add(logObject);
            // An entry is shown when its type shares at least one flag bit with ShownLogTypes,
            // that is, when the bitwise AND is nonzero.
            if ((ShownLogTypes & logObject.Type) > 0)
                _shownLogList.Add(logObject);
            // Keeps the newest 30000 history entries by removing the oldest ones from the front;
            // for example, at 30001 entries the first one is dropped.
            if (_originalLogList.Count > 30000)
                _originalLogList.RemoveRange(0, _originalLogList.Count - 30000);
        }

        public void ClearLog()
        {
            _originalLogList.Clear();
            // Rebuilding the view from the now-empty history empties the view as well.
            UpdateFilteredLog();
        }

        private void UpdateFilteredLog()
        {
            // The view is refilled in history order using the current filter.
            _shownLogList.Clear();
            foreach (CLogObject logObject in _originalLogList)
            {
                if ((ShownLogTypes & logObject.Type) > 0)
                    _shownLogList.Add(logObject);
            }
        }
    }
}
