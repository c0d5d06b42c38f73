// Reader stand-in, user keys: the key places 0x00..0x87 and the LC project ID permission places.
// GET_USER_KEY [place] -> [type, kdf, fingerprint(8)], an empty place [0, 0]; the place after a
// key of more than 16 bytes answers status 0x80 (second place of a two-place key).
// SET_USER_KEY [place, type, kdf, key...], DELETE_USER_KEY [place],
// GET_LC_PROJECT_ID_PERMISSION [place] -> [LC project ID...], empty for a free place.
// The fingerprint is the first 8 bytes of the key's SHA-256. Option: --permission PLACE:HEX.
// StoreKey, RemoveKey and StorePermission are also the store of the VCP accepts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

partial class CReaderStandIn
{
    #region Members
    const byte MAX_KEY_PLACE = 0x87;
    const byte STATUS_SECOND_PLACE = 0x80;

    Dictionary<byte, (byte Type, byte Kdf, byte[] Key)> _keys = new Dictionary<byte, (byte, byte, byte[])>();
    Dictionary<byte, byte[]> _permissions = new Dictionary<byte, byte[]>();
    #endregion

    #region Store
    void StoreKey(byte place, byte type, byte kdf, byte[] key)
    {
        _keys[place] = (type, kdf, key);
        Console.WriteLine("Key place 0x{0:X2}: type {1}, kdf {2}, {3} bytes stored", place, type, kdf, key.Length);
    }

    void RemoveKey(byte place)
    {
        _keys.Remove(place);
        Console.WriteLine("Key place 0x{0:X2}: removed", place);
    }

    void StorePermission(byte place, byte[] id)
    {
        _permissions[place] = id;
        Console.WriteLine("Permission place 0x{0:X2}: LC project ID {1}", place, BitConverter.ToString(id).Replace("-", ""));
    }
    #endregion

    #region Commands
    byte[] GetUserKey(byte[] data)
    {
        byte place = KeyPlace(data);
        Console.WriteLine("GET_USER_KEY: place 0x{0:X2}", place);
        if (place > 0 && _keys.TryGetValue((byte)(place - 1), out var first) && first.Key.Length > 16)
        {
            Answer((byte)ECmd.GET_USER_KEY, STATUS_SECOND_PLACE, Empty);
            return null;
        }
        if (!_keys.TryGetValue(place, out var stored))
        {
            return new byte[2];
        }
        byte[] fingerprint;
        using (SHA256 sha = SHA256.Create())
        {
            fingerprint = sha.ComputeHash(stored.Key).Take(8).ToArray();
        }
        return new[] { stored.Type, stored.Kdf }.Concat(fingerprint).ToArray();
    }

    byte[] SetUserKey(byte[] data)
    {
        if (data.Length < 4)
        {
            throw new InvalidOperationException("no key");
        }
        StoreKey(KeyPlace(data), data[1], data[2], data.Skip(3).ToArray());
        return Empty;
    }

    byte[] DeleteUserKey(byte[] data)
    {
        RemoveKey(KeyPlace(data));
        return Empty;
    }

    byte[] GetLcProjectIdPermission(byte[] data)
    {
        Console.WriteLine("GET_LC_PROJECT_ID_PERMISSION: place 0x{0:X2}", data[0]);
        return _permissions.TryGetValue(data[0], out byte[] id) ? id : Empty;
    }
    #endregion

    #region Helpers
    static byte KeyPlace(byte[] data)
    {
        if (data.Length < 1 || data[0] > MAX_KEY_PLACE)
        {
            throw new InvalidOperationException("no such key place");
        }
        return data[0];
    }
    #endregion
}
