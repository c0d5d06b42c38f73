// Reader stand-in, VCP: loads, reads back and accepts VCP tags from its state. No cryptography:
// a tag reads back as its plain value. VCP_LOAD_PARSE [slice, tag, len, value] (slice 0 starts a
// new list) -> [start index(2)] = 0, status 0x89 for a tag it does not know (--unknown-tags).
// VCP_GET_TAG_4000 [index(2)] -> [index(2), tag, len, value]; VCP_GET_TAG (TLV, 1-byte lengths)
// [01 02 index(2)] -> [01 04 index(2) tag place] [02 len value]; an unknown tag answers status
// 0x84 without value. VCP_ACCEPT_TAG [index(2), accept data], by the tag's ID: 7 and 26 compare
// the UTF-8 accept data with --password (default empty); key tags store or remove keys in the key
// store (CReaderStandInKeys.cs) at the place in the accept data (none: the first free even place)
// and answer [place]; 33 stores the tag value as LC project ID at the permission place [0, place];
// 34 (remove all keys) and 35 (set MIFARE flag) only when the tag value is the chip ID, else
// status 0x01; other tags are accepted as they are. CDDL_CONTROL starts custom binary data,
// CDDL_DATA [len(2), data] collects it. Options: --password TEXT, --unknown-tags N,N.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

partial class CReaderStandIn
{
    #region Members
    const byte STATUS_UNKNOWN_TAG_SKIPPED = 0x84;
    const byte STATUS_UNKNOWN_TAG_FOUND = 0x89;

    class CLoadedTag
    {
        public byte ID;
        public byte[] Value;
        public bool Unknown;
        // The key place a key tag was stored at
        public byte Place;
    }

    string _password = "";
    HashSet<byte> _unknownTags = new HashSet<byte>();
    List<CLoadedTag> _vcpTags = new List<CLoadedTag>();
    List<byte> _cddl;
    #endregion

    #region Commands
    byte[] VcpLoadParse(byte[] data)
    {
        if (data[0] == 0x00)
        {
            _vcpTags.Clear();
        }
        CLoadedTag tag = new CLoadedTag { ID = data[1], Value = data.Skip(3).Take(data[2]).ToArray(), Unknown = _unknownTags.Contains(data[1]) };
        _vcpTags.Add(tag);
        Console.WriteLine("VCP_LOAD_PARSE: tag {0} at {1}{2}", tag.ID, _vcpTags.Count - 1, tag.Unknown ? ", unknown" : "");
        return Reply(ECmd.VCP_LOAD_PARSE, tag.Unknown ? STATUS_UNKNOWN_TAG_FOUND : (byte)0x00, new byte[2]);
    }

    byte[] VcpGetTag4000(byte[] data)
    {
        CLoadedTag tag = LoadedTag(ECmd.VCP_GET_TAG_4000, data, 0);
        byte[] value = tag.Unknown ? Empty : tag.Value;
        return Reply(ECmd.VCP_GET_TAG_4000, tag.Unknown ? STATUS_UNKNOWN_TAG_SKIPPED : (byte)0x00,
            data.Take(2).Concat(new[] { tag.ID, (byte)value.Length }).Concat(value).ToArray());
    }

    byte[] VcpGetTag(byte[] data)
    {
        CLoadedTag tag = LoadedTag(ECmd.VCP_GET_TAG, data, 2);
        byte[] answer = { 0x01, 0x04, data[2], data[3], tag.ID, tag.Place };
        if (!tag.Unknown)
        {
            answer = answer.Concat(new byte[] { 0x02, (byte)tag.Value.Length }).Concat(tag.Value).ToArray();
        }
        return Reply(ECmd.VCP_GET_TAG, tag.Unknown ? STATUS_UNKNOWN_TAG_SKIPPED : (byte)0x00, answer);
    }

    byte[] VcpAcceptTag(byte[] data)
    {
        CLoadedTag tag = LoadedTag(ECmd.VCP_ACCEPT_TAG, data, 0);
        byte[] accept = data.Skip(2).ToArray();
        byte[] answer = Empty;
        if (tag.Unknown)
        {
            throw new InvalidOperationException("unknown tag");
        }
        switch (tag.ID)
        {
            case 7:
            case 26:
                if (Encoding.UTF8.GetString(accept) != _password)
                {
                    throw new InvalidOperationException("wrong password");
                }
                break;
            case 8: case 9: case 10: case 14: case 15: case 16: case 17: case 18: case 19:
            case 22: case 23: case 24: case 25: case 36:
                answer = new[] { AcceptKey(tag, accept) };
                break;
            case 33:
                StorePermission(accept.ElementAtOrDefault(1), tag.Value);
                break;
            case 34:
            case 35:
                if (!tag.Value.SequenceEqual(_chipId))
                {
                    throw new InvalidOperationException("chip ID mismatch");
                }
                if (tag.ID == 34)
                {
                    _keys.Keys.ToList().ForEach(RemoveKey);
                }
                Console.WriteLine(tag.ID == 34 ? "All keys removed" : "MIFARE flag set");
                break;
        }
        Console.WriteLine("VCP_ACCEPT_TAG: tag {0} accepted", tag.ID);
        return answer;
    }

    byte[] CddlControl(byte[] data)
    {
        _cddl = new List<byte>();
        Console.WriteLine("CDDL_CONTROL: start");
        return Empty;
    }

    byte[] CddlData(byte[] data)
    {
        Started(_cddl).AddRange(data.Skip(2).Take((data[0] << 8) | data[1]));
        Console.WriteLine("CDDL_DATA: {0} bytes received", _cddl.Count);
        return Empty;
    }
    #endregion

    #region Helpers
    // The tag at the 2-byte index in data at offset at
    CLoadedTag LoadedTag(ECmd cmd, byte[] data, int at)
    {
        int index = (data.Length < at + 2) ? -1 : (data[at] << 8) | data[at + 1];
        if (index < 0 || index >= _vcpTags.Count)
        {
            throw new InvalidOperationException("no tag at this index");
        }
        Console.WriteLine("{0}: tag {1} at {2}", cmd, _vcpTags[index].ID, index);
        return _vcpTags[index];
    }

    // Stores (or for 15, 23 and a key of type 0 removes) the tag's key; key sets (14, 15, 22, 23)
    // take the place and the next one. The place is the accept data's byte 1 for the label tags
    // 17..25 (byte 0 is the mode), else byte 0; tag 16 names it in its value.
    byte AcceptKey(CLoadedTag tag, byte[] accept)
    {
        int at = (tag.ID >= 17 && tag.ID != 36) ? 1 : 0;
        byte place = (tag.ID == 16) ? tag.Value[0] : (accept.Length > at) ? accept[at] : FreeEvenPlace();
        // Type and KDF from the value as the tag classes decode it: 16 [place, type, kdf],
        // 24 [type, kdf], 36 [label(2), type, kdf]; else AES 256 VCP for VCP keys, AES 128 else
        int typeAt = (tag.ID == 16) ? 1 : (tag.ID == 24) ? 0 : (tag.ID == 36) ? 2 : -1;
        byte type = (typeAt >= 0) ? tag.Value[typeAt] : (tag.ID <= 10 || (tag.ID >= 17 && tag.ID <= 19)) ? (byte)10 : (byte)4;
        byte kdf = (typeAt >= 0) ? tag.Value[typeAt + 1] : (byte)0;
        bool keySet = tag.ID == 14 || tag.ID == 15 || tag.ID == 22 || tag.ID == 23;
        for (int i = 0; i < (keySet ? 2 : 1); i++)
        {
            if (tag.ID == 15 || tag.ID == 23 || type == 0)
            {
                RemoveKey((byte)(place + i));
            }
            else
            {
                StoreKey((byte)(place + i), type, kdf, tag.Value);
            }
        }
        tag.Place = place;
        return place;
    }

    byte FreeEvenPlace()
    {
        return (byte)Enumerable.Range(0, MAX_KEY_PLACE / 2 + 1).Select(i => 2 * i).First(p => !_keys.ContainsKey((byte)p));
    }

    // Answers with a status of its own; the command's method returns the null this gives
    byte[] Reply(ECmd cmd, byte status, byte[] data)
    {
        Answer((byte)cmd, status, data);
        return null;
    }
    #endregion
}
