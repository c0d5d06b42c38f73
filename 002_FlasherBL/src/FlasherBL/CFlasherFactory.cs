using System;
using System.IO;
using FlasherBL.SM4000;
using FlasherBL.SM6000;
using FlasherBL.VCP;

namespace FlasherBL
{
    /// <summary>
    /// Picks the flasher for a file: a .vcp file is a VCP package; a .bin image is an SM-6000
    /// image when it lists allowed hardware IDs (tag 0x11), an SM-4300 / BT-4000 image when it
    /// has a BT-4000 version (tag 35), else an SM-4000 image.
    /// </summary>
    public class CFlasherFactory
    {
        private static readonly CFlasherFactory _instance = new CFlasherFactory();

        public static CFlasherFactory Instance
        {
            get { return _instance; }
        }

        private CFlasherFactory()
        {
        }

        public CFlasher GetFlasher(string fileName)
        {
            if (string.Equals(Path.GetExtension(fileName), ".vcp", StringComparison.OrdinalIgnoreCase))
            {
                return new CFlasherVCP(fileName);
            }
            CTlv tlv = new CTlv(File.ReadAllBytes(fileName), CTlv.ELenWidth.THREE_BYTES);
            if (tlv.Exists(0x11))
            {
                return new CFlasher6000(fileName);
            }
            if (tlv.Exists(35))
            {
                return new CFlasher4300(fileName);
            }
            return new CFlasher4000(fileName);
        }
    }
}
