/*
 * Loads a VCP package: it parses the one-byte-length TLV stream, checks the designator tag, picks
 * a description, converts every TLV into a typed CVcpTag and collects the downloadable images. The
 * tag list built in the constructor is shared by the query methods, GetDetailedInfo and
 * FindAllDownloadItems. FindAllDownloadItems must run after that list exists, because each image
 * is matched against metadata and text tags earlier in it. Each download item keeps a slice of the
 * raw file bytes located by its metadata.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace FlasherBL.VCP
{
    public class CFlasherFileVCP : CFlasherFile
    {
        public byte Version { get; private set; }
        public byte Platform { get; private set; }

        //holds all downloadable images
        public List<CDownloadItem> itemList { get; private set; }

        //holds all VCP action tags
        internal List<CVcpTag> VcpTags { get; set; }

        public CFlasherFileVCP(string fileName) : base(fileName, 5000000, ".vcp")
        {
            byte[] data = File.ReadAllBytes(fileName);
            CTlv tlvVcp = new CTlv(data, CTlv.ELenWidth.ONE_BYTE, (int)ETag.MAC_CHECK_AND_TLV_END);
            // Tag 1 must be a single 5-byte item: three ASCII magic bytes, then the version byte
            // and the platform byte.
            var tagItems = tlvVcp.CheckGetItems(1, 1, 1, 5, 5, false);
            string magic = Encoding.ASCII.GetString(tagItems[0].Value.ToArray(), 0, 3);
            if (!magic.Equals("VCP"))
            {
                throw new Exception("Invalid MAGIC in VCP designator tag");
            }
            Version = tagItems[0].Value[3];
            Platform = tagItems[0].Value[4];
            // The platform only picks a default description; a DESCRIPTION tag found later
            // replaces it.
            if (Platform == (byte)CVcpDesignator.EPlatform.A4K)
            {
                Description = "VCP for ZENDENIX 4000 series";
            }
            else if (Platform == (byte)CVcpDesignator.EPlatform.A6K)
            {
                Description = "VCP for ZENDENIX 6000 series";
            }
            else
            {
                Description = "Versatile Configuration Package";
            }

            //convert TLVs to VCP tags 
            VcpTags = CVcpTagCreator.Instance.Convert(tlvVcp);
            // Find returns the first DESCRIPTION tag, so any later ones are ignored here.
            CVcpTag t = VcpTags.Find(x => x.ID == (byte)ETag.DESCRIPTION);
            if (t != null)
            {
                this.Description = t.Value;
            }

            // This runs last because it needs both VcpTags and the raw bytes to slice images from.
            FindAllDownloadItems(data);
        }
        public bool Exists(ETag tag)
        {
            return VcpTags.Exists(x => x.ID == (byte)tag);
        }

        /// <summary>
        /// Returns false for an empty array, and stops at the first tag that is present.
        /// </summary>
        public bool ExistsOneOf(ETag[] tags)
        {
            foreach (var tag in tags)
            {
                if (Exists(tag))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Counts every tag with this ID, returning 0 when there are none.
        /// </summary>
        public int Count(ETag tag)
        {
            return VcpTags.FindAll(x => x.ID == (byte)tag).Count;
        }

        /// <summary>
        /// Finds all the images for download.
        /// IMAGE_META or CUSTOM_BIN_DATA_META must appear prior to an image.
        /// </summary>
        /// <param name="vcpStream">byte array containing the complete VCP file data</param>
        private void FindAllDownloadItems(byte[] vcpStream)
        {
            itemList = new List<CDownloadItem>();
            // FindAll keeps list order, so images are processed in the order their tags appear.
            var items = VcpTags.FindAll(x => x.ID == (byte)ETag.LBL_FWDL_IMAGE || x.ID == (byte)ETag.DL_CUSTOM_BIN_DATA);
            // Marks the start of the window in which metadata and text for the current image may
            // lie; each window ends just before the image's own Index.
            int begin = 0;
            foreach (CVcpTag image in items)
            {
                ETag exp_meta_tag;
                CVcpImageMeta meta = null;
                CVcpCustomBinDataMeta metaBinData = null;
                if (image.ID == (byte)ETag.LBL_FWDL_IMAGE)
                {
                    exp_meta_tag = ETag.FWDL_IMAGE_META;
                    // Takes the first matching meta tag in the window; a tag with this ID of a
                    // different class would make the cast throw InvalidCastException.
                    meta = (CVcpImageMeta)(VcpTags.Find(x => x.ID == (byte)exp_meta_tag && x.Index >= begin && x.Index < image.Index));
                    if (meta == null)
                    {
                        throw new System.Exception(string.Format("Missing tag {0} prior to {1} tag {2} at index {3}", exp_meta_tag, image.ID, image.Name, image.Index));
                    }
                }
                else
                {
                    exp_meta_tag = ETag.DL_CUSTOM_BIN_DATA_META;
                    metaBinData = (CVcpCustomBinDataMeta)(VcpTags.Find(x => x.ID == (byte)exp_meta_tag && x.Index >= begin && x.Index < image.Index));
                    if (metaBinData == null)
                    {
                        throw new System.Exception(string.Format("Missing tag {0} prior to {1} tag {2} at index {3}", exp_meta_tag, image.ID, image.Name, image.Index));
                    }
                }

                // Every description tag in the window is passed along and joined into the item's
                // description.
                List<CVcpUtf8> text = VcpTags.FindAll(x => x.ID == (byte)ETag.DL_OBJECT_DESCRIPTION && x.Index >= begin && x.Index < image.Index).ConvertAll(x => (CVcpUtf8)x);
                if (image.ID == (byte)ETag.LBL_FWDL_IMAGE)
                {
                    // Each item gets its own CByteArray over the whole file and slices its image
                    // from it using the metadata's offset and size.
                    itemList.Add(new CDownloadItem(meta, text, new CByteArray(vcpStream), image.Index));
                }
                else
                {
                    itemList.Add(new CDownloadItem(metaBinData, text, new CByteArray(vcpStream), image.Index));
                }
                // Moving the window past this image means metadata is never shared: with meta at
                // index 0 and images at 1 and 2, the second image finds no meta and throws.
                begin = image.Index + 1;
            }
        }

        public override string GetDetailedInfo()
        {
            // Writes one line per tag, with its numeric ID and name.
            StringBuilder sb = new StringBuilder("Tags in this VCP:\r\n");
            foreach (CVcpTag tag in VcpTags)
            {
                sb.AppendFormat(" {0}\t{1}\r\n", tag.ID, tag.Name);
            }
            return sb.ToString();
        }
    }
}
