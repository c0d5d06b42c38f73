/*
 * Defines the byte-sized VCP tag IDs, a second set of tag values kept as plain byte constants, and
 * a small holder pairing an LC project ID with its permission place. ETag is based on byte, so
 * every member must fit in 0..255. A byte cast to ETag that matches no member keeps its number and
 * has no name. The CConfigAppCmd constants reuse numbers that ETag also names, without being tied
 * to the enum.
 */
namespace FlasherBL.VCP
{
    /// <summary>
    /// VCP tag IDs.
    /// </summary>
    public enum ETag : byte
    {
        /// <summary>
        /// NOT_A_TAG is 0, so default(ETag), and a zero byte cast to ETag, both come out as
        /// NOT_A_TAG.
        /// </summary>
        NOT_A_TAG = 0,
        DESIGNATOR = 1,
        CRC16 = 2,
        IV = 3,
        MAC_INIT = 4,
        MAC_CHECK = 5,
        DESCRIPTION = 6,
        PASSWORD = 7,
        STORE_VCP_KEY_PLAIN = 8,
        STORE_VCP_KEY_ZENDENIX = 9,
        STORE_VCP_KEY_SECURE = 10,
        REMOVE_VCP_KEY_SECURE = 11,
        CUSTOM_DATA_PLAIN = 12,
        CUSTOM_DATA_SECURE = 13,
        STORE_MOBILE_KEY_SET = 14,
        REMOVE_MOBILE_KEY_SET = 15,
        STORE_USER_KEY = 16,
        LBL_STORE_VCP_KEY_PLAIN = 17,
        LBL_STORE_VCP_KEY_ZENDENIX = 18,
        LBL_STORE_VCP_KEY_SECURE = 19,
        LBL_CUSTOM_DATA_PLAIN = 20,
        LBL_CUSTOM_DATA_SECURE = 21,
        LBL_STORE_MOBILE_KEY_SET = 22,
        LBL_REMOVE_MOBILE_KEY_SET = 23,
        LBL_STORE_USER_KEY = 24,
        LBL_STORE_LC_MESSAGE_KEY = 25,
        LBL_PASSWORD = 26,
        LBL_TARGET_CHIP_ID = 27,
        MAC_CHECK_AND_TLV_END = 28,
        LBL_FWDL_IMAGE = 29,
        FWDL_IMAGE_META = 30,
        DL_OBJECT_DESCRIPTION = 31,
        CREDIT_LIMIT = 32,
        LBL_LC_PROJ_ID_PERM = 33,
        REMOVE_VCP_KEY_RESTRICTED = 34,
        SET_MIFARE_FLAG_RESTRICTED = 35,
        LBL_STORE_USER_KEY_A4K = 36,
        DL_CUSTOM_BIN_DATA = 37,
        DL_CUSTOM_BIN_DATA_META = 38,
    }

    /// <summary>
    /// Tags whose accept data names a key place, as FormSelectKeyplace tells them apart.
    /// </summary>
    public static class CConfigAppCmd
    {
        /// <summary>
        /// These are the same numbers as ETag members: 8 to 10 match the STORE_VCP_KEY_* members,
        /// 17 to 19 match the LBL_STORE_VCP_KEY_* members, and 36 matches LBL_STORE_USER_KEY_A4K.
        /// As plain bytes they compare with a raw tag byte without a cast.
        /// </summary>
        public const byte TAG_USERVCP_READER = 8;
        public const byte TAG_USERVCP_PICOPASS = 9;
        public const byte TAG_USERVCP_ISO14443A = 10;
        public const byte TAG_MOBILE_KEYSET = 14;
        public const byte TAG_DELETE_MOBILE_KEYSET = 15;
        public const byte TAG_USERVCP_MAD_KEY_SET = 17;
        public const byte TAG_USERVCP_MAD_KEY_SET_UID = 18;
        public const byte TAG_USERVCP_MAD_KEY_SET_WITH_CHALLENGE = 19;
        public const byte TAG_2ND_GEN_MOBILE_KEYSET = 22;
        public const byte TAG_DELETE_2ND_GEN_MOBILE_KEYSET = 23;
        public const byte TAG_2ND_GEN_USER_KEY = 24;
        public const byte TAG_LC_MESSAGE_KEY = 25;
        public const byte TAG_2ND_GEN_USER_TXPK = 36;
    }

    /// <summary>
    /// The LC project ID held at a permission place; an empty ID means a free place.
    /// </summary>
    public class CPermissionInfo
    {
        /// <summary>
        /// Holds the array reference passed to the constructor, not a copy, so later changes to
        /// that array show here. Only the constructor sets it.
        /// </summary>
        public byte[] LcProjectId { get; private set; }

        public byte Place { get; private set; }

        /// <summary>
        /// Neither argument is checked, so a null lcProjectId is stored as given.
        /// </summary>
        public CPermissionInfo(byte[] lcProjectId, byte place)
        {
            LcProjectId = lcProjectId;
            Place = place;
        }
    }
}
