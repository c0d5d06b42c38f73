/*
 * Turns a parsed TLV list into typed VCP tag objects. A single shared instance holds a table that
 * maps each tag byte to a CVcpTag subclass, a display name and an accept flag. Convert walks the
 * TLV items in order, creates each tag through the table, and numbers the tags by position. Tags
 * missing from the table become base CVcpTag objects with a permissive accept layout. Known tags
 * are created through reflection, so every listed type must have a constructor that takes (byte,
 * string, CByteArray, bool).
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace FlasherBL.VCP
{
    class CVcpTagCreator
    {
        /// <summary>
        /// One table row: the class to create, the tag byte, the display name, and the accept flag
        /// that is passed to the constructor.
        /// </summary>
        private class CTagDescriptor
        {
            public Type Type { get; private set; }

            public byte ID { get; private set; }

            public string Name { get; private set; }

            public bool ShouldAccept { get; private set; }

            public CTagDescriptor(Type type, ETag id, bool shouldAccept, string name)
            {
                Type = type;
                // The ETag value is stored as a byte so that it can be compared directly with
                // CTlvItem.Tag.
                ID = (byte)id;
                ShouldAccept = shouldAccept;
                Name = name;
            }
        }

        /// <summary>
        /// Created once when the class is first used. The table is filled in the private
        /// constructor and is never changed afterward.
        /// </summary>
        static readonly CVcpTagCreator _instance = new CVcpTagCreator();

        /// <summary>
        /// Searched from the front, so if two rows share a byte, the earlier row wins.
        /// </summary>
        private List<CTagDescriptor> _knownTags = new List<CTagDescriptor>();

        public static CVcpTagCreator Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Plain and LBL variants often share a display name, for example "Custom data plain", so
        /// names alone do not identify the tag byte.
        /// </summary>
        private CVcpTagCreator()
        {
            // Rows typed as CVcpTag get only the base decoding, with no tag-specific layout.
            _knownTags.Add(new CTagDescriptor(typeof(CVcpTag), ETag.NOT_A_TAG, false, "Not a VCP tag"));
            _knownTags.Add(new CTagDescriptor(typeof(CVcpDesignator), ETag.DESIGNATOR, false, "Designator"));
            _knownTags.Add(new CTagDescriptor(typeof(CVcpTag), ETag.CRC16, false, "CRC16"));
            _knownTags.Add(new CTagDescriptor(typeof(CVcpTag), ETag.IV, false, "Abitrary IV"));
            _knownTags.Add(new CTagDescriptor(typeof(CVcpTag), ETag.MAC_INIT, false, "MAC init"));
            _knownTags.Add(new CTagDescriptor(typeof(CVcpTag), ETag.MAC_CHECK, false, "MAC check"));
            _knownTags.Add(new CTagDescriptor(typeof(CVcpUtf8), ETag.DESCRIPTION, false, "Description"));
            _knownTags.Add(new CTagDescriptor(typeof(CVcpPassword), ETag.PASSWORD, true, "Password required"));
            _knownTags.Add(new CTagDescriptor(typeof(CVcpKeySet), ETag.STORE_VCP_KEY_PLAIN, true, "Store first User VCP Key plain"));
            _knownTags.Add(new CTagDescriptor(typeof(CVcpKeySet), ETag.STORE_VCP_KEY_ZENDENIX, true, "Store first User VCP Key secured"));
            _knownTags.Add(new CTagDescriptor(typeof(CVcpKeySet), ETag.STORE_VCP_KEY_SECURE, true, "Store User VCP Key secured"));
            _knownTags.Add(new CTagDescriptor(typeof(CVcpKeyRemove), ETag.REMOVE_VCP_KEY_SECURE, true, "Remove User VCP Key"));
            _knownTags.Add(new CTagDescriptor(typeof(CVcpTag), ETag.CUSTOM_DATA_PLAIN, false, "Custom data plain"));
            _knownTags.Add(new CTagDescriptor(typeof(CVcpTag), ETag.CUSTOM_DATA_SECURE, false, "Custom data secured"));
            _knownTags.Add(new CTagDescriptor(typeof(CMobileKeySet), ETag.STORE_MOBILE_KEY_SET, true, "Store mobile key set"));
            _knownTags.Add(new CTagDescriptor(typeof(CMobileKeySet), ETag.REMOVE_MOBILE_KEY_SET, true, "Remove mobile key set"));
            _knownTags.Add(new CTagDescriptor(typeof(CUserKey), ETag.STORE_USER_KEY, true, "Store or remove user key"));
            _knownTags.Add(new CTagDescriptor(typeof(CVcpTag), ETag.MAC_CHECK_AND_TLV_END, false, "MAC check and TLV end"));
            _knownTags.Add(new CTagDescriptor(typeof(CVcpImageMeta), ETag.FWDL_IMAGE_META, false, "Download image meta"));
            _knownTags.Add(new CTagDescriptor(typeof(CVcpUtf8), ETag.DL_OBJECT_DESCRIPTION, false, "Download object description"));
            _knownTags.Add(new CTagDescriptor(typeof(CLblKey), ETag.LBL_STORE_VCP_KEY_PLAIN, true, "Store first User VCP Key plain"));
            _knownTags.Add(new CTagDescriptor(typeof(CLblKey), ETag.LBL_STORE_VCP_KEY_ZENDENIX, true, "Store first User VCP Key secured"));
            _knownTags.Add(new CTagDescriptor(typeof(CLblKey), ETag.LBL_STORE_VCP_KEY_SECURE, true, "Store User VCP Key secured"));
            _knownTags.Add(new CTagDescriptor(typeof(CVcpTag), ETag.LBL_CUSTOM_DATA_PLAIN, false, "Custom data plain"));
            _knownTags.Add(new CTagDescriptor(typeof(CVcpTag), ETag.LBL_CUSTOM_DATA_SECURE, false, "Custom data secured"));
            _knownTags.Add(new CTagDescriptor(typeof(CLblKeyset), ETag.LBL_STORE_MOBILE_KEY_SET, true, "Store mobile key set"));
            _knownTags.Add(new CTagDescriptor(typeof(CLblKeyset), ETag.LBL_REMOVE_MOBILE_KEY_SET, true, "Remove mobile key set"));
            _knownTags.Add(new CTagDescriptor(typeof(CLblKey), ETag.LBL_STORE_USER_KEY, true, "Store or remove user key"));
            _knownTags.Add(new CTagDescriptor(typeof(CLblKey), ETag.LBL_STORE_LC_MESSAGE_KEY, true, "Store LC message key"));
            _knownTags.Add(new CTagDescriptor(typeof(CVcpPassword), ETag.LBL_PASSWORD, true, "Password required"));
            _knownTags.Add(new CTagDescriptor(typeof(CVcpTag), ETag.LBL_TARGET_CHIP_ID, false, "Target chip ID"));
            _knownTags.Add(new CTagDescriptor(typeof(CVcpImage), ETag.LBL_FWDL_IMAGE, false, "Download image"));
            // Unlike most rows that use the base CVcpTag, this one is marked to accept.
            _knownTags.Add(new CTagDescriptor(typeof(CVcpTag), ETag.CREDIT_LIMIT, true, "Credit limit"));
            _knownTags.Add(new CTagDescriptor(typeof(CLblNoCAuth), ETag.LBL_LC_PROJ_ID_PERM, true, "LC Project ID permission"));
            // Both restricted tags use the same chip-ID decoding and differ only in ID and name.
            _knownTags.Add(new CTagDescriptor(typeof(CChipIdRestricted), ETag.REMOVE_VCP_KEY_RESTRICTED, true, "Remove all VCP keys"));
            _knownTags.Add(new CTagDescriptor(typeof(CChipIdRestricted), ETag.SET_MIFARE_FLAG_RESTRICTED, true, "Set MIFARE flag"));
            _knownTags.Add(new CTagDescriptor(typeof(CLblKey), ETag.LBL_STORE_USER_KEY_A4K, true, "Store or remove user key"));
            _knownTags.Add(new CTagDescriptor(typeof(CVcpCustomBinData), ETag.DL_CUSTOM_BIN_DATA, false, "Download custom binary data"));
            _knownTags.Add(new CTagDescriptor(typeof(CVcpCustomBinDataMeta), ETag.DL_CUSTOM_BIN_DATA_META, false, "Download custom binary data meta"));
        }

        /// <summary>
        /// Produces one tag for each TLV item in the same order. Empty input gives an empty list.
        /// </summary>
        public List<CVcpTag> Convert(CTlv tlvList)
        {
            int index = 0;
            List<CVcpTag> vcpList = new List<CVcpTag>();

            foreach (CTlvItem item in tlvList)
            {
                CVcpTag tag = CreateTag(item);
                // Index is set after construction, so a tag's constructor always sees the default
                // value.
                tag.Index = index++;
                vcpList.Add(tag);
            }

            return vcpList;
        }

        private CVcpTag CreateTag(CTlvItem item)
        {
            // A linear search of the table that matches the tag byte.
            CTagDescriptor descriptor = _knownTags.Find(x => x.ID == item.Tag);
            if (descriptor == null)
            {
                // An unknown tag is marked to accept and allows 0 to 80 bytes of hex accept data,
                // because its real layout is not known.
                return new CVcpTag(item.Tag, "<Unknown tag>", item.Value, true) { AcceptTagCmdInfo = new CVcpTag.CAcceptTagCmdInfo(0, 80, "Required accept data unknown", CVcpTag.CAcceptTagCmdInfo.EEncoding.Hex) };
            }
            try
            {
                // The arguments must match a constructor's parameter order. A listed type without
                // such a constructor fails here, and that failure is not caught below.
                return (CVcpTag)Activator.CreateInstance(descriptor.Type, new object[] { descriptor.ID, descriptor.Name, item.Value, descriptor.ShouldAccept });
            }
            catch (TargetInvocationException e)
            {
                // Rethrows the exception that the tag constructor raised, so callers never see the
                // reflection wrapper.
                throw (e.InnerException);
            }
        }
    }
}
