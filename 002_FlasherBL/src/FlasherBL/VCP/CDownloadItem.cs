/*
 * Holds one downloadable block cut out of a VCP stream, built either from firmware image metadata
 * or from custom binary data metadata. Each item carries display strings for its type, OS version
 * and description. CFlasherFileVCP creates the items, and GetDownloadBlocks later splits the
 * stored bytes into chunks for transfer.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace FlasherBL.VCP
{
    public class CDownloadItem
    {
        /// <summary>
        /// Holds only the item's own bytes, sliced from the full stream; for custom data these
        /// include padding, so ImageSize can exceed DisplaySize.
        /// </summary>
        private CByteArray Data { get; set; }
        /// <summary>
        /// Stays true for custom binary data items, whose constructor does not set it.
        /// </summary>
        public bool IgnoreProductID { get; private set; } = true;
        public int TagIndex { get; private set; }
        public string ImageTypeString { get; private set; }
        public string ImageOsVersionString { get; private set; }
        public string Description { get; private set; }
        public int DisplaySize { get; private set; }
        public uint ImageOsVersion { get; set; }
        public byte ImageOsPID { get; private set; }
        public byte DLImageVersion { get; private set; }
        //ACL 
        public List<byte> AllowedTargetIDs { get; private set; }
        public int ImageSize
        {
            get { return this.Data.Length; }
        }

        public CDownloadItem(CVcpImageMeta imageMeta, List<CVcpUtf8> imageText, CByteArray vcpStream, int tagIndex)
        {
            StringBuilder sb = new StringBuilder();
            // Concatenates all description text tags in order, with no separator.
            imageText.ForEach(delegate (CVcpUtf8 x) { sb.Append(x.Value); });
            this.Data = new CByteArray(vcpStream, imageMeta.ImageOffset, imageMeta.ImageSize);
            this.TagIndex = tagIndex;
            this.DisplaySize = ImageSize;
            this.ImageOsPID = imageMeta.ImageOsPID;
            this.ImageOsVersion = imageMeta.ImageOsVersion;

            //ACL: set variant parameters from imageMeta
            IgnoreProductID = imageMeta.IgnoreProductID;
            AllowedTargetIDs = imageMeta.AllowedTargetIDs;
            DLImageVersion = imageMeta.DLImageVersion;
            // A zero OS version is shown as "-" instead of being formatted.
            if (ImageOsVersion == 0)
            {
                ImageOsVersionString = "-";
            }
            else
            {
                ImageOsVersionString = CUtils.VersionUIntToString(ImageOsVersion, 4, true);
            }
            // The type text is looked up from the DL image version byte, not from the OS version.
            ImageTypeString = CEnumUtils.GetDescription(typeof(CVcpImageMeta.EImageType), DLImageVersion);
            this.Description = sb.ToString();
        }

        public CDownloadItem(CVcpCustomBinDataMeta imageMeta, List<CVcpUtf8> imageText, CByteArray vcpStream, int tagIndex)
        {
            StringBuilder sb = new StringBuilder();
            imageText.ForEach(delegate (CVcpUtf8 x) { sb.Append(x.Value); });
            this.TagIndex = tagIndex;
            //make block data a multiple of 16 as required for download
            int remainder = 0;
            // Example: ImageSize 100 gives remainder 12 and a 128-byte slice (100 + 12 + 16),
            // while ImageSize 96 gives remainder 0 and 112 bytes. The extra 16 bytes are added in
            // every case.
            if (imageMeta.ImageSize % 16 != 0)
            {
                remainder = 16 - imageMeta.ImageSize % 16;
            }
            int streamLength = imageMeta.ImageSize + remainder + 16;

            this.Data = new CByteArray(vcpStream, imageMeta.ImageOffset, streamLength);
            // DisplaySize keeps the unpadded size from the metadata.
            this.DisplaySize = imageMeta.ImageSize;
            this.Description = sb.ToString();
            this.ImageOsVersionString = "-";
            this.ImageTypeString = "Custom binary data";
        }

        public List<byte[]> GetDownloadBlocks(int blockSize, int alignment)
        {
            // Alignment is checked on the whole item; for example, 128 bytes with alignment 16
            // passes. A blockSize or alignment of 0 throws DivideByZeroException from the modulo.
            if (Data.Length % alignment != 0)
            {
                throw new Exception(String.Format("Item size is not a multiple of {0} bytes", alignment));
            }
            int partialBlockCount = 0;
            // Example: 128 bytes with blockSize 48 gives blocks of 48, 48 and 32; lastBlockSize is
            // used only for the final short block.
            int lastBlockSize = Data.Length % blockSize;
            if (lastBlockSize != 0)
            {
                partialBlockCount = 1;
            }
            List<byte[]> list = new List<byte[]>(Data.Length / blockSize + partialBlockCount);
            for (int i = 0; i < Data.Length; i = i + blockSize)
            {
                if ((i + blockSize) <= Data.Length)
                {
                    list.Add(Data.GetRange(i, blockSize));
                }
                else
                {
                    list.Add(Data.GetRange(i, lastBlockSize));
                }
            }
            return list;
        }
    }
}
