/*
 * Static helpers that list serial, WinUSB and FTDI ports as display strings, convert between
 * numbers, BCD bytes and version strings, and compute a CRC-16, AES, AES-CMAC and SHA-256 over
 * byte arrays. CByteArray extends List<byte> with hex parsing and formatting, endian-aware integer
 * reads and writes, in-place range edits and concatenation operators, and it calls CUtils for
 * byte-order conversion. CUtils.UIntToArray in turn relies on CByteArray's Reverse and trim
 * methods. SYearWeek captures a year and week number under the current culture's calendar rules.
 * GetAvailableUsbPorts fills a CUsbInfo with details that line up by index with the strings it
 * returns.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Ports;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using FTD2XX_NET;
using MadWizard.WinUSBNet;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Macs;
using Org.BouncyCastle.Crypto.Parameters;

namespace FlasherBL
{
    public class CUtils
    {
        public static string[] GetAvailablePorts()
        {
            string[] ports = SerialPort.GetPortNames();
            // Sorts by the first run of digits in each name, so COM3 comes before COM10, the
            // reverse of a plain string sort.
            Array.Sort(ports, ComPortComparer);
            return ports;
        }

        private static int ComPortComparer(string str1, string str2)
        {
            try
            {
                int port1 = Convert.ToInt32(Regex.Match(str1, @"\d+").Value);
                int port2 = Convert.ToInt32(Regex.Match(str2, @"\d+").Value);
                // Example: COM3 against COM10 gives 3 - 10 = -7, so COM3 sorts first.
                return port1 - port2;
            }
            catch
            {
                // A name with no digits gives an empty match that Convert cannot parse, so such a
                // name compares as equal to anything.
                return 0;
            }
        }

        /// <summary>
        /// For each device found under the fixed interface GUID that opens, adds one display string
        /// to the result and one entry each to the detail and serial-number lists, so index i of
        /// all three refers to the same device. Devices whose USBDevice constructor throws are
        /// skipped entirely.
        /// </summary>
        public static string[] GetAvailableUsbPorts(CUsbInfo usbInfo)
        {
            List<string> availableUsbPorts = new List<string>();
            List<string> usbDeviceInfo = new List<string>();
            List<string> usbSerialNumbers = new List<string>();
            int snLength = 0;

#pragma warning disable CS0618 // Type or member is obsolete
            foreach (USBDeviceInfo device in USBDevice.GetDevices(@"{60beef25-e926-4b32-847d-aa6172b2e7a4}"))
            {
                USBDevice usbDevice;
                try
                {
                    usbDevice = new USBDevice(device);
                }
                catch
                {
                    continue;
                }

                // The raw descriptor serial number is stored with any control characters, while
                // the display texts use the filtered copy.
                usbSerialNumbers.Add(usbDevice.Descriptor.SerialNumber);

                // Control characters are stripped before the text goes into the multi-line details
                // and the one-line port string.
                var manufacturer = new string(usbDevice.Descriptor.Manufacturer.Where(c => !char.IsControl(c)).ToArray());
                var product = new string(usbDevice.Descriptor.Product.Where(c => !char.IsControl(c)).ToArray());
                var serialNumber = new string(usbDevice.Descriptor.SerialNumber.Where(c => !char.IsControl(c)).ToArray());

                // The full, untruncated values go into the detail text handed back through
                // usbInfo.
                string hwTable = "Manufacturer:\t" + manufacturer + "\r\n"
                + "Product:\t\t" + product + "\r\n"
                + "S/N:\t\t" + serialNumber + "\r\n"
                + "USB Vendor ID:\t" + $"0x{usbDevice.Descriptor.VID:X4}" + "\r\n"
                + "USB Product ID:\t" + $"0x{usbDevice.Descriptor.PID:X4}" + "\r\n";

                usbDeviceInfo.Add(hwTable);

                // Manufacturer and product keep their first 16 characters plus "..", while the
                // serial keeps its last 16 with ".." in front. A 20-character serial keeps
                // characters 4 to 19.
                if (manufacturer.Length > 16)
                {
                    manufacturer = manufacturer.Substring(0, 16) + "..";
                }

                if (product.Length > 16)
                {
                    product = product.Substring(0, 16) + "..";
                }

                snLength = serialNumber.Length;
                if (snLength > 16)
                {
                    serialNumber = ".." + serialNumber.Substring(snLength - 16, 16);
                }

                string portString = "USB: " + manufacturer + ", " + product + ", " + "S/N: " + serialNumber;
                availableUsbPorts.Add(portString);

                usbDevice.Dispose();
            }
#pragma warning restore CS0618 // Type or member is obsolete

            // The lists on the passed-in object are replaced, not appended to, on each call.
            usbInfo.UsbDeviceInfo = usbDeviceInfo;
            usbInfo.UsbSerialNumbers = usbSerialNumbers;

            return availableUsbPorts.ToArray();
        }

        /// <summary>
        /// Returns one "FTDI: description, S/N: serial" string per listed device. dllNotFound is
        /// reset to false on entry and set only when the device count query returns FT_OTHER_ERROR,
        /// which this code treats as the driver library being absent. Any other failing status
        /// yields an empty array with dllNotFound false.
        /// </summary>
        public static string[] GetAvailableFtdiPorts(ref bool dllNotFound)
        {
            List<string> availableFtdiPorts = new List<string>();
            uint ftdiDeviceCount = 0;
            FTDI.FT_STATUS ftStatus = FTDI.FT_STATUS.FT_OK;

            dllNotFound = false;

            // Determine the number of FTDI devices connected
            FTDI ftdi = new FTDI();
            ftStatus = ftdi.GetNumberOfDevices(ref ftdiDeviceCount);

            // If no error occurs list all device names
            if (ftStatus == FTDI.FT_STATUS.FT_OK)
            {
                if (ftdiDeviceCount > 0)
                {
                    // Allocate storage for device info list
                    FTDI.FT_DEVICE_INFO_NODE[] ftdiDeviceList = new FTDI.FT_DEVICE_INFO_NODE[ftdiDeviceCount];

                    // Populate our device info list
                    ftStatus = ftdi.GetDeviceList(ftdiDeviceList);

                    if (ftStatus == FTDI.FT_STATUS.FT_OK)
                    {
                        foreach (FTDI.FT_DEVICE_INFO_NODE deviceNode in ftdiDeviceList)
                        {
                            // Devices with an empty description or serial number are left out.
                            if ((deviceNode.Description != "") && (deviceNode.SerialNumber != ""))
                            {
                                string portString = "FTDI: " + deviceNode.Description + ", S/N: " + deviceNode.SerialNumber;
                                availableFtdiPorts.Add(portString);
                            }
                        }
                    }
                }
            }
            else if (ftStatus == FTDI.FT_STATUS.FT_OTHER_ERROR)
            {
                dllNotFound = true;
            }
            return availableFtdiPorts.ToArray();
        }

        /// <summary>
        /// Packs a value from 0 to 99 into two decimal digits with the tens in the high nibble: 42
        /// becomes (4 &lt;&lt; 4) | 2 = 0x42.
        /// </summary>
        internal static byte HexToBcd(byte val)
        {
            if (val > 99)
            {
                throw new ArgumentException("Unable to convert to BCD");
            }

            return (byte)((val / 10 << 4) | (val % 10));
        }

        internal static byte[] VersionStringToBCD(string strVersion)
        {
            byte[] version = new byte[4];

            // trim leading non-digits
            while (!Char.IsDigit(strVersion, 0))
            {
                // A string with no digit at all is emptied here, and Char.IsDigit then throws for
                // index 0 of the empty string.
                strVersion = strVersion.Remove(0, 1);
            }

            // With a limit of 4 parts, extra dots stay in the last part, so "1.2.3.4.5" fails in
            // Convert.ToByte on "4.5". Fewer than four parts throws below.
            string[] array = strVersion.Split(new char[] { '.' }, 4);

            if (array.Length != 4)
            {
                throw new ArgumentException("Invalid version to convert");
            }

            for (int i = 0; i < array.Length; i++)
            {
                // Convert.ToByte accepts up to 255, but HexToBcd rejects anything above 99.
                version[i] = HexToBcd(Convert.ToByte(array[i]));
            }

            return version;
        }

        internal static string VersionHexToString(byte[] version)
        {
            string retval = String.Empty;

            for (short i = 0; i < version.Length; ++i)
            {
                retval += version[i].ToString();

                if (i < version.Length - 1)
                {
                    retval += ".";
                }
            }
            return retval;
        }

        internal static string VersionUIntToString(uint version, int size = 4, bool bigEndian = true)
        {
            return VersionHexToString(UIntToArray(version, size, bigEndian));
        }

        /// <summary>
        /// Reads size bytes from offset, shifting each into the low end of the result. With size 2,
        /// {0x12, 0x34} gives 0x1234 big-endian and 0x3412 little-endian.
        /// </summary>
        internal static uint ArrayToUInt32(byte[] array, int offset, int size, bool bigEndian = true)
        {
            if ((size > 4) || (size < 1))
            {
                throw new ArgumentException("Invalid size to convert");
            }
            uint retval = 0;
            for (int i = 0; i < size; ++i)
            {
                retval <<= 8;
                if (bigEndian)
                {
                    retval += array[i + offset];
                }
                else
                {
                    // Little-endian reads the bytes last to first, so the first byte ends up least
                    // significant.
                    retval += array[size - 1 - i + offset];
                }
            }
            return retval;
        }

        /// <summary>
        /// Builds all four bytes least significant first, reverses them for big-endian, then
        /// returns the size low bytes. In big-endian, 0x12345678 with size 2 gives {0x56, 0x78},
        /// in little-endian {0x78, 0x56}, and the high bytes are dropped without error.
        /// </summary>
        internal static byte[] UIntToArray(uint ui, int size, bool bigEndian)
        {
            if ((size > 4) || (size < 1))
            {
                throw new ArgumentException("Invalid size to convert");
            }
            CByteArray buffer = new CByteArray(4);
            for (int i = 0; i < 4; ++i)
            {
                buffer[i] = (byte)ui;
                ui >>= 8;
            }
            if (bigEndian)
            {
                buffer.Reverse();
            }
            return bigEndian ? buffer.TrimRight(size) : buffer.TrimLeft(size);
        }

        /// <summary>
        /// Processes each byte low bit first, shifting the register right and XORing in 0x8408
        /// whenever the bit shifted out is 1. The caller chooses the start value, and there is no
        /// final XOR. An empty buffer returns initValue unchanged, so a check must use the same
        /// start value the sender used.
        /// </summary>
        internal static UInt16 CalculateCrc16(byte[] buffer, UInt16 initValue)
        {
            // calculate crc
            ushort curCrc = initValue;
            for (int i = 0; i < buffer.Length; ++i)
            {
                // Xor new char with lower byte of crc
                curCrc ^= buffer[i];
                // do 8 rounds for every byte
                for (byte bitCounter = 0; bitCounter < 8; bitCounter++)
                {
                    if (Convert.ToBoolean(curCrc & 0x01))
                    {
                        curCrc = (ushort)((curCrc >> 1) ^ 0x8408);
                    }
                    else
                    {
                        curCrc >>= 1;
                    }
                }
            }
            return curCrc;
        }

        /// <summary>
        /// Encrypts each 16-byte block on its own under the key, with no IV. Zero padding extends
        /// the input to a multiple of 16, so 20 input bytes yield 32 output bytes, and input that
        /// is already a multiple of 16 is not extended.
        /// </summary>
        public static byte[] EncryptAesEcb(byte[] key, byte[] inData)
        {
            Rijndael rij = Rijndael.Create();
            rij.Padding = PaddingMode.Zeros;
            rij.Mode = CipherMode.ECB;
            rij.Key = key;
            return rij.CreateEncryptor().TransformFinalBlock(inData, 0, inData.Length);
        }

        /// <summary>
        /// Uses CBC with the caller's IV and the same zero padding, so the output length is the
        /// input length rounded up to a multiple of 16.
        /// </summary>
        internal static byte[] EncryptAesCbc(byte[] key, byte[] iv, byte[] inData)
        {
            Rijndael rij = Rijndael.Create();
            rij.Padding = PaddingMode.Zeros;
            rij.Mode = CipherMode.CBC;
            rij.IV = iv;
            rij.Key = key;
            return rij.CreateEncryptor().TransformFinalBlock(inData, 0, inData.Length);
        }

        /// <summary>
        /// Zero padding is not stripped on decryption, so the output is as long as the input and
        /// any padding zeros remain at its end. Input whose length is not a multiple of 16 makes
        /// the transform throw.
        /// </summary>
        internal static byte[] DecryptAesCbc(byte[] key, byte[] iv, byte[] inData)
        {
            Rijndael rij = Rijndael.Create();
            rij.Padding = PaddingMode.Zeros;
            rij.Mode = CipherMode.CBC;
            rij.IV = iv;
            rij.Key = key;
            return rij.CreateDecryptor().TransformFinalBlock(inData, 0, inData.Length);
        }

        /// <summary>
        /// macSize is in bytes and CMac takes bits, hence the shift by 3. A macSize of 8 asks for a
        /// 64-bit tag, which is the leading 8 bytes of the full AES-CMAC.
        /// </summary>
        internal static byte[] AesCmac(byte[] key, byte[] inData, int macSize)
        {
            byte[] mac = new byte[macSize];
            CMac cmac = new CMac(new AesEngine(), macSize << 3);
            cmac.Init(new KeyParameter(key));
            cmac.BlockUpdate(inData, 0, inData.Length);
            cmac.DoFinal(mac, 0);

            return mac;
        }

        /// <summary>
        /// Returns the 32-byte SHA-256 digest of the whole input.
        /// </summary>
        internal static byte[] Sha256(byte[] inData)
        {
            SHA256CryptoServiceProvider sha256 = new SHA256CryptoServiceProvider();
            return sha256.ComputeHash(inData);
        }

        /// <summary>
        /// Treats the 32 bytes as a 256-bit map in which bit j of byte i, counted from the least
        /// significant bit, marks the value 8 * i + j as present. The set values come back in
        /// ascending order, so byte 1 equal to 0x05 contributes 8 and 10.
        /// </summary>
        internal static List<byte> BitsToPidList(byte[] bitstream)
        {
            if (bitstream.Length != 32)
            {
                throw new ArgumentException("Invalid input data length");
            }

            List<byte> pids = new List<byte>();

            for (int i = 0; i < 32; ++i)
            {
                for (int j = 0; j < 8; ++j)
                {
                    if ((bitstream[i] & (1 << j)) != 0)
                    {
                        pids.Add((byte)((8 * i) + j));
                    }
                }
            }
            return pids;
        }
    }

    /// <summary>
    /// Holds the year and week number of a given moment, computed with the current culture's
    /// calendar, week rule and first day of week. The same moment can therefore give different
    /// weeks under different culture settings.
    /// </summary>
    struct SYearWeek
    {
        private int _week;
        private int _year;

        public byte Week
        {
            get { return (byte)_week; }
        }

        public UInt16 Year
        {
            get { return (UInt16)_year; }
        }

        public byte ShortYear
        {
            // Keeps the last two decimal digits of the year.
            get { return (byte)(_year % 100); }
        }

        public static SYearWeek Now
        {
            get { return new SYearWeek(DateTime.Now); }
        }

        public SYearWeek(DateTime dt)
        {
            CultureInfo cur = CultureInfo.CurrentCulture;
            _year = cur.Calendar.GetYear(dt);
            _week = cur.Calendar.GetWeekOfYear(dt, cur.DateTimeFormat.CalendarWeekRule, cur.DateTimeFormat.FirstDayOfWeek);
        }
    }

    /// <summary>
    /// A growable byte buffer built on List&lt;byte&gt;, with hex text conversion, big- or
    /// little-endian integer access, fixed-position overwrites, and concatenation and XOR operators
    /// that return new arrays.
    /// </summary>
    public class CByteArray : List<Byte>, IEquatable<CByteArray>
    {
        public new Int32 Length
        {
            get { return Count; }
        }

        public CByteArray()
        {
        }

        /// <summary>
        /// Starts with size zero bytes.
        /// </summary>
        public CByteArray(Int32 size)
            : base(new Byte[size])
        {
        }

        //new with increased memory space and initial value
        public CByteArray(Int32 size, Byte initValue)
            : base(new Byte[size])
        {
            for (Int32 i = 0; i < size; ++i)
            {
                this[i] = initValue;
            }
        }

        //initial with values
        public CByteArray(Int32 size, Byte[] initValue)
            : base(new Byte[size])
        {
            // Tiles the pattern from the start, so size 4 with {0xAA, 0xBB} gives AA BB AA BB. The
            // size must be a whole multiple of the pattern length, because otherwise the last copy
            // indexes past the end and throws.
            for (Int32 i = 0; i < size; i += initValue.Length)
            {
                this.ReplaceRange(i, initValue);
            }
        }

        //constructor - copy constructor
        public CByteArray(CByteArray array)
            : base(array)
        {
        }

        public CByteArray(Byte[] array)
            : base(array)
        {
        }

        //constructor - copy constructor with offset and size
        public CByteArray(Byte[] array, Int32 offset, Int32 size)
            : base(new List<byte>(array).GetRange(offset, size))
        {
        }

        /// <summary>
        /// Copies size bytes from offset through the byte[] returned by this class's GetRange.
        /// </summary>
        public CByteArray(CByteArray array, Int32 offset, Int32 size) : this(array.GetRange(offset, size))
        {
        }

        //constructor - from a string
        public CByteArray(String str)
            : base(ToByteArray(str))
        {
        }

        //constructor - from a range
        public CByteArray(Byte startValue, Byte endValue)
        {
            // The int counter lets an endValue of 255 end the loop instead of wrapping. Bounds are
            // inclusive, so (1, 3) gives 01 02 03, and a start above the end gives an empty array.
            for (int i = startValue; i <= endValue; ++i)
            {
                this.Add(i);
            }
        }


        public new void AddRange(Byte[] array)
        {
            base.AddRange(array);
        }

        public void AddRange(Byte[] array, Int32 offset, Int32 size)
        {
            // Appends size bytes of array starting at offset. An out-of-range span throws from
            // GetRange.
            base.AddRange(new List<byte>(array).GetRange(offset, size));
        }

        public void AddRange(CByteArray array, Int32 offset, Int32 size)
        {
            base.AddRange(array.GetRange(offset, size));
        }

        public void AddRange(String str)
        {
            base.AddRange(ToByteArray(str));
        }

        public void Add(Byte b)
        {
            base.Add(b);
        }

        public void Add(int b)
        {
            // Keeps only the low 8 bits, so 0x1FF is stored as 0xFF.
            base.Add((Byte)b);
        }

        internal void Add(UInt16 val, Boolean bigEndian)
        {
            // Appends the value as 2 bytes in the chosen order, so 0x1234 big-endian adds 12 34.
            AddRange(CUtils.UIntToArray(val, 2, bigEndian));
        }

        internal void Insert(Int32 index, UInt32 val, Boolean bigEndian)
        {
            // Inserts 4 bytes at index, shifting the existing bytes right.
            InsertRange(index, CUtils.UIntToArray(val, 4, bigEndian));
        }

        internal void Insert(Int32 index, UInt16 val, Boolean bigEndian)
        {
            InsertRange(index, CUtils.UIntToArray(val, 2, bigEndian));
        }

        internal void Add(UInt32 val, Boolean bigEndian)
        {
            base.AddRange(CUtils.UIntToArray(val, 4, bigEndian));
        }

        public bool Equals(CByteArray array)
        {
            // Compares lengths first, then byte by byte.
            if (array.Length != this.Length)
            {
                return false;
            }
            for (int i = 0; i < array.Length; ++i)
            {
                if (array[i] != this[i])
                {
                    return false;
                }
            }
            return true;
        }

        public int GetHashCode(CByteArray array)
        {
            return base.GetHashCode();
        }

        public bool Equals(byte[] array)
        {
            return this.Equals(new CByteArray(array));
        }

        public new byte[] GetRange(Int32 index, Int32 count)
        {
            // Hides List.GetRange so that a copied byte[] is returned instead of a List.
            return base.GetRange(index, count).ToArray();
        }

        public UInt32 GetUInt32(Int32 index, bool bigEndian = true)
        {
            // Reads 4 bytes at index. Bytes 12 34 56 78 give 0x12345678 big-endian and 0x78563412
            // little-endian.
            return CUtils.ArrayToUInt32(this.GetRange(index, 4), 0, 4, bigEndian);
        }

        public UInt16 GetUInt16(Int32 index, bool bigEndian = true)
        {
            return (UInt16)CUtils.ArrayToUInt32(this.GetRange(index, 2), 0, 2, bigEndian);
        }

        //trim characters at the end of the array
        public byte[] TrimRight(int count)
        {
            if (count > Length)
            {
                throw new ArgumentException();
            }
            // Removes and returns the last count bytes in their original order.
            byte[] buffer = new byte[count];
            CopyTo(Length - count, buffer, 0, count);
            RemoveRange(Length - count, count);
            return buffer;
        }

        //resize the array - padding with zeros if necessary
        public void Resize(Int32 newSize)
        {
            this.Resize(newSize, 0x00);
        }

        //resize the array - pad with value if necessary
        public void Resize(Int32 newSize, Byte value)
        {
            // Pads at the end with value or cuts from the end. An equal size leaves the array
            // untouched.
            if (newSize > Length)
            {
                base.AddRange(new CByteArray(newSize - Length, value));
            }
            else if (newSize < Length)
            {
                this.RemoveRange(newSize, Length - newSize);
            }
        }

        //trim characters at the beginning of the array
        public byte[] TrimLeft(int count)
        {
            if (count > Length)
            {
                throw new ArgumentException();
            }
            // Removes and returns the first count bytes.
            byte[] buffer = new byte[count];
            CopyTo(0, buffer, 0, count);
            RemoveRange(0, count);
            return buffer;
        }

        public void SetRange(Int32 offset, Int32 length, Byte value)
        {
            // Overwrites in place and never grows the array, so an index past the end throws.
            for (int i = offset; i < offset + length; ++i)
            {
                this[i] = value;
            }
        }

        //replace a range of bytes with an array of bytes
        public void ReplaceRange(Int32 offset, Byte[] data, Int32 dataOffset, Int32 size)
        {
            // Copies size bytes starting at data[dataOffset] over this[offset]. Like SetRange, it
            // never appends.
            for (int i = 0; i < size; ++i)
            {
                this[offset + i] = data[dataOffset + i];
            }
        }

        public void ReplaceRange(Int32 offset, Byte[] data)
        {
            this.ReplaceRange(offset, data, 0, data.Length);
        }

        public void ReplaceRange(Int32 offset, CByteArray data)
        {
            this.ReplaceRange(offset, data.ToArray());
        }

        //copy a range of bytes and replace that range with another array
        public byte[] SwapRange(Int32 offset, Byte[] data)
        {
            // Returns the bytes that were at offset before data overwrote them.
            byte[] temp = new byte[data.Length];
            this.CopyTo(offset, temp, 0, data.Length);
            this.ReplaceRange(offset, data);
            return temp;
        }

        public void PadRight(Int32 size, Byte paddingValue)
        {
            // size is the number of bytes appended, not a target length: a 3-byte array has 5
            // bytes after PadRight(2, 0xFF).
            base.AddRange(new CByteArray(size, paddingValue));
        }

        // returns the data as a hex string without delimiter
        public override String ToString()
        {
            return ToString(string.Empty);
        }

        public String ToString(String delimiter)
        {
            return ToString(0, Length, delimiter);
        }

        public String ToString(Int32 startIndex, Int32 length, String delimiter = "")
        {
            // BitConverter gives uppercase hex pairs joined by '-', and each '-' is replaced by
            // the delimiter, so {0x0A, 0x1B} with " " gives "0A 1B".
            return System.BitConverter.ToString(ToArray(), startIndex, length).Replace("-", delimiter);
        }

        //combines two byte arrays
        public static CByteArray operator +(CByteArray a, Byte[] b)
        {
            // Builds a new buffer and leaves both operands unchanged. Every other + overload ends
            // up here.
            Byte[] c = new Byte[a.Length + b.Length];
            a.CopyTo(c, 0);
            b.CopyTo(c, a.Length);
            return new CByteArray(c);
        }

        public static CByteArray operator +(Byte[] a, CByteArray b)
        {
            return new CByteArray(a) + b.ToArray();
        }

        public static CByteArray operator +(Byte a, CByteArray b)
        {
            return new Byte[] { a } + b;
        }

        public static CByteArray operator +(CByteArray a, Byte b)
        {
            return a + new Byte[] { b };
        }

        public static CByteArray operator +(CByteArray a, CByteArray b)
        {
            return a + b.ToArray();
        }

        //binary exlusive or
        public static CByteArray operator ^(CByteArray a, CByteArray b)
        {
            // XOR works byte by byte on a copy and needs equal lengths.
            if (a.Length != b.Length)
            {
                throw new ArgumentException("arguments must have same size");
            }
            CByteArray result = new CByteArray(a);
            for (int i = 0; i < result.Count; ++i)
            {
                result[i] ^= b[i];
            }
            return result;
        }

        //binary invert
        public static CByteArray BinaryInvert(CByteArray a)
        {
            CByteArray result = new CByteArray(a);
            for (int i = 0; i < result.Count; ++i)
            {
                result[i] = (byte)~result[i];
            }
            return result;
        }

        //convert string to a byte array
        public static byte[] ToByteArray(String str)
        {
            // Spaces and tabs are dropped, then each pair of characters is parsed as hex, so "0a
            // 1B" gives {0x0A, 0x1B}. An odd digit count makes the last Substring throw, and a
            // non-hex pair makes Convert.ToByte throw.
            str = str.Replace(" ", string.Empty);
            str = str.Replace("\t", string.Empty);
            Byte[] buffer = new byte[str.Length / 2];
            for (int i = 0; i < str.Length; i += 2)
            {
                buffer[i / 2] = System.Convert.ToByte(str.Substring(i, 2), 16);
            }
            return buffer;
        }

        //convert byte array to string
        public static string FromByteArray(byte[] val)
        {
            return BitConverter.ToString(val).Replace("-", string.Empty);
        }

        public int IndexOf(byte[] val)
        {
            // Searches the hex text rather than the bytes, then halves the character offset to get
            // a byte index.
            string text = ToString();
            string pattern = new CByteArray(val).ToString();
            int pos = text.IndexOf(pattern);
            // A match at an odd character offset starts inside a byte, so the search goes on.
            while (pos % 2 == 1)
            {
                pos = text.IndexOf(pattern, pos + 1);
            }
            // For bytes 12 34 and pattern {0x23}, "23" first matches at character 1, the search
            // resumes at 2 and finds nothing, so -1 is returned. A miss ends the loop because -1 %
            // 2 is -1 in C#. An empty pattern matches at 0.
            return pos >= 0 ? pos / 2 : pos;
        }
    }
}
