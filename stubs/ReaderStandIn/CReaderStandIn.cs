// Reader stand-in: a plain stand-in for the reader device, not its firmware; no cryptography.
// It serves one end of a socat pty pair as a plain file and answers from its state in the frame
// format of FlasherBL's CCmdFrame (CRC-16 0x8408 reflected, start 0xFFFF). With --bootloader it
// is an SM-4000: RESET gets no answer and restarts into the bootloader's character protocol,
// which knows where the image ends from --image-length (the length of the file's image item).
// Options (N: decimal or 0x hex, HEX: hex bytes): --pty PATH (required), --chip-id HEX,
// --hw-pid N, --os-pid N, --os-version HEX, --min-os-version HEX, --se-version HEX,
// --nrf-boot-version HEX, --restart-ms N (1500), --bootloader, --target-id N, --boot-version HEX,
// --min-app-version HEX, --image-length N, --fail-cmd CMD:STATUS (answer CMD with STATUS; 0x6E
// makes the bootloader's erase fail with 'e'), --bad-fcs-cmd CMD (answer with a wrong FCS),
// --permission PLACE:HEX (an LC project ID permission; user keys: CReaderStandInKeys.cs),
// --password TEXT, --unknown-tags N,N (VCP tags: CReaderStandInVcp.cs).
// It prints "ready", then a line per request and state change.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

partial class CReaderStandIn
{
    #region Members
    enum ECmd : byte
    {
        APPL_STATE = 0x10,
        GET_CHIP_ID = 0x11,
        BLE_FW_DL_START = 0x3F,
        BLE_FW_DL_DATA = 0x40,
        BLE_FW_DL_FINALIZE = 0x41,
        VCP_LOAD_PARSE = 0x42,
        VCP_ACCEPT_TAG = 0x43,
        VCP_GET_TAG_4000 = 0x44,
        GET_USER_KEY = 0x50,
        SET_USER_KEY = 0x51,
        DELETE_USER_KEY = 0x52,
        GET_LC_PROJECT_ID_PERMISSION = 0x53,
        VCP_GET_TAG = 0x58,
        CDDL_CONTROL = 0x77,
        CDDL_DATA = 0x78,
        FWDL_GET_INFO = 0xE0,
        FWDL_START = 0xE1,
        FWDL_DATA = 0xE2,
    }

    enum EApplState : byte
    {
        RUNNING = 0x00,
        IDLE = 0x01,
        BOOTLOADER = 0x02,
    }

    const byte STATUS_ERROR = 0x01;
    static readonly byte[] Empty = new byte[0];

    // State the commands read back
    byte[] _chipId = Enumerable.Range(1, 16).Select(i => (byte)i).ToArray();
    byte _hwPid = 0x04, _osPid = 0x04;
    byte[] _osVersion = { 1, 0, 0, 0 }, _seVersion = { 1, 0, 0, 0 };
    byte[] _nrfBootVersion = { 1, 0 };
    byte[] _minOsVersion = new byte[4];
    EApplState _state = EApplState.RUNNING;
    int _restartMs = 1500;
    bool _bootloader;
    byte _targetId = 0x08;
    byte[] _bootVersion = { 1, 0 };
    byte[] _minAppVersion = new byte[4];
    int _imageLength = 384;
    Dictionary<byte, byte> _failCmd = new Dictionary<byte, byte>();
    HashSet<byte> _badFcsCmd = new HashSet<byte>();

    // Downloads in progress, null until started
    byte _announcedOsPid;
    List<byte> _fwdlImage, _bleImage;

    Dictionary<byte, Func<byte[], byte[]>> _commands;
    BlockingCollection<byte> _rx = new BlockingCollection<byte>();
    FileStream _out;
    #endregion

    #region Main loop
    static void Main(string[] args)
    {
        new CReaderStandIn().Run(args);
    }

    void Run(string[] args)
    {
        // One method per command: data in, response data out
        _commands = new Dictionary<byte, Func<byte[], byte[]>>
        {
            { (byte)ECmd.APPL_STATE, ApplState },
            { (byte)ECmd.GET_CHIP_ID, GetChipId },
            { (byte)ECmd.BLE_FW_DL_START, BleFwDlStart },
            { (byte)ECmd.BLE_FW_DL_DATA, BleFwDlData },
            { (byte)ECmd.BLE_FW_DL_FINALIZE, BleFwDlFinalize },
            { (byte)ECmd.VCP_LOAD_PARSE, VcpLoadParse },
            { (byte)ECmd.VCP_ACCEPT_TAG, VcpAcceptTag },
            { (byte)ECmd.VCP_GET_TAG_4000, VcpGetTag4000 },
            { (byte)ECmd.GET_USER_KEY, GetUserKey },
            { (byte)ECmd.SET_USER_KEY, SetUserKey },
            { (byte)ECmd.DELETE_USER_KEY, DeleteUserKey },
            { (byte)ECmd.GET_LC_PROJECT_ID_PERMISSION, GetLcProjectIdPermission },
            { (byte)ECmd.VCP_GET_TAG, VcpGetTag },
            { (byte)ECmd.CDDL_CONTROL, CddlControl },
            { (byte)ECmd.CDDL_DATA, CddlData },
            { (byte)ECmd.FWDL_GET_INFO, FwdlGetInfo },
            { (byte)ECmd.FWDL_START, FwdlStart },
            { (byte)ECmd.FWDL_DATA, FwdlData },
        };
        string pty = null;
        for (int i = 0; i < args.Length; i++)
        {
            string option = args[i];
            string value = (option == "--bootloader") ? null : args[++i];
            switch (option)
            {
                case "--pty": pty = value; break;
                case "--chip-id": _chipId = Hex(value); break;
                case "--hw-pid": _hwPid = (byte)Num(value); break;
                case "--os-pid": _osPid = (byte)Num(value); break;
                case "--os-version": _osVersion = Hex(value); break;
                case "--min-os-version": _minOsVersion = Hex(value); break;
                case "--se-version": _seVersion = Hex(value); break;
                case "--nrf-boot-version": _nrfBootVersion = Hex(value); break;
                case "--restart-ms": _restartMs = Num(value); break;
                case "--bootloader": _bootloader = true; break;
                case "--target-id": _targetId = (byte)Num(value); break;
                case "--boot-version": _bootVersion = Hex(value); break;
                case "--min-app-version": _minAppVersion = Hex(value); break;
                case "--image-length": _imageLength = Num(value); break;
                case "--fail-cmd": _failCmd[(byte)Num(value.Split(':')[0])] = (byte)Num(value.Split(':')[1]); break;
                case "--bad-fcs-cmd": _badFcsCmd.Add((byte)Num(value)); break;
                case "--password": _password = value; break;
                case "--unknown-tags": _unknownTags.UnionWith(value.Split(',').Select(x => (byte)Num(x))); break;
                case "--permission": StorePermission((byte)Num(value.Split(':')[0]), Hex(value.Split(':')[1])); break;
                default: throw new ArgumentException("Unknown option " + option);
            }
        }
        FileStream input = new FileStream(pty, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
        _out = new FileStream(pty, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1);
        new Thread(() => Receive(input)) { IsBackground = true }.Start();
        Console.WriteLine("Reader stand-in ready on " + pty);
        while (true)
        {
            if (_state == EApplState.BOOTLOADER)
            {
                Bootloader();
            }
            else
            {
                ServeFrame();
            }
        }
    }

    // Queues what the host sends; ends the program when the pty goes away
    void Receive(FileStream input)
    {
        byte[] buffer = new byte[512];
        try
        {
            for (int count; (count = input.Read(buffer, 0, buffer.Length)) > 0;)
            {
                Array.ForEach(buffer.Take(count).ToArray(), _rx.Add);
            }
        }
        catch (IOException)
        {
        }
        Environment.Exit(0);
    }

    // Reads one command frame and answers it through the command's method
    void ServeFrame()
    {
        List<byte> frame = new List<byte> { _rx.Take(), _rx.Take() };
        int len = (frame[0] << 8) | frame[1];
        if (len < 1 || len > 0x1000)
        {
            Console.WriteLine("Invalid frame length, {0} bytes dropped", Drain());
            return;
        }
        for (int i = 0; i < len + 2; i++)
        {
            frame.Add(_rx.Take());
        }
        if (Crc16(frame.Take(len + 2)) != ((frame[len + 2] << 8) | frame[len + 3]))
        {
            Console.WriteLine("Frame check error, frame dropped");
            return;
        }
        byte cmd = frame[2];
        byte status;
        byte[] answer = Empty;
        if (_failCmd.TryGetValue(cmd, out status))
        {
            Console.WriteLine("0x{0:X2}: status 0x{1:X2}", cmd, status);
        }
        else if (!_commands.TryGetValue(cmd, out Func<byte[], byte[]> command))
        {
            Console.WriteLine("0x{0:X2}: unknown command", cmd);
            status = STATUS_ERROR;
        }
        else
        {
            try
            {
                answer = command(frame.GetRange(3, len - 1).ToArray());
            }
            // A command refuses with InvalidOperationException
            catch (InvalidOperationException ex)
            {
                Console.WriteLine("{0}: {1}", (ECmd)cmd, ex.Message);
                status = STATUS_ERROR;
            }
        }
        // A command that answered itself returns null
        if (answer != null)
        {
            Answer(cmd, status, answer);
        }
    }

    void Answer(byte cmd, byte status, byte[] data)
    {
        List<byte> frame = new List<byte> { (byte)((data.Length + 2) >> 8), (byte)(data.Length + 2), cmd, status };
        frame.AddRange(data);
        ushort fcs = Crc16(frame);
        if (_badFcsCmd.Contains(cmd))
        {
            Console.WriteLine("0x{0:X2}: wrong frame check", cmd);
            fcs ^= 0xFFFF;
        }
        frame.Add((byte)(fcs >> 8));
        frame.Add((byte)fcs);
        Write(frame.ToArray());
    }

    // Silent for the restart time, then the application or, on an SM-4000, the bootloader runs
    void Restart()
    {
        Thread.Sleep(_restartMs);
        _state = _bootloader ? EApplState.BOOTLOADER : EApplState.RUNNING;
        Console.WriteLine("Restarted ({0} bytes dropped), {1}", Drain(), _state);
    }

    // SM-4000 bootloader: ident for the first 'd'/'K', erase on 'n', then 128-byte blocks up to
    // the image length; then the application runs
    void Bootloader()
    {
        byte request;
        do
        {
            request = _rx.Take();
        }
        while (request != 'd' && request != 'K');
        Write(new byte[] { 0x01, 0x01, _targetId, 0x00, 0x02 }.Concat(_bootVersion).Concat(new byte[] { 0x02, 0x04 })
            .Concat(_minAppVersion).Concat(new byte[] { 0xFF }).ToArray());
        Console.WriteLine("Bootloader: '{0}' request, ident sent", (char)request);
        // Further requests are dropped until the erase request
        while (_rx.Take() != 'n') { }
        bool failed = _failCmd.ContainsKey((byte)'n');
        Write(new[] { (byte)(failed ? 'e' : 'n') });
        Console.WriteLine("Bootloader: flash " + (failed ? "erase failed" : "erased"));
        if (failed)
        {
            return;
        }
        int written = 0;
        bool last = false;
        while (!last)
        {
            for (int i = 0; i < 128; i++)
            {
                _rx.Take();
            }
            written += 128;
            // The block that leaves less than a block of the image is the last
            last = (_imageLength - written) / 128 == 0;
            Write(new[] { (byte)(last ? 'o' : 'n') });
        }
        Console.WriteLine("Bootloader: {0} image of {1} bytes written", request == 'd' ? "application" : "key", written);
        _state = EApplState.RUNNING;
    }
    #endregion

    #region Commands
    // APPL_STATE [sub]: 0 RESET, 1 IDLE, 2 GET_STATE -> [state]
    byte[] ApplState(byte[] data)
    {
        switch (data[0])
        {
            case 0x00:
                Console.WriteLine("APPL_STATE: reset");
                if (!_bootloader)
                {
                    Answer((byte)ECmd.APPL_STATE, 0x00, Empty);
                }
                // A downloaded SM-6000 image is installed by the restart
                if (_fwdlImage != null && _fwdlImage.Count > 0)
                {
                    _osPid = _announcedOsPid;
                    Console.WriteLine("SM-6000 image of {0} bytes installed, OS PID 0x{1:X2}", _fwdlImage.Count, _osPid);
                }
                _fwdlImage = null;
                Restart();
                return null;
            case 0x01:
                _state = EApplState.IDLE;
                Console.WriteLine("APPL_STATE: idle");
                return Empty;
            case 0x02:
                Console.WriteLine("APPL_STATE: state {0}", _state);
                return new[] { (byte)_state };
        }
        throw new InvalidOperationException("unknown sub command");
    }

    byte[] GetChipId(byte[] data)
    {
        Console.WriteLine("GET_CHIP_ID");
        return _chipId;
    }

    // FWDL_GET_INFO [image OS PID] -> [chip PID, OS PID, OS version(4), SE version(4),
    // boot version(2), min. image OS version(4)]
    byte[] FwdlGetInfo(byte[] data)
    {
        _announcedOsPid = data[0];
        Console.WriteLine("FWDL_GET_INFO: image OS PID 0x{0:X2}", data[0]);
        return new[] { _hwPid, _osPid }.Concat(_osVersion).Concat(_seVersion).Concat(_nrfBootVersion).Concat(_minOsVersion).ToArray();
    }

    byte[] FwdlStart(byte[] data)
    {
        _fwdlImage = new List<byte>();
        Console.WriteLine("FWDL_START");
        return Empty;
    }

    byte[] FwdlData(byte[] data)
    {
        Started(_fwdlImage).AddRange(data);
        Console.WriteLine("FWDL_DATA: {0} bytes received", _fwdlImage.Count);
        return Empty;
    }

    // BLE_FW_DL_START [IV(16)] starts a BT-4000 image
    byte[] BleFwDlStart(byte[] data)
    {
        _bleImage = new List<byte>();
        Console.WriteLine("BLE_FW_DL_START: IV {0}", BitConverter.ToString(data).Replace("-", ""));
        return Empty;
    }

    byte[] BleFwDlData(byte[] data)
    {
        Started(_bleImage).AddRange(data);
        Console.WriteLine("BLE_FW_DL_DATA: {0} bytes received", _bleImage.Count);
        return Empty;
    }

    // BLE_FW_DL_FINALIZE [type]: 0 application, 1 bootloader
    byte[] BleFwDlFinalize(byte[] data)
    {
        Console.WriteLine("BT-4000 {0} image of {1} bytes finalized", data[0] == 0 ? "application" : "bootloader", Started(_bleImage).Count);
        _bleImage = null;
        return Empty;
    }
    #endregion

    #region Helpers
    static List<byte> Started(List<byte> image)
    {
        return image ?? throw new InvalidOperationException("no download started");
    }

    void Write(byte[] data)
    {
        _out.Write(data, 0, data.Length);
        _out.Flush();
    }

    int Drain()
    {
        int count = 0;
        while (_rx.TryTake(out _))
        {
            count++;
        }
        return count;
    }

    static ushort Crc16(IEnumerable<byte> data)
    {
        ushort crc = 0xFFFF;
        foreach (byte b in data)
        {
            crc ^= b;
            for (int bit = 0; bit < 8; bit++)
            {
                crc = ((crc & 1) != 0) ? (ushort)((crc >> 1) ^ 0x8408) : (ushort)(crc >> 1);
            }
        }
        return crc;
    }

    static int Num(string s)
    {
        return s.StartsWith("0x") ? Convert.ToInt32(s.Substring(2), 16) : int.Parse(s);
    }

    static byte[] Hex(string s)
    {
        return Enumerable.Range(0, s.Length / 2).Select(i => Convert.ToByte(s.Substring(2 * i, 2), 16)).ToArray();
    }
    #endregion
}
