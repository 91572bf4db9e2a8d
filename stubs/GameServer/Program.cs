// Plain stand-in for the game server that Connection (the game-server link) talks to, on 127.0.0.1.
//
//   dotnet run --project stubs/GameServer -- [--port 18090]
//
// Frames are as Datapack writes them: a 4-byte big-endian header holding the body's length, then the
// body, AES-128 (ECB, PKCS7) encrypted with Datapack's key. A decrypted body is the message id (a
// long, 8 bytes big-endian) and the message's values.
//   on accept  a hello: id 0, then the client's address as this server sees it ("127.0.0.1:PORT") as
//              a short length and its UTF-8 bytes. Connection reports OnConnected when the first
//              bytes arrive, so the server speaks first.
//   a frame    is decrypted, logged (id -1 is the heartbeat, Connection.C2GS_HEARTBEAT) and sent back
//              to its sender unchanged; the heartbeat's answer is its own echo.
//   a bad header (an empty body or one over 1 MB, as Datapack.CheckUnpack rules) or a body that does
//   not decrypt closes the connection.
// Every connection, frame and close is logged on the console.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

static class Program
{
    const int HeaderSize = 4;
    // Connection's m_MaxRecvSize: the longest whole packet.
    const int MaxPacket = 0x100004;
    static readonly byte[] s_Key = Encoding.ASCII.GetBytes("lq#net#2014#key!");

    static int Main(string[] args)
    {
        int port = 18090;
        if (!ServerHost.ParsePort(args, ref port))
        {
            return 2;
        }
        ServerHost.Serve(port, "game server on 127.0.0.1:" + port, Handle);
        return 0;
    }

    static void Handle(TcpClient client)
    {
        string peer = client.Client.RemoteEndPoint.ToString();
        Console.WriteLine(peer + " connected");
        try
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                MemoryStream hello = new MemoryStream();
                byte[] address = Encoding.UTF8.GetBytes(peer);
                hello.Write(BigEndian(0L, 8));
                hello.Write(BigEndian(address.Length, 2));
                hello.Write(address);
                stream.Write(Frame(Encrypt(hello.ToArray())));

                byte[] header = new byte[HeaderSize];
                while (ReadAll(stream, header))
                {
                    int body = (header[0] << 24) | (header[1] << 16) | (header[2] << 8) | header[3];
                    if (body <= 0 || body > MaxPacket - HeaderSize)
                    {
                        Console.WriteLine(peer + " bad header " + body + ", closing");
                        return;
                    }
                    byte[] frame = new byte[HeaderSize + body];
                    Array.Copy(header, frame, HeaderSize);
                    if (!ReadAll(stream, frame, HeaderSize))
                    {
                        break;
                    }
                    byte[] plain;
                    try
                    {
                        plain = Decrypt(frame);
                    }
                    catch (CryptographicException)
                    {
                        Console.WriteLine(peer + " body does not decrypt, closing");
                        return;
                    }
                    long id = plain.Length >= 8 ? ReadLong(plain) : 0;
                    Console.WriteLine(peer + (id == -1 ? " heartbeat" : " packet " + id + ", " + plain.Length + " bytes"));
                    stream.Write(frame);
                }
                Console.WriteLine(peer + " closed");
            }
        }
        catch (Exception e)
        {
            Console.WriteLine(peer + " error: " + e.Message);
        }
    }

    static bool ReadAll(Stream stream, byte[] buffer, int offset = 0)
    {
        while (offset < buffer.Length)
        {
            int n = stream.Read(buffer, offset, buffer.Length - offset);
            if (n <= 0)
            {
                return false;
            }
            offset += n;
        }
        return true;
    }

    static byte[] BigEndian(long value, int size)
    {
        byte[] bytes = new byte[size];
        for (int i = 0; i < size; i++)
        {
            bytes[i] = (byte)(value >> ((size - 1 - i) * 8));
        }
        return bytes;
    }

    static long ReadLong(byte[] bytes)
    {
        long value = 0;
        for (int i = 0; i < 8; i++)
        {
            value = (value << 8) | bytes[i];
        }
        return value;
    }

    static byte[] Frame(byte[] body)
    {
        byte[] frame = new byte[HeaderSize + body.Length];
        Array.Copy(BigEndian(body.Length, HeaderSize), frame, HeaderSize);
        Array.Copy(body, 0, frame, HeaderSize, body.Length);
        return frame;
    }

    static byte[] Encrypt(byte[] plain)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = s_Key;
            return aes.EncryptEcb(plain, PaddingMode.PKCS7);
        }
    }

    static byte[] Decrypt(byte[] frame)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = s_Key;
            return aes.DecryptEcb(new ReadOnlySpan<byte>(frame, HeaderSize, frame.Length - HeaderSize), PaddingMode.PKCS7);
        }
    }
}
