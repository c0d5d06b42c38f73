using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace FlasherBL
{
    /// <summary>
    /// A list of TLV items: a one-byte tag, a big-endian length of one or three bytes, then the
    /// value. Parsing stops after the end tag, when one is given, so data behind it is not read as
    /// TLV.
    /// </summary>
    public class CTlv : IEnumerable<CTlvItem>
    {
        public enum ELenWidth
        {
            ONE_BYTE = 1,
            THREE_BYTES = 3,
        }

        /// <summary>
        /// Tags of the items in a reader's VCP get-tag response.
        /// </summary>
        public enum EESpecialTags : byte
        {
            ESET_TAG_TAGINDEX = 0x01,
            ESET_TAG_TAG = 0x02,
            ESET_TAG_LABEL = 0x03,
        }

        private List<CTlvItem> _items = new List<CTlvItem>();

        public CTlv(byte[] data, ELenWidth lenWidth, int endTag = -1)
        {
            int width = (int)lenWidth;
            int pos = 0;
            while (pos < data.Length)
            {
                if (pos + 1 + width > data.Length)
                {
                    throw new Exception("Invalid TLV data: truncated item header");
                }
                byte tag = data[pos];
                int length = (int)CUtils.ArrayToUInt32(data, pos + 1, width);
                pos += 1 + width;
                if (pos + length > data.Length)
                {
                    throw new Exception(string.Format("Invalid TLV data: tag {0} exceeds the data", tag));
                }
                _items.Add(new CTlvItem(tag, new CByteArray(data, pos, length)));
                pos += length;
                if (tag == endTag)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Returns the items with this tag, throwing unless their count and each length lie within
        /// the bounds. With mustBeLast the last of them must be the list's last item.
        /// </summary>
        public List<CTlvItem> CheckGetItems(byte tag, int minCount, int maxCount, int minLen, int maxLen, bool mustBeLast)
        {
            List<CTlvItem> items = _items.FindAll(x => x.Tag == tag);
            if (items.Count < minCount || items.Count > maxCount)
            {
                throw new Exception(string.Format("Tag {0}: {1} items found, {2} to {3} expected", tag, items.Count, minCount, maxCount));
            }
            foreach (CTlvItem item in items)
            {
                if (item.Value.Length < minLen || item.Value.Length > maxLen)
                {
                    throw new Exception(string.Format("Tag {0}: length {1}, {2} to {3} expected", tag, item.Value.Length, minLen, maxLen));
                }
            }
            if (mustBeLast && items.Count > 0 && items[items.Count - 1] != _items[_items.Count - 1])
            {
                throw new Exception(string.Format("Tag {0} is not the last item", tag));
            }
            return items;
        }

        public CTlvItem FindFirst(byte tag)
        {
            return _items.Find(x => x.Tag == tag);
        }

        public bool Exists(byte tag)
        {
            return _items.Exists(x => x.Tag == tag);
        }

        public IEnumerator<CTlvItem> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// One TLV item. The casts read the value big-endian, or as UTF-8 text.
    /// </summary>
    public class CTlvItem
    {
        public byte Tag { get; private set; }

        public CByteArray Value { get; private set; }

        public CTlvItem(byte tag, CByteArray value)
        {
            Tag = tag;
            Value = value;
        }

        public static explicit operator ushort(CTlvItem item)
        {
            return (ushort)CUtils.ArrayToUInt32(item.Value.ToArray(), 0, item.Value.Length);
        }

        public static explicit operator uint(CTlvItem item)
        {
            return CUtils.ArrayToUInt32(item.Value.ToArray(), 0, item.Value.Length);
        }

        public static explicit operator string(CTlvItem item)
        {
            return Encoding.UTF8.GetString(item.Value.ToArray());
        }
    }
}
