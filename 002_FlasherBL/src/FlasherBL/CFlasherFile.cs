using System;
using System.IO;

namespace FlasherBL
{
    /// <summary>
    /// A flasher file on disk: it must have the extension and stay within maxSize bytes. The
    /// derived classes parse the content and set the Description.
    /// </summary>
    public class CFlasherFile
    {
        public string Filename { get; private set; }

        public string Description { get; protected set; }

        public string CreationDate { get; private set; }

        public CFlasherFile(string fileName, int maxSize, string extension)
        {
            FileInfo fileInfo = new FileInfo(fileName);
            if (!string.Equals(fileInfo.Extension, extension, StringComparison.OrdinalIgnoreCase))
            {
                throw new Exception(string.Format("A {0} file is expected", extension));
            }
            if (fileInfo.Length > maxSize)
            {
                throw new Exception(string.Format("File exceeds {0} bytes", maxSize));
            }
            Filename = fileName;
            CreationDate = fileInfo.LastWriteTime.ToString();
        }

        public virtual string GetDetailedInfo()
        {
            return Description;
        }
    }
}
