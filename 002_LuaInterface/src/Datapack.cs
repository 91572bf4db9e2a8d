using System;
using System.Text;

/// <summary>
/// Packs and unpacks game-server packets.
/// A packet is a 4-byte header and a body. The header is the body's length in bytes, a signed
/// 32-bit integer in network byte order (big-endian), so a whole packet is header + 4 bytes.
/// Values in the body are big-endian too: a short is 2 bytes, a long 8 bytes, and a string is its
/// UTF-8 bytes with the length given by the caller. EncryptData and DecryptData run NetCrypto
/// (AES, ECB, PKCS7) over the body only and rewrite the header to the new body length.
/// </summary>
public class Datapack
{
    private const int HEADER_SIZE = 4;

    // AES-128 key shared with the game server.
    private static byte[] m_Key = Encoding.ASCII.GetBytes("lq#net#2014#key!");

    private static Datapack m_PackInst = new Datapack();
    private static Datapack m_UnpackInst = new Datapack();

    // Pack: the packet being built, m_Size bytes used. Unpack: the packet being read.
    private byte[] m_Buff = new byte[256];
    private int m_Size = HEADER_SIZE;
    // Read position for the Unpack methods.
    private int m_Pos = HEADER_SIZE;

    public static Datapack GetPackInst()
    {
        return m_PackInst;
    }

    public static Datapack GetUnpackInst()
    {
        return m_UnpackInst;
    }

    public static void ClearAllPacketData()
    {
        m_PackInst.ClearPacketData();
        m_UnpackInst.ClearPacketData();
    }

    /// <summary>
    /// Looks at the bytes buffer[offset .. offset + length). Returns 0 while they do not hold a
    /// whole packet yet, -1 when the header gives a packet longer than max,
    /// otherwise the whole packet's length, header included.
    /// </summary>
    public static int CheckUnpack(byte[] buffer, int offset, int length, int max)
    {
        if (length < HEADER_SIZE)
        {
            return 0;
        }
        int iBody = ReadInt(buffer, offset);
        if (iBody > max - HEADER_SIZE)
        {
            return -1;
        }
        int iPacket = HEADER_SIZE + iBody;
        if (length < iPacket)
        {
            return 0;
        }
        return iPacket;
    }

    public void ClearPacketData()
    {
        m_Buff = new byte[256];
        m_Size = HEADER_SIZE;
        m_Pos = HEADER_SIZE;
    }

    #region pack
    /// <summary>
    /// Starts a new packet: an empty body after room for the header.
    /// </summary>
    public void PacketPrepare()
    {
        m_Size = HEADER_SIZE;
        m_Pos = HEADER_SIZE;
    }

    public void PackLong(long lValue)
    {
        Reserve(8);
        for (int i = 7; i >= 0; i--)
        {
            m_Buff[m_Size++] = (byte)(lValue >> (i * 8));
        }
    }

    /// <summary>
    /// Encrypts the body packed so far; the header is written by GetPackData.
    /// </summary>
    public void EncryptData()
    {
        byte[] body = NetCrypto.Encrypt(m_Key, GetPackData());
        m_Size = HEADER_SIZE;
        Reserve(body.Length);
        Array.Copy(body, 0, m_Buff, HEADER_SIZE, body.Length);
        m_Size += body.Length;
    }

    /// <summary>
    /// A copy of the whole packet, header included, exactly as long as the packet.
    /// </summary>
    public byte[] GetPackData()
    {
        WriteInt(m_Buff, 0, m_Size - HEADER_SIZE);
        byte[] data = new byte[m_Size];
        Array.Copy(m_Buff, 0, data, 0, m_Size);
        return data;
    }

    private void Reserve(int iBytes)
    {
        if (m_Size + iBytes <= m_Buff.Length)
        {
            return;
        }
        byte[] buff = new byte[Math.Max(m_Buff.Length * 2, m_Size + iBytes)];
        Array.Copy(m_Buff, 0, buff, 0, m_Size);
        m_Buff = buff;
    }
    #endregion

    #region unpack
    /// <summary>
    /// Reads from the given packet (header included) without copying it; reading starts at the
    /// body.
    /// </summary>
    public void RefForUnpack(byte[] pBuff)
    {
        m_Buff = pBuff;
        m_Size = pBuff.Length;
        m_Pos = HEADER_SIZE;
    }

    /// <summary>
    /// Replaces the body with its decryption and reads again from the start of the body.
    /// </summary>
    public void DecryptData()
    {
        byte[] data = m_Buff;
        if (m_Size != data.Length)
        {
            data = new byte[m_Size];
            Array.Copy(m_Buff, 0, data, 0, m_Size);
        }
        byte[] body = NetCrypto.Decrypt(m_Key, data);
        byte[] packet = new byte[HEADER_SIZE + body.Length];
        WriteInt(packet, 0, body.Length);
        Array.Copy(body, 0, packet, HEADER_SIZE, body.Length);
        RefForUnpack(packet);
    }

    public short UnpackShort()
    {
        short sValue = (short)((m_Buff[m_Pos] << 8) | m_Buff[m_Pos + 1]);
        m_Pos += 2;
        return sValue;
    }

    public long UnpackLong()
    {
        long lValue = 0;
        for (int i = 0; i < 8; i++)
        {
            lValue = (lValue << 8) | m_Buff[m_Pos++];
        }
        return lValue;
    }

    public string UnpackString(int iLength)
    {
        string sValue = Encoding.UTF8.GetString(m_Buff, m_Pos, iLength);
        m_Pos += iLength;
        return sValue;
    }
    #endregion

    private static int ReadInt(byte[] buffer, int offset)
    {
        return (buffer[offset] << 24) | (buffer[offset + 1] << 16) | (buffer[offset + 2] << 8) | buffer[offset + 3];
    }

    private static void WriteInt(byte[] buffer, int offset, int iValue)
    {
        buffer[offset] = (byte)(iValue >> 24);
        buffer[offset + 1] = (byte)(iValue >> 16);
        buffer[offset + 2] = (byte)(iValue >> 8);
        buffer[offset + 3] = (byte)iValue;
    }
}
