using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace FlasherGUI
{
    /// <summary>
    /// The recent-file list behind a drop-down item: the newest file first, each file once, at
    /// most MaxEntries files. Clicking an entry raises RecentFileClickEvent with its path.
    /// </summary>
    public class CMruManager
    {
        public const int MaxEntries = 10;

        public delegate void RecentFileClick(string fileName);

        public event RecentFileClick RecentFileClickEvent;

        private readonly ToolStripDropDownItem _dropDown;
        private readonly List<string> _files = new List<string>();

        // Windows paths ignore case; elsewhere two names that differ in case are two files.
        private static readonly StringComparison PathComparison =
            Path.DirectorySeparatorChar == '\\' ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;

        public CMruManager(ToolStripDropDownItem dropDown)
        {
            _dropDown = dropDown;
            UpdateMenu();
        }

        /// <summary>
        /// The files, newest first.
        /// </summary>
        public string[] RecentFileList
        {
            get { return _files.ToArray(); }
        }

        /// <summary>
        /// Puts fileName at the top; a file already in the list moves there.
        /// </summary>
        public void AddRecentFile(string fileName)
        {
            RemoveFromList(fileName);
            _files.Insert(0, fileName);
            if (_files.Count > MaxEntries)
            {
                _files.RemoveRange(MaxEntries, _files.Count - MaxEntries);
            }
            UpdateMenu();
        }

        public void RemoveRecentFile(string fileName)
        {
            RemoveFromList(fileName);
            UpdateMenu();
        }

        /// <summary>
        /// Replaces the list with a stored one (newest first).
        /// </summary>
        public void LoadRecentFileList(string[] fileNames)
        {
            _files.Clear();
            foreach (string fileName in fileNames)
            {
                if (!string.IsNullOrEmpty(fileName) && _files.FindIndex(x => string.Equals(x, fileName, PathComparison)) < 0 &&
                    _files.Count < MaxEntries)
                {
                    _files.Add(fileName);
                }
            }
            UpdateMenu();
        }

        private void RemoveFromList(string fileName)
        {
            _files.RemoveAll(x => string.Equals(x, fileName, PathComparison));
        }

        private void UpdateMenu()
        {
            _dropDown.DropDownItems.Clear();
            for (int i = 0; i < _files.Count; i++)
            {
                ToolStripMenuItem item = new ToolStripMenuItem(string.Format("&{0} {1}", (i + 1) % 10, _files[i]));
                item.Tag = _files[i];
                item.Click += Item_Click;
                _dropDown.DropDownItems.Add(item);
            }
            if (_files.Count == 0)
            {
                _dropDown.DropDownItems.Add(new ToolStripMenuItem("(no recent files)") { Enabled = false });
            }
        }

        private void Item_Click(object sender, EventArgs e)
        {
            string fileName = (string)((ToolStripItem)sender).Tag;
            RecentFileClickEvent?.Invoke(fileName);
        }
    }
}
