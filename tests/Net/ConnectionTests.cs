/*
 * Drives Connection and Connection2 through the t6.net Lua module: Connect and Send call into it,
 * and Connected waits for both the Lua OnConnected log line and IsConnected. Against the game
 * server the tests check echoes, the send size limit and the thread count after repeated
 * disconnects. RawServer writes fixed bytes to each client and then stays silent. That gives an
 * oversized length header and a peer that never answers heartbeats.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// The game-server link as the game's scripts drive it (tests/data/lua/t6/net.lua), against the game
/// server stand-in, or a bare listener where the server must misbehave.
/// </summary>
public class ConnectionTests : LuaTest
{
    readonly StandInServer m_Server;
    readonly LuaProxy m_Lua;

    public ConnectionTests()
    {
        m_Server = new StandInServer("GameServer");
        m_Lua = LuaProxy.GetInstance();
        m_Lua.Require("t6.net");
    }

    Connection Connect(int port, bool second = false)
    {
        // Element 1 is the Connection the Lua function returns; second asks for a Connection2, as
        // the heartbeat test checks.
        return (Connection)m_Lua.CallFunctionNoGCWithReturn("t6.net.Connect", new object[] { port, second })[1];
    }

    double Send(Connection conn, int count)
    {
        // Sends message 1001 with count items and returns the size Lua reports; count 189 gives
        // 1540 and 190 gives 1556.
        return (double)m_Lua.CallFunctionNoGCWithReturn("t6.net.Send", new object[] { conn, 1001, count })[1];
    }

    bool Connected(Connection conn, int port)
    {
        return Engine.RunUntil(() => Logged("libs.net.OnConnected 127.0.0.1:" + port) && conn.IsConnected(), 3000);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ConnectsOnTheServersFirstBytes_AndPacketsComeBackUnpackedInLua(bool asList)
    {
        // m_OnPacketArrivedList is static, so finally restores false for the other tests.
        Connection.m_OnPacketArrivedList = asList;
        try
        {
            Connection conn = Connect(m_Server.Port);

            Assert.True(Connected(conn, m_Server.Port), string.Join("\n", m_Log));
            Assert.True(Engine.RunUntil(() => Logged("t6.net hello " + conn.m_Socket.LocalEndPoint), 1000));
            Send(conn, 3);
            // The echoed line holds the id, the count and count*(count+1)/2, here 3 and 6.
            Assert.True(Engine.RunUntil(() => Logged("t6.net 1001 3 6"), 3000), string.Join("\n", m_Log));
        }
        finally
        {
            Connection.m_OnPacketArrivedList = false;
        }
    }

    [Fact]
    public void AHeaderWithATooLongBodyDisconnects()
    {
        int body = 0x100001;
        // Big-endian length prefix 0x00,0x10,0x00,0x01 for a body of 0x100001 bytes; the raw
        // server sends only this header.
        byte[] header = { (byte)(body >> 24), (byte)(body >> 16), (byte)(body >> 8), (byte)body };
        using (RawServer raw = new RawServer(header))
        {
            Connection conn = Connect(raw.Port);

            Assert.True(Engine.RunUntil(() => Logged("OnDisconnected code(-6)"), 3000), string.Join("\n", m_Log));
            Assert.True(Logged("libs.net.OnConnected 127.0.0.1:" + raw.Port));
            Assert.True(Logged("libs.net.OnDisconnected"));
            Assert.False(conn.IsValidate());
        }
    }

    [Fact]
    public void APacketOf1540BytesIsSent_ALongerOneIsRefusedWithAnAlert()
    {
        new GameObject("UI Root");
        Connection conn = Connect(m_Server.Port);
        Assert.True(Connected(conn, m_Server.Port), string.Join("\n", m_Log));

        // The 1540-byte packet goes out and is answered with 17955 = 189*190/2.
        Assert.Equal(1540.0, Send(conn, 189));
        Assert.True(Engine.RunUntil(() => Logged("t6.net 1001 189 17955"), 3000), string.Join("\n", m_Log));
        // At 1556 bytes the send is refused, the link closes with code -9 and an alert shows.
        Assert.Equal(1556.0, Send(conn, 190));

        Assert.True(Logged("iLength > m_MaxSendSize 1556"));
        Assert.True(Logged("OnDisconnected code(-9)"));
        Assert.False(conn.IsValidate());
        Assert.Equal("网络数据格式错误，请重新打开游戏", UIAlertView.thisGameObj.transform.Find("DescLab").GetComponent<UILabel>().text);
        Engine.RunFrames(30);
        Assert.DoesNotContain("1536 bytes", m_Server.Log);
    }

    [Fact]
    public void AnUnansweredHeartbeatDisconnects_ThenConnectionReconnectsButConnection2DoesNot()
    {
        Datapack heartbeat = new Datapack();
        heartbeat.PacketPrepare();
        // The raw server greets each client with this encrypted heartbeat packet as its first
        // bytes, then never answers.
        heartbeat.PackLong(Connection.C2GS_HEARTBEAT);
        heartbeat.EncryptData();
        using (RawServer silent = new RawServer(heartbeat.GetPackData()))
        {
            // echo uses the game server, which answers, so only the silent links should time out.
            Connection echo = Connect(m_Server.Port);
            Connection conn = Connect(silent.Port);
            Connection conn2 = Connect(silent.Port, true);
            Assert.IsType<Connection2>(conn2);
            Assert.True(Engine.RunUntil(() => echo.IsConnected() && conn.IsConnected() && conn2.IsConnected(), 3000), string.Join("\n", m_Log));

            // A heartbeat goes out every 5 s and wants an answer within 3 s.
            Assert.True(Engine.RunUntil(() => !conn.IsValidate() && !conn2.IsValidate(), 30 * 15), string.Join("\n", m_Log));
            Assert.Contains(m_Log, l => l.StartsWith("CheckHeart Disconnect"));
            Assert.True(echo.IsConnected());
            Assert.Contains("heartbeat", m_Server.Log);
            // Read before the wait, so the reconnect must show as exactly one more accept.
            int accepted = silent.Accepted;

            // Connection tries again 20 s after the drop; Connection2 never does on its own.
            Assert.True(Engine.RunUntil(() => conn.IsConnected() && silent.Accepted > accepted, 30 * 30), string.Join("\n", m_Log));
            Assert.Equal(accepted + 1, silent.Accepted);
            Assert.False(conn2.IsValidate());
        }
    }

    [Fact]
    public void ADisconnectEndsTheSendChainThatWaitsForTheNextPacket()
    {
        // Ten connect, send and disconnect rounds must leave fewer than five extra threads.
        int threads = Process.GetCurrentProcess().Threads.Count;
        for (int i = 1; i <= 10; i++)
        {
            Connection conn = Connect(m_Server.Port);
            Assert.True(Engine.RunUntil(conn.IsConnected, 3000), string.Join("\n", m_Log));
            Send(conn, i);
            // For i = 4 the expected line is "t6.net 1001 4 10", since 4*5/2 = 10.
            Assert.True(Engine.RunUntil(() => Logged("t6.net 1001 " + i + " " + i * (i + 1) / 2), 3000), string.Join("\n", m_Log));
            conn.Disconnect(false);
        }
        Thread.Sleep(200);

        // Each disconnect wakes the send callback that waited on the empty queue, and its thread ends.
        Assert.True(Process.GetCurrentProcess().Threads.Count < threads + 5);
    }

    public override void Dispose()
    {
        // The game server goes before base.Dispose releases Lua and the patch server.
        m_Server.Dispose();
        base.Dispose();
    }

    /// <summary>
    /// A bare listener on 127.0.0.1: each connection gets the given bytes and is never answered.
    /// </summary>
    sealed class RawServer : IDisposable
    {
        /// <summary>
        /// Port 0 lets the OS choose a free port, read into Port after Start.
        /// </summary>
        readonly TcpListener m_Listener = new TcpListener(IPAddress.Loopback, 0);
        readonly List<Socket> m_Clients = new List<Socket>();
        public readonly int Port;
        public int Accepted;

        public RawServer(byte[] first)
        {
            m_Listener.Start();
            Port = ((IPEndPoint)m_Listener.LocalEndpoint).Port;
            // A background thread does not keep the process alive. Stop in Dispose makes
            // AcceptSocket throw SocketException, which ends the loop.
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        Socket s = m_Listener.AcceptSocket();
                        lock (m_Clients) m_Clients.Add(s);
                        Interlocked.Increment(ref Accepted);
                        s.Send(first);
                    }
                }
                catch (SocketException)
                {
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            m_Listener.Stop();
            lock (m_Clients) m_Clients.ForEach(s => s.Close());
        }
    }
}
