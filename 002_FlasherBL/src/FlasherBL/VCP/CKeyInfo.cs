/*
 * Holds the key type, KDF, storage kind and optional fingerprint reported for one reader key
 * place, turning raw bytes into enum values and display strings.
 */
using System.ComponentModel;
using System;

namespace FlasherBL.VCP
{
    public class CKeyInfo
    {
        /// <summary>
        /// Type or KDF bytes outside their enums become UNKNOWN, while their strings still come
        /// from the raw byte. Places below 0x80 are persistent and places from 0x80 upward are
        /// volatile; 0x7F gives "Persistent", 0x80 gives "Volatile".
        /// </summary>
        public CKeyInfo(byte type, byte kdf, byte index)
        {
            TypeString = CEnumUtils.GetDescription(typeof(EType), type);
            if (Enum.IsDefined(typeof(EType), type))
            {
                Type = (EType)type;
            }
            else
            {
                Type = EType.UNKNOWN;
            }
            KdfString = CEnumUtils.GetDescription(typeof(EKdf), kdf);
            if (Enum.IsDefined(typeof(EKdf), kdf))
            {
                Kdf = (EKdf)kdf;
            }
            else
            {
                Kdf = EKdf.UNKNOWN;
            }
            StorageType = CEnumUtils.GetDescription((index < 0x80) ? EStorageType.FLASH : EStorageType.RAM);
            Index = index;
        }

        /// <summary>
        /// Used when a fingerprint is known; with the shorter constructor Fingerprint stays null.
        /// </summary>
        public CKeyInfo(byte type, byte kdf, byte index, byte[] fingerprint)
            : this(type, kdf, index)
        {
            Fingerprint = new CByteArray(fingerprint).ToString();
        }

        public enum EType : byte
        {
            [Description("Empty")]
            EMPTY = 0,
            [Description("DES")]
            DES = 1,
            [Description("2K3DES")]
            DES2K = 2,
            [Description("3K3DES")]
            DES3K = 3,
            [Description("AES 128")]
            AES128 = 4,
            [Description("AES 256")]
            AES256 = 5,
            [Description("MIFARE Crypto1")]
            MIFARE = 6,
            [Description("ARIOS site key")]
            ARIOS = 7,
            [Description("ARIOS AES site key")]
            ARIOS_AES = 8,
            [Description("AES 256 VCP")]
            AES256VCP = 10,
            [Description("AES 128 LTK")]
            AES128_LTK = 11,
            [Description("AES 128 DUK")]
            AES128_DUK = 12,
            [Description("AES 128 INIT")]
            AES128_INIT = 13,
            /// <summary>
            /// A user key whose type is still to be chosen (FormShowKeyStore's new key); no
            /// reader answers it.
            /// </summary>
            [Description("User key")]
            USER_KEY = 253,
            /// <summary>
            /// Set by GetKeyInfo in CFlasherVCP when the reader does not return the key at a place.
            /// </summary>
            [Description("2nd key index")]
            SECOND_PLACE = 254,
            [Description("Unknown")]
            UNKNOWN = 255
        }

        public enum EKdf : byte
        {
            [Description("No KDF applied")]
            NONE = 0,
            [Description("Zendenix KDFs for data encryption")]
            ZENDENIX = 1,
            [Description("NXP SAM AV1 compatible")]
            NXP_SAM_AV1 = 2,
            [Description("NXP SAM AV2 semi-compatible")]
            NXP_SAM_AV2_SEMI = 3,
            [Description("ZENDENIX neon authentication/encryption")]
            ZENDENIX_NEON = 5,
            [Description("LC_MESSAGE encryption")]
            LC_MESSAGE = 6,
            [Description("NXP SAM AV2/AV3 compatible")]
            NXP_SAM_AV2_AV3 = 7,
            [Description("Unknown")]
            UNKNOWN = 255,
        }

        /// <summary>
        /// Used only through its descriptions; StorageType stores the description text and not the
        /// enum value.
        /// </summary>
        public enum EStorageType : byte
        {
            [Description("Volatile")]
            RAM = 0,
            [Description("Persistent")]
            FLASH = 1
        }

        public string TypeString
        {
            get;
            private set;
        }

        public EType Type
        {
            get;
            private set;
        }

        public EKdf Kdf
        {
            get;
            private set;
        }

        public string KdfString
        {
            get;
            private set;
        }

        public byte Index
        {
            get;
            private set;
        }

        public string StorageType
        {
            get;
            private set;
        }

        public string Fingerprint
        {
            get;
            private set;
        }
    }
}
