/*
 * Runs a TCP client as a Unity component whose socket work happens in asynchronous callbacks on
 * other threads, while the main thread handles the results. The connect callback starts a receive
 * chain that splits incoming bytes into packets with Datapack.CheckUnpack and queues them as
 * NetEvents; Update drains that queue each frame within a time budget and passes each event to
 * functions in a Lua module. Outgoing packets go into a send queue; the first one starts a send
 * chain whose callback waits on an AutoResetEvent for more. CleanUp resets the shared queues,
 * buffer counters and socket, while a timed heartbeat, reachability checks and FixedUpdate decide
 * when to drop and reopen the link.
 */
using UnityEngine;

using System.Collections.Generic;

using System.Net;
using System.Net.Sockets;

using System.Threading;

using System;

/// <summary>
/// Each instance lives on its own GameObject that survives scene loads; socket callbacks and
/// main-thread methods share its fields, and the two lock-free queues carry work between the
/// threads.
/// </summary>
public class Connection : MonoBehaviour {
    public static string CONNECTION_OBJECT = "connection";
    /// <summary>
    /// Value packed as the only long in each heartbeat packet built by SendHeartBeat.
    /// </summary>
    public static long C2GS_HEARTBEAT = -1;

    //4K+4
    public static int m_PerRecvSize = 0x1004;

    //1M+4
    public static int m_MaxRecvSize = 0x100004;

    //1.5K
    public static int m_MaxSendSize = 1540;

    /// <summary>
    /// When true, all packets cut from one receive are queued as a single OnPacketArrivedList event
    /// holding a list; when false, each packet becomes its own OnPacketArrived event. Being static,
    /// it applies to every connection.
    /// </summary>
    public static bool m_OnPacketArrivedList = false;

    /// <summary>
    /// Current socket; callbacks compare the socket they were started with against it, so replacing
    /// or nulling it makes older callback chains stop.
    /// </summary>
    public Socket m_Socket;

    public string m_Host;
    public string m_IP;
    public int m_Port;

    /// <summary>
    /// Wakes a send callback that is waiting for the empty send queue to fill; null while there is
    /// no connection, which SendData and the send callback both treat as a reason to stop.
    /// </summary>
    public AutoResetEvent m_SendEvent;

    /// <summary>
    /// Count of unconsumed bytes at the start of m_RecvBuff; the next receive writes right after
    /// them.
    /// </summary>
    public int m_RecvSize;
    /// <summary>
    /// Byte count of the first successful receive; it stays 0 until the server sends something, and
    /// IsConnected reports false until then.
    /// </summary>
    public int m_FirstRecv;

    //获取当前网络可达性
    /*
    *NotReachable:不通过任何网络访问网络
    *ReachableViaCarrierDataNetwork:通过移动数据访问
    *ReachableViaLocalAreaNetwork，通过WiFi或有线
    */
    public NetworkReachability m_NetType;

#region operator
    /// <summary>
    /// Seconds of event handling allowed per batch before ExecuteNetEvent stops and postpones the
    /// rest.
    /// </summary>
    public float m_ExcutePacketTime = 0.1f;

    //time
    public float m_NetPauseTime = -1;
    public float m_NetFocusTime = -1;
    public float m_LastExcuteTime;
    /// <summary>
    /// Time of the last packet handled on the main thread; CheckHeartBeatRecv compares it with the
    /// last heartbeat time.
    /// </summary>
    public float m_LastRecvTime = -1;
    /// <summary>
    /// Overrun of the last event batch beyond m_ExcutePacketTime; ExecuteNetEvent waits that long
    /// before handling events again.
    /// </summary>
    public float m_FixExcuteTime;

    //SendData的时候用到
    public bool m_FirstSend = true;

    /// <summary>
    /// Lua module whose functions OnEvent and OnPacketArrivedList call, built as module name plus
    /// "." plus event name.
    /// </summary>
    public string m_LuaModule = "libs.net";

    //check update
    public bool m_CheckDeviceLost = true;
    /// <summary>
    /// Time of the last CheckDeviceLost call; -1 means no call yet, so the first call cannot report
    /// a gap.
    /// </summary>
    public float m_LastUpdateTime = -1f;
    public float m_MaxDeviceLostTime = 300f;
    /// <summary>
    /// Set while the app has lost focus; CheckHeart and FixedUpdate do nothing then.
    /// </summary>
    public bool m_NetPause;
    
    //reconnect
    public float m_ReconnectedTime;
    /// <summary>
    /// Seconds between reconnection attempts made by FixedUpdate.
    /// </summary>
    public float m_ReconnectedNeedTime = 20f;

    //heart
    public float m_CheckHeartTime = 5f;
    public float m_LastSendHeartBeat = -1f;
    /// <summary>
    /// Seconds after a heartbeat at which CheckHeartBeatRecv looks for incoming data.
    /// </summary>
    public float m_HeartBeatRecvDataTime = 3f;
#endregion

#region queue
    /// <summary>
    /// Filled by SendData on the main thread and emptied by the send callback; a packet stays at
    /// the head until all its bytes are sent.
    /// </summary>
    public LockFreeQueue<Packet> m_SendList = new LockFreeQueue<Packet>(1024);
    /// <summary>
    /// Filled by socket callbacks and drained by ExecuteNetEvent on the main thread.
    /// </summary>
    public LockFreeQueue<NetEvent> m_EventList = new LockFreeQueue<NetEvent>(4096);
#endregion
#region buff
    /// <summary>
    /// Holds leftover bytes of unfinished packets followed by each new read; its size is 2 *
    /// 0x100004 + 1 = 2097161 bytes.
    /// </summary>
    public byte[] m_RecvBuff = new byte[m_MaxRecvSize * 2 +1];
#endregion

    //instance of connection object
    public static Connection NewInstance() {
        // Each call makes a new GameObject, so two calls give two independent connections; this
        // type packs and unpacks through Datapack's static accessors.
        GameObject go = new GameObject(CONNECTION_OBJECT);
        return go.AddComponent<Connection>();
    }

    public static Connection NewInstance2() {
        // Same as NewInstance but adds a Connection2, which owns its pack and unpack Datapack
        // objects and does not reconnect by itself; the result is typed as the base class.
        GameObject go = new GameObject(CONNECTION_OBJECT);
        return go.AddComponent<Connection2>();
    }

    public void Awake() {
        // Keeps the connection and its socket alive across scene changes.
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Virtual so Connection2 can return its own instance; ExecuteNetEvent hands arrived packets to
    /// the object returned here.
    /// </summary>
    public virtual Datapack GetUnpackInst() {
        return Datapack.GetUnpackInst();
    }

    /// <summary>
    /// SendHeartBeat builds heartbeat packets with the object returned here.
    /// </summary>
    public virtual Datapack GetPackInst() {
        return Datapack.GetPackInst();
    }

    /// <summary>
    /// CleanUp calls this, so every reset also clears packet data.
    /// </summary>
    public virtual void ClearAllPacketData() {
        Datapack.ClearAllPacketData();
    }

    //connect by ip  
    public void ConnectTCP(string sIP, string sHost, string sPort) {
        // A live socket makes this a no-op; Reconnect calls Disconnect first, which nulls the
        // socket so a new connect can go ahead.
        if(m_Socket != null) {
            return;
        }

        IPAddress[] ar = null;
        // Name lookup is tried only when a host is given; a lookup failure is logged and leaves ar
        // null, so the IP string is used instead.
        if (!string.IsNullOrEmpty(sHost)) {
            try {
                ar = Dns.GetHostAddresses(sHost);
                
                foreach(IPAddress a in ar) {
                    Debug.Log(a);
                }
            } catch(Exception e) {
                Debug.LogException(e);
            }
        }

        // CleanUp runs after the lookup and before the new socket exists, so it clears state left
        // by the previous connection and releases any waiting send callback.
        CleanUp();

        m_SendEvent = new AutoResetEvent(false);
        m_ReconnectedTime = Time.realtimeSinceStartup;

        
        {
            AddressFamily af = AddressFamily.InterNetwork;

            // The address family follows the first resolved address; with no resolved address IPv4
            // is used.
            bool bIPV6 = ar != null && ar.Length > 0 && ar[0].AddressFamily == AddressFamily.InterNetworkV6;
            if(bIPV6) {
                af = AddressFamily.InterNetworkV6;
            }

            m_Socket = new Socket(af, SocketType.Stream, ProtocolType.Tcp);

            m_Host = sHost;
            m_IP = sIP;
            // A non-numeric sPort makes int.Parse throw here, and no connect is started.
            m_Port = int.Parse(sPort);

            Debug.Log("ipv6 " + bIPV6);

            // Example: an empty sHost skips the lookup and connects to the sIP string; a host that
            // resolves to two addresses connects only to the first.
            if(ar == null || ar.Length < 1) {
                Debug.Log(string.Format("connect with ip {0} port {1}", m_IP, sPort));
            
                m_Socket.BeginConnect(m_IP, m_Port, 
                    MyConnectCallback, m_Socket);
            } else {
                IPAddress a = ar[0];
                Debug.Log(string.Format("connect with addr {0}", a));
            
                m_Socket.BeginConnect(a, m_Port, 
                    MyConnectCallback, m_Socket);
            }
        }

    }

    void MyConnectCallback(IAsyncResult result) {
        // Runs on a socket thread; it only queues events and leaves Lua and Unity calls to the
        // main thread.
        Socket sock = result.AsyncState as Socket;

        // A callback from a socket that has since been replaced or dropped is ignored.
        if(!CheckSocket(sock)) {
            return;
        }

        bool bErr = false;

        try {
            sock.EndConnect(result);
        } catch(Exception e) {
            Debug.LogException(e);
            bErr = true;
        }

        // A failed connect is reported as OnConnectFailed, which the main thread turns into
        // CleanUp plus a Lua call.
        if (bErr || sock.Connected == false) {
            try {
                AddEvent("OnConnectFailed");
            } catch(Exception e) {
                Debug.LogException(e);
            }

        } else {
            try {
                // Starts the receive chain at offset 0, which CleanUp set through m_RecvSize;
                // OnConnected is raised on the first received bytes, not here.
                sock.BeginReceive(
                    m_RecvBuff, 
                    0, 
                    m_PerRecvSize, 
                    SocketFlags.None, new AsyncCallback(MyReceiveCallback), sock);
            } catch(Exception e) {
                AddEvent("OnDisconnected", -1);
                Debug.LogException(e);
            }
        }
    }

    void MyReceiveCallback(IAsyncResult result) {
        Socket sock = result.AsyncState as Socket;

        if(!CheckSocket(sock)) {
            return;
        }

        // After CheckSocket passes, sock is m_Socket, so this catches a current socket that no
        // longer reports connected.
        if (sock == null || sock.Connected == false) {
            AddEvent("OnDisconnected", -2);
            return;
        }

        int iReceiveBytes = 0;
        try {
            // Zero bytes means the peer closed the connection.
            iReceiveBytes = sock.EndReceive(result);

            if (iReceiveBytes <= 0) {
                AddEvent("OnDisconnected", -3);
                return;
            }
        } catch(SocketException e) {
            // Any socket error other than WouldBlock ends the connection with code -4; WouldBlock
            // restarts the read after the bytes already held.
            if (!e.SocketErrorCode.Equals(SocketError.WouldBlock)) {
                AddEvent("OnDisconnected", -4);
            } else {
                //10035阻塞租戏
                /*
                 利用阻塞方式的端口和非阻塞方式的端口，它们都会返回同样的错误号，
                 在DOS中使用"C:\>net helpmsg 10035"可以看到这个错误提示，
                 错误旨在通知Windows Sockets调用者操作会引起非阻塞Sockets的阻塞。
                 */
                sock.BeginReceive(m_RecvBuff, m_RecvSize, m_PerRecvSize,
                    SocketFlags.None, new AsyncCallback(MyReceiveCallback), sock);
            }
            return;
        } catch(Exception e) {
            AddEvent("OnDisconnected", -5);
            Debug.LogException(e);
            return;
        }

        if (iReceiveBytes > 0) {
            //记录第一次读取的字节数
            if (m_FirstRecv == 0) {
                m_FirstRecv = iReceiveBytes;
                if (m_FirstRecv > 0) {
                    // OnConnected is queued once per connection, since CleanUp resets m_FirstRecv
                    // to 0.
                    AddEvent("OnConnected");
                }
            }

            //处理数据
            m_RecvSize += iReceiveBytes;

            // Created only in list mode and queued as one event after the loop.
            List<byte[]> lstUnpackData = null;
            if(m_OnPacketArrivedList) {
                lstUnpackData = new List<byte[]>();
            }

            // i is the offset of the next unparsed packet; each pass cuts one packet and advances
            // i, and the loop ends when no bytes are left or CheckUnpack returns 0, meaning the
            // remaining bytes do not yet form a whole packet.
            int i = 0;
            for (; m_RecvSize > 0; ) {
                //包头检查,异常数据直接断开
                int iData = Datapack.CheckUnpack(m_RecvBuff, i, m_RecvSize, m_MaxRecvSize);
                // -1 from CheckUnpack drops the connection without reading further.
                if (iData == 0) {
                    break;
                } else if (iData == -1) {
                    AddEvent("OnDisconnected", -6);
                    return;
                }

                //包个数判定
                if (m_EventList.IsFull()) {
                    //网络数据都处理不过来，打日志并且断开链接
                    AddEvent("OnDisconnected", -7);
                    Debug.LogError("too much event");
                    return;
                }

                // Each packet gets its own array, so the receive buffer can be reused while the
                // main thread still holds the packet.
                byte[] pPacket = new byte[iData];

                m_RecvSize -= iData;

                // Example: 3 leftover bytes plus 10 new give m_RecvSize 13; if CheckUnpack returns
                // 8, bytes 0-7 are copied out, i becomes 8 and m_RecvSize 5; if the next check
                // returns 0, the 5 bytes at offset 8 move to offset 0 and the next read lands at
                // offset 5.
                Array.Copy(m_RecvBuff, i, pPacket, 0, iData);

                //i可以表示缓冲区位置
                i += iData;

                if(m_OnPacketArrivedList) {
                    lstUnpackData.Add(pPacket);
                } else {
                    AddEvent("OnPacketArrived", pPacket);
                }
            }

            //copy
            Array.Copy(m_RecvBuff, i, m_RecvBuff, 0, m_RecvSize);

            // An empty list is not queued.
            if(m_OnPacketArrivedList && lstUnpackData.Count > 0) {
                AddEvent("OnPacketArrivedList", lstUnpackData);
            }

            try {
                // The next read is appended after the leftover bytes, continuing the chain until
                // an error or a stale socket ends it.
                sock.BeginReceive(m_RecvBuff, m_RecvSize, m_PerRecvSize, 
                    SocketFlags.None, new AsyncCallback(MyReceiveCallback), sock);
            } catch(Exception e) {
                AddEvent("OnDisconnected", -8);
                Debug.LogException(e);
            }
        }
    }

    /*
     *@param bytes[in]:send data,and the result include datapack need startIndex and iLength
     *@param length[in]:send data length
     */
    public void SendData(byte[] bytes, int iStartIndex, int iLength) {
        // An iLength of 0 becomes bytes.Length, which SendData(bytes) relies on with start index
        // 0.
        if(iLength == 0) {
            iLength = bytes.Length;
        }

        // The oversize and full-queue cases drop the connection directly, since this runs on the
        // main thread, instead of queuing an event.
        if(iLength > m_MaxSendSize) {
            Debug.LogError("iLength > m_MaxSendSize " + iLength);
            OnDisconnected(-9);
            UIAlertView.ShowAlert("错误", "网络数据格式错误，请重新打开游戏");
            return;
        }

        if(m_SendList.IsFull()) {
            Debug.LogError("m_SendList.IsFull()");
            OnDisconnected(-10);
            return;
        }
            
        // Without a connection there is no send event, and the packet is dropped.
        if(m_SendEvent == null) {
            return;
        }

        Packet pkt = new Packet();

        pkt.m_Buff = new byte[iLength];
        // The payload is copied, so the caller may reuse bytes after the call.
        Array.Copy(bytes, iStartIndex, pkt.m_Buff, pkt.m_SendPos, pkt.m_Buff.Length-pkt.m_SendPos);

        m_SendList.Enqueue(pkt);
        // Wakes a send callback that may be waiting for the queue to fill.
        m_SendEvent.Set();

        // Only the first send after a connect or reset starts BeginSend here; the queue was
        // emptied by CleanUp, so this packet is the head. Later packets are picked up by the send
        // callback chain.
        if (m_FirstSend) {
            m_FirstSend = false;
            try {
                m_Socket.BeginSend(pkt.m_Buff, pkt.m_SendPos,
                    pkt.m_Buff.Length - pkt.m_SendPos, SocketFlags.None,
                    new AsyncCallback(MySendCallback), m_Socket);
            } catch(Exception e) {
                OnDisconnected(-11);
                Debug.LogException(e);
            }
        }
    }

    public void SendData(byte[] bytes) {
        SendData(bytes, 0, 0);
    }

    /// <summary>
    /// Returns true only for the current socket. A stale socket is closed when a newer one exists;
    /// when m_Socket is null it is not closed here.
    /// </summary>
    bool CheckSocket(Socket sock) {

        if(sock == null) {
            return false;
        }

        if(sock != m_Socket) {
            try {
                if(m_Socket != null) {
                    sock.Close();
                }
            } catch(Exception e) {
                Debug.LogException(e);
            }
            return false;
        }

        return true;
    }

    //send data!
    void MySendCallback(IAsyncResult result) {
        // On .NET a send that completes at once calls back on the thread that began it: the main
        // loop for the first send, or this callback for the next. The waits below would stop that
        // thread, so such a callback moves to a thread of its own (not a pool thread, which the
        // receive callbacks need).
        if (result.CompletedSynchronously) {
            new Thread(() => SendCallback(result)) { IsBackground = true }.Start();
            return;
        }
        SendCallback(result);
    }

    void SendCallback(IAsyncResult result) {
        Socket sock = result.AsyncState as Socket;
        // This blocks a socket callback thread until SendData signals m_SendEvent. CleanUp signals,
        // closes and nulls the event, and CheckSocket rejects the old socket, which together let a
        // waiting chain end.
        while (m_SendList.IsEmpty()) {
            if (!CheckSocket(sock)) {
                return;
            }

            if(m_SendEvent == null) {
                return;
            }

            m_SendEvent.WaitOne();
        }
        if (!CheckSocket(sock)) {
            return;
        }

        // The head stays queued during the send and is removed only once all its bytes have gone
        // out.
        Packet pkt = m_SendList.Head();
        // Bytes of the head packet still unsent when this send began.
        int iMaxSendSize = pkt.m_Buff.Length - pkt.m_SendPos;
        int iSendSize = 0;

        //send data async
        try {
            iSendSize = sock.EndSend(result);

            if (iSendSize < 0) {
                AddEvent("OnDisconnected", -12);
                return;
            }
        } catch(SocketException e) {
            if(!e.SocketErrorCode.Equals(SocketError.WouldBlock)) {
                AddEvent("OnDisconnected", -13);
                return;
            }
        } catch(Exception e) {
            AddEvent("OnDisconnected", -14);
            Debug.LogException(e);
            return;
        }

        // Example: a 100-byte packet with m_SendPos 0 that sends 60 bytes moves m_SendPos to 60;
        // the next BeginSend passes the remaining 40, and a report of 40 then dequeues it. A
        // WouldBlock error leaves iSendSize 0, so the same bytes are sent again.
        if (iSendSize >= iMaxSendSize) {
            //count
            m_SendList.Dequeue();
        } else if(iSendSize > 0) {
            //continue 
            pkt.m_SendPos += iSendSize;
        } else if(iSendSize < 0) {
            AddEvent("OnDisconnected", -15);
            return;
        }

        // Waits for work again before starting the next send, so each callback starts at most one
        // further send.
        while (m_SendList.IsEmpty()) {
            if (!CheckSocket(sock)) {
                return;
            }
            if(m_SendEvent == null) {
                return;
            }
            m_SendEvent.WaitOne();
        }

        if (!CheckSocket(sock)) {
            return;
        }

        // Sends the rest of a partly sent head or the next packet in the queue.
        pkt = m_SendList.Head();
        try {
            sock.BeginSend(pkt.m_Buff, pkt.m_SendPos,
                   pkt.m_Buff.Length - pkt.m_SendPos, SocketFlags.None,
                   new AsyncCallback(MySendCallback), sock);
        } catch(Exception e) {
            AddEvent("OnDisconnected", -16);
            Debug.LogException(e);
        }
    }

    public void Delete() {
        // The GameObject is destroyed right after the socket is released, ending Update and
        // FixedUpdate for this connection.
        CloseSocket();
        Destroy(gameObject);
    }

    /// <summary>
    /// Unlike Disconnect, this raises no OnDisconnected event and runs no CleanUp.
    /// </summary>
    public void CloseSocket() {
        if (m_Socket != null) {
            try {
                if(m_Socket.Connected) {
                    // The disconnect runs in the background and its callback closes the socket;
                    // m_Socket is nulled at once so callbacks for this socket stop.
                    m_Socket.BeginDisconnect(true, MyDisonnectCallback, m_Socket);
                }
            } catch(Exception e) {
                Debug.LogException(e);
            } finally {
                m_Socket = null;
            }
        }
    }

    //close socket
    public void Disconnect(bool bReset) {
        if (m_Socket != null) {
            // bReset clears the address so FixedUpdate and Reconnect stop trying; with false the
            // address is kept and FixedUpdate reconnects later.
            if(bReset) {
                m_IP = string.Empty;
                m_Host = string.Empty;
                m_Port = -1;
            }

            try {
                if(m_Socket.Connected) {
                    m_Socket.BeginDisconnect(true, MyDisonnectCallback, m_Socket);
                }
            } catch(Exception e) {
                Debug.LogException(e);
            }

            m_Socket = null;

            // Runs CleanUp and tells Lua; this only happens when a socket existed, so a second
            // Disconnect has no effect.
            OnDisconnected(0);
        }
    }

    public void MyDisonnectCallback(IAsyncResult result) {
        // Ends the background disconnect and closes the socket; each step logs its own failure, so
        // Close runs even if EndDisconnect throws.
        Socket sock = result.AsyncState as Socket;
        if(sock == null) {
            return;
        }

        try {
            sock.EndDisconnect(result);
        } catch(Exception e) {
            Debug.LogException(e);
        }

        try {
            sock.Close();
        } catch(Exception e) {
            Debug.LogException(e);
        }
    }

    public void CleanUp() {
        // Stops a pending heartbeat check so it cannot drop the next connection.
        CancelInvoke("CheckHeartBeatRecv");
        //reset
        m_LastSendHeartBeat = -1;

        ClearAllPacketData();

        // Records the network type at reset; CheckHeart disconnects when it later changes while
        // connected.
        m_NetType = Application.internetReachability;

        //为了send/recv线程处理下面的那个变量是否为空
        //,不然发包和接收包处理的时候还在引用会出问题
        m_SendList.Clear();
        m_RecvSize = 0;

        // Events still queued from the old connection are discarded.
        m_EventList.Clear();

        // Resetting these restarts OnConnected detection, the heartbeat check and the reconnect
        // delay.
        m_FirstRecv = 0;
        m_LastRecvTime = Time.realtimeSinceStartup;
        m_ReconnectedTime = Time.realtimeSinceStartup;
        // Makes the next SendData start a new send chain.
        m_FirstSend = true;

        //socket instance
        try {
            if(m_Socket != null) {
                // The socket is closed and nulled before the send event is signaled below, so a
                // woken send callback finds its socket stale and returns.
                m_Socket.Close();
            }
        } catch(Exception e) {
            Debug.LogException(e);
        } finally {
            m_Socket = null;
        }

        try {
            if(m_SendEvent != null) {
                m_SendEvent.Set();
                m_SendEvent.Close();
            }
        } catch(Exception e) {
            Debug.LogException(e);
        } finally {
            m_SendEvent = null;
        }
    }

    /// <summary>
    /// Called on the main thread, from ExecuteNetEvent or directly; the Lua OnDisconnected function
    /// runs after CleanUp, so it sees the reset state.
    /// </summary>
    public void OnDisconnected(int iCode) {
        CleanUp();
        OnEvent("OnDisconnected");
        Debug.Log("OnDisconnected code(" + iCode + ")");
    }

    /// <summary>
    /// The Lua OnConnectFailed call comes from ExecuteNetEvent after this returns.
    /// </summary>
    public void OnConnectFailed() {
        CleanUp();
    }

    /// <summary>
    /// True only with a socket that reports connected and has received at least one byte; a
    /// connected socket that has not yet heard from the server counts as not connected.
    /// </summary>
    public bool IsConnected() {
        if(!IsValidate()) {
            return false;
        }

        if(!m_Socket.Connected) {
            return false;
        }

        return m_FirstRecv > 0;
    }

    public string GetIP() {
        return m_IP;
    }

    public string GetHost() {
        return m_Host;
    }

    public int GetPort() {
        return m_Port;
    }

    public bool IsValidate() {
        return m_Socket != null;
    }

    [SLua.DoNotToLua]
    public void OnEvent(string sFunc) {
        // Does nothing until a LuaProxy exists; otherwise loads m_LuaModule and calls the function
        // named by sFunc with this connection.
        if(!LuaProxy.HasInstance()) {
            return;
        }
  
        LuaProxy luaProxy = LuaProxy.GetInstance();
        if (luaProxy != null) {
            luaProxy.Require(m_LuaModule);
            luaProxy.CallFunction1(m_LuaModule + "." + sFunc, this);
        }
    }

    [SLua.DoNotToLua]
    public void OnPacketArrivedList(List<byte[]> lstUnpackData) {
        if(!LuaProxy.HasInstance()) {
            return;
        }
  
        LuaProxy luaProxy = LuaProxy.GetInstance();
        if (luaProxy != null) {
            luaProxy.Require(m_LuaModule);
            // The list goes to the same Lua OnPacketArrived function used for single packets, as a
            // second argument.
            luaProxy.CallFunction2(m_LuaModule + ".OnPacketArrived", this, lstUnpackData);
        }
    }

    //存储堆一个段数据用以处理
    public void AddEvent(string ev, params object[] args) {
        // Called from socket threads to hand results to ExecuteNetEvent on the main thread.
        m_EventList.Enqueue(new NetEvent(ev, args));
    }

    public void CheckHeart() {
        if(m_NetPause) {
            return;
        }

        // Checks are skipped for 3 seconds after focus returns.
        if((Time.realtimeSinceStartup - m_NetFocusTime) < 3f) {
            return;
        }

        if(IsConnected()) {
            // A change of network type, such as WiFi to mobile data, drops the link; m_IP stays,
            // so FixedUpdate reconnects later.
            if(Application.internetReachability != m_NetType) {
                m_NetType = Application.internetReachability;
                Disconnect(false);
            }
        }

        // With m_CheckHeartTime 5, heartbeats go out at most every 5 seconds; -1 after CleanUp
        // makes the first check send at once. The timestamp moves even when SendHeartBeat skips
        // because the link is not up.
        if((Time.realtimeSinceStartup - m_LastSendHeartBeat) >= m_CheckHeartTime) {
            m_LastSendHeartBeat = Time.realtimeSinceStartup;
            SendHeartBeat();
        }

        //we don't disconnected when eth0 is disable, and next recv/send data will throw error
        //so if in this case we disconnected actively
        if (Application.internetReachability == NetworkReachability.NotReachable && 
            m_IP != "localhost" &&
            m_IP != "0.0.0.0" &&
            m_IP != "127.0.0.1"
        ) {
           Disconnect(false);
        }
    }

	public void CheckDeviceLost() {
        if(!m_CheckDeviceLost){
		    return;
	    }

        // Disconnects when DebugView.PopDeviceLostMessage returns true or when more than
        // m_MaxDeviceLostTime seconds passed since the previous call; example: calls at 10 and 320
        // are 310 seconds apart, over 300, so the link drops.
        float fTime = Time.realtimeSinceStartup;

	    if(DebugView.PopDeviceLostMessage() || 
           (m_LastUpdateTime > 0f && fTime - m_LastUpdateTime > m_MaxDeviceLostTime)) {
		    Disconnect(false);
	    }

	    m_LastUpdateTime = fTime;
    }

    public void Update() {
        // Order each frame: the receive step, then queued events, then heartbeat and network
        // checks.
        ReceiveData();
        ExecuteNetEvent();
        CheckHeart();
    }

    public void ReceiveData() {
    }

    //event
    public void ExecuteNetEvent() {
        float fTime = Time.realtimeSinceStartup;
        float fPassTime = fTime - m_LastExcuteTime;
        // Example: a batch that took 0.15 s leaves m_FixExcuteTime 0.15 - 0.1 = 0.05, so frames
        // within 0.05 s of that batch's last event skip, and the first later frame runs.
        float fNeedExecuteTime = m_FixExcuteTime - fPassTime;

        //前面一次处理使用了太多时间,这次处理就会跳过
        if(fNeedExecuteTime >= 0f) {
            return;
        }

        m_FixExcuteTime = 0f;

        //根据网络事件执行
        while (!m_EventList.IsEmpty()) {
            NetEvent ev = m_EventList.Dequeue();

            string sEvent = ev.m_EV;
            object[] oParams = ev.m_Args;

            try {
                // While not connected, only disconnect and connect-failure events run; others,
                // queued packets included, are dropped. OnConnected passes because m_FirstRecv is
                // set before it is queued.
                if (!IsConnected() && !(sEvent == "OnDisconnected" || sEvent == "OnConnectFailed")) {
                    continue;
                }

                if (sEvent == "OnPacketArrived") {
                    m_LastRecvTime = Time.realtimeSinceStartup;
                    byte[] pBuff = oParams[0] as byte[];
                    // A single packet goes to the unpack Datapack before the Lua OnPacketArrived
                    // function runs through OnEvent below.
                    GetUnpackInst().RefForUnpack(pBuff);
                } else if(sEvent == "OnPacketArrivedList") {
                    m_LastRecvTime = Time.realtimeSinceStartup;
                    // The list path calls Lua itself and skips OnEvent.
                    OnPacketArrivedList(oParams[0] as List<byte[]>);
                    continue;
                } else if (sEvent == "OnDisconnected") {
                    int iCode= (int)oParams[0];
                    // OnDisconnected runs CleanUp, which empties m_EventList, so events still
                    // queued behind this one are discarded and the loop ends.
                    OnDisconnected(iCode);
                    continue;
                } else if (sEvent == "OnConnectFailed") {
                    OnConnectFailed();
                }

                OnEvent(sEvent);
            } catch(Exception e) {
                // An exception in one event is logged and the loop goes on to the next.
                Debug.LogError(sEvent.ToString() + "\n" + e.ToString());
            }

            m_LastExcuteTime = Time.realtimeSinceStartup;
            // Overrun measured from this frame's start; once the batch passes m_ExcutePacketTime
            // the loop stops and the rest waits.
            m_FixExcuteTime = m_LastExcuteTime - fTime - m_ExcutePacketTime; 

            if(m_FixExcuteTime >= 0f) {
                break;
            }
        }
    }

    /// <summary>
    /// Drives the automatic reconnect: only while focused, with a saved IP and no live connection.
    /// </summary>
    public virtual void FixedUpdate() {
        if(m_NetPause) {
            return;
        }

        if (string.IsNullOrEmpty(m_IP) ) {
            return;
        }

        if (IsConnected()) {
            return;
        }

        // CleanUp and ConnectTCP set m_ReconnectedTime, so attempts come 20 s after the last reset
        // or attempt; example: a drop at 50 s leads to a try at the first FixedUpdate at or after
        // 70 s.
        if ((Time.realtimeSinceStartup - m_ReconnectedTime) >= m_ReconnectedNeedTime) {
            Debug.Log(Time.realtimeSinceStartup + " " + m_ReconnectedTime);
            m_ReconnectedTime = Time.realtimeSinceStartup;
            Reconnect();
        }
    }

    public void SendHeartBeat() {
        if (!IsConnected()) {
            return;
        }

        Datapack pack = GetPackInst();
        pack.PacketPrepare();
        pack.PackLong(C2GS_HEARTBEAT);
        pack.EncryptData();

        SendData(pack.GetPackData());

        //已检测网络的心跳包不检查网络异常
        if(!Config.DEBUG_MODE) {
            CancelInvoke("CheckHeartBeatRecv");
            // Each heartbeat restarts the check, so only the latest heartbeat is judged.
            Invoke("CheckHeartBeatRecv", m_HeartBeatRecvDataTime);
        }
    }

    public void CheckHeartBeatRecv() {
        // Example: heartbeat sent at 100 s, check at 103 s; if the last packet was handled at 98
        // s, 98 < 100 and the link drops, while any packet handled at or after 100 s keeps it.
        CancelInvoke("CheckHeartBeatRecv");

        //网络异常
        if(m_LastRecvTime < m_LastSendHeartBeat) {
            Debug.Log("CheckHeart Disconnect " + m_LastRecvTime + " " + m_LastSendHeartBeat);
            Disconnect(false);
        }
    }

    public void Reconnect() {
        // Disconnect(false) drops any socket that is open but not yet connected, so ConnectTCP,
        // which returns early while a socket exists, can proceed.
        if (!string.IsNullOrEmpty(m_IP) && !IsConnected()) {
            Debug.Log("尝试重连");

            Disconnect(false);
            ConnectTCP(m_IP, m_Host, m_Port.ToString());
        }
    }

    public void OnApplicationFocus(bool bFocus) {
        if (bFocus) {
            // Regaining focus resets the heartbeat timer and sends one at once; CheckHeart then
            // waits 3 seconds.
            m_NetPause = false;
            m_NetFocusTime = Time.realtimeSinceStartup;
            m_LastSendHeartBeat = Time.realtimeSinceStartup;
            SendHeartBeat();
        } else {
            m_NetPause = true;
            m_NetPauseTime = Time.realtimeSinceStartup;
        }
    }

    public void ResetData() {
        // Clears the saved address like Disconnect(true) without touching the socket, so
        // FixedUpdate stops reconnecting.
        m_IP = string.Empty;
        m_Host = string.Empty;
        m_Port = -1;
    }
}


//for extendsion
public class Connection2 : Connection {
    /// <summary>
    /// Subclass that holds its own pack and unpack Datapack objects instead of using Datapack's
    /// static accessors, and turns off automatic reconnection by overriding FixedUpdate with an
    /// empty body.
    /// </summary>
    public Datapack m_UnpackInst = new Datapack();
    public Datapack m_PackInst = new Datapack();
    public override Datapack GetUnpackInst() {
        return m_UnpackInst;
    }

    public override Datapack GetPackInst() {
        return m_PackInst;
    }

    /// <summary>
    /// CleanUp calls this, clearing only this connection's two Datapack objects.
    /// </summary>
    public override void ClearAllPacketData() {
        m_UnpackInst.ClearPacketData();
        m_PackInst.ClearPacketData();
    }

    /// <summary>
    /// Empty override: no automatic reconnect, so callers must call Reconnect or ConnectTCP
    /// themselves.
    /// </summary>
    public override void FixedUpdate() {
    }
}
