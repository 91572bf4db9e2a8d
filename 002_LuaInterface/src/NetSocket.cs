/*
 * Packet pairs a byte buffer with a send offset, and NetEvent pairs an event name with its
 * arguments.
 */
using System.Net.Sockets;
using UnityEngine;

public class Packet
{
    public byte[] m_Buff;
    public int m_SendPos;
}

public class NetEvent
{
    public string m_EV;
    public object[] m_Args;
    public NetEvent(string ev, object[] args)
    {
        m_EV = ev;
        m_Args = args;
    }
}
