/*
 * Sends CDP packets by both UDP broadcast and multicast and hands replies to ReceiveMethod. Start
 * calls Init, which binds the broadcast and multicast server ports, joins the group and starts a
 * receive thread and a send thread on each socket. Every SendData queues the packet on both send
 * threads. The sequenced overload also records its sequence number, and AnalyzeMethod accepts a
 * reply only if it is a discovery response or consumes a recorded sequence. Replies are parsed on
 * ThreadManager work items; Stop halts the threads and Free also closes the sockets.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Net;
using System.Net.Sockets;
using RennoNor.DNA.Common;

namespace RennoNor.DNA.DNALib
{
    public class CDPServer
    {
        private object recordlock = new object();
        /// <summary>
        /// Sequence numbers of sent requests still awaiting a reply. SendData writes it while
        /// worker threads read it, hence recordlock. Duplicates are kept, and each accepted reply
        /// removes one entry.
        /// </summary>
        private List<UInt16> sendRecord = new List<UInt16>();

        private SendThreadClass sendThread = null;
        private SendThreadClass multiSendThread = null;

        private ReceiveThreadClass receiveThread = null;
        private ReceiveThreadClass multiReceiveThread = null;

        /// <summary>
        /// Targets of every send: the IPv4 broadcast address and the CDP multicast group, both on
        /// CDPClientPort.
        /// </summary>
        IPEndPoint cdpRemoteBroadcast;
        IPEndPoint cdpRemoteMulticast;

        private ReceiveMethod m_receiveMethod;

        #region Singleton
        private static CDPServer m_server;

        public static CDPServer Single
        {
            get
            {
                // Created lazily on first access; no socket is opened until Start is called.
                if (m_server == null)
                    m_server = new CDPServer();
                return m_server;
            }
        }
        #endregion

        public void Start()
        {
            Init();
        }

        /// <summary>
        /// If either port cannot be bound, the error is logged and this returns before any thread
        /// is created, with no port left bound. sendThread then stays null and both SendData
        /// overloads do nothing.
        /// </summary>
        private void Init()
        {
            m_receiveMethod = new ReceiveMethod();

            cdpRemoteBroadcast = new IPEndPoint(IPAddress.Broadcast, Contast.CDPClientPort);
            cdpRemoteMulticast = new IPEndPoint(IPAddress.Parse(Contast.CDPMultiCastAddress), Contast.CDPClientPort);

            UdpClient receiveClient = null;
            try
            {
                receiveClient = new UdpClient(Contast.CDPServerBroadCastPort);
            }
            catch (Exception ex)
            {
                ErrorLog.Write(ex);
                return;
            }

            UdpClient multiReceiveClient = null;
            try
            {
                // Bound to IPv4 only, matching the IPv4 group address it joins below.
                multiReceiveClient = new UdpClient(Contast.CDPServerMultiCastPort, AddressFamily.InterNetwork);
            }
            catch (Exception ex)
            {
                ErrorLog.Write(ex);
                receiveClient.Close();
                return;
            }
            try
            {
                // Join the multicast group if able to
                multiReceiveClient.JoinMulticastGroup(IPAddress.Parse(Contast.CDPMultiCastAddress));
            }
            catch
            {
            }

            receiveThread = new ReceiveThreadClass(receiveClient);
            receiveThread.ReceivedData += new ReceiveDataEventHandler(receiveThread_ReceivedData);
            receiveThread.Start();

            multiReceiveThread = new ReceiveThreadClass(multiReceiveClient);
            // Both receive threads feed the same handler, so a reply is processed the same way
            // whichever socket it arrives on.
            multiReceiveThread.ReceivedData += new ReceiveDataEventHandler(receiveThread_ReceivedData);
            multiReceiveThread.Start();

            // The send threads reuse the receive sockets, so packets leave from the same bound
            // ports that are listened on.
            sendThread = new SendThreadClass(receiveClient);
            sendThread.Start();

            multiSendThread = new SendThreadClass(multiReceiveClient);
            multiSendThread.Start();

        }

        public void SendData(byte[] packet)
        {
            if (sendThread != null)
            {
                sendThread.Enqueue(new KeyValuePair<IPEndPoint, byte[]>(cdpRemoteBroadcast, packet));
                multiSendThread.Enqueue(new KeyValuePair<IPEndPoint, byte[]>(cdpRemoteMulticast, packet));
            }
        }

        public void SendData(byte[] packet, UInt16 sequence)
        {
            if (sendThread != null)
            {
                // The sequence is recorded before the packet is queued, so a fast reply is not
                // rejected for arriving ahead of its record.
                AddRecord(sequence);
                sendThread.Enqueue(new KeyValuePair<IPEndPoint, byte[]>(cdpRemoteBroadcast, packet));
                multiSendThread.Enqueue(new KeyValuePair<IPEndPoint, byte[]>(cdpRemoteMulticast, packet));
            }
        }

        public void Stop()
        {
            if (receiveThread != null)
            {
                receiveThread.Stop();
            }
            if (multiReceiveThread != null)
            {
                multiReceiveThread.Stop();
            }
            if (sendThread != null)
            {
                sendThread.Stop();
            }
            if (multiSendThread != null)
            {
                multiSendThread.Stop();
            }
        }

        public void Free()
        {
            Stop();
            // close client because receive thead maybe block on receive method
            if (receiveThread != null && receiveThread.Client != null)
            {
                // Each close is wrapped in its own try so a failure on one socket does not skip
                // the rest.
                try
                {
                    receiveThread.Client.Close();
                }
                catch
                {
                }
            }
            if (multiReceiveThread != null && multiReceiveThread.Client != null)
            {
                try
                {
                    multiReceiveThread.Client.DropMulticastGroup(IPAddress.Parse(Contast.CDPMultiCastAddress));
                }
                catch
                {
                }
                try
                {
                    multiReceiveThread.Client.Close();
                }
                catch
                {
                }
            }
            // multiSendThread was built on the same UdpClient instance as multiReceiveThread.
            if (sendThread != null && sendThread.Client != null)
            {
                try
                {
                    sendThread.Client.Close();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Returns true and removes one occurrence only when the sequence was recorded; an unknown
        /// or already consumed sequence returns false.
        /// </summary>
        private bool RemoveRecord(UInt16 sequence)
        {
            bool result = false;
            lock (recordlock)
            {
                if (sendRecord.Contains(sequence))
                {
                    sendRecord.Remove(sequence);
                    result = true;
                }
            }
            return result;
        }

        private void AddRecord(UInt16 sequence)
        {
            lock (recordlock)
            {
                sendRecord.Add(sequence);
            }
        }

        #region receive client
        void receiveThread_ReceivedData(KeyValuePair<IPEndPoint, byte[]> info)
        {
            try
            {
                // Parsing runs on a work item so the receive thread can go back to receiving; a
                // failure to queue drops the packet silently.
                ThreadManager.QueueUserWorkItem(new ThreadTask(AnalyzeMethod), info);
            }
            catch
            {
            }
        }

        private void AnalyzeMethod(KeyValuePair<IPEndPoint, byte[]> info)
        {
            Int32 tmpOffset = 0;
            CDPHeader tmpHeader = CDPHeader.GetCDPHeader(info.Value, ref tmpOffset);
            // Discovery responses are always processed and, by short-circuit evaluation, never
            // consume a record. Any other opcode needs a recorded sequence: after one send with
            // sequence 7, the first such reply with 7 is handled and a second is dropped.
            if (tmpHeader.OPCode == OPCodeType.DISCOVER__RESPONSE || RemoveRecord(tmpHeader.SequenceNumber))
            {
                switch (tmpHeader.OPCode)
                {
                    case OPCodeType.DISCOVER__RESPONSE:
                        m_receiveMethod.GetCDPDeviceInfo(tmpHeader, info.Key.Address, info.Value);
                        break;
                    // A set response is read by both the basic-setting parser and the device-info
                    // parser.
                    case OPCodeType.DISCOVER_SET_RESPONSE:
                        m_receiveMethod.GetCDPSetBasicSetting(tmpHeader, info.Key.Address, info.Value);
                        m_receiveMethod.GetCDPDeviceInfo(tmpHeader, info.Key.Address, info.Value);
                        break;
                    case OPCodeType.FW_UPDATE_ACCEPT:
                        m_receiveMethod.GetCDPFirmwareUpgrade(tmpHeader, info.Key.Address, info.Value);
                        break;
                    case OPCodeType.AGENT_LOADER_RESPONSE:
                        m_receiveMethod.GetCDPDeviceInfo(tmpHeader, info.Key.Address, info.Value); break;
                    case OPCodeType.LOADER_DISCOVER_SET_RESPONSE:
                        m_receiveMethod.GetCDPDeviceInfo(tmpHeader, info.Key.Address, info.Value); break;
                    // These opcodes are accepted but ignored, as is any opcode not listed.
                    case OPCodeType.TRAP_ADVERTISEMENT_EX: break;
                    case OPCodeType.DISCOVER_SET_REQUEST: break;
                    case OPCodeType.DHCP_UPDATE_REQUEST: break;
                    case OPCodeType.LOADER_DISCOVER_SET_REQUEST: break;
                }
            }
        }
        #endregion
    }
}
