/*
 * Discovers and manages network devices over UDP with DDP packets: it binds a socket on each local
 * non-loopback IPv4 and IPv6 link-local address, sends commands by IPv4 broadcast or IPv6
 * multicast, and dispatches parsed replies. Received datagrams go from a ReceiveThreadClass queue,
 * through ThreadManager, to AnalyzeMethod, which routes each reply by opcode to ReceiveMethod.
 * Sent commands are kept in sendRecord until a reply with the same sequence arrives. A one-second
 * timer in CheckResponse re-queues unanswered commands. All sockets share one SendThreadClass
 * queue. Start must run before any send method has an effect, because sendThread stays null until
 * Init runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RennoNor.DNA.Common;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Management;

namespace RennoNor.DNA.DNALib
{
    internal class DDPServer
    {
        /// <summary>
        /// One entry per IPv4 socket; IPv6 link-local sockets are kept in multiReceiveThreadList
        /// instead.
        /// </summary>
        private List<ReceiveThreadClass> receiveThreadList;
        /// <summary>
        /// Single consumer for every outgoing packet, including the timer's resends.
        /// </summary>
        private SendThreadClass sendThread;

        /// <summary>
        /// Ends up false as soon as any non-loopback IPv4 address exists, even if binding that
        /// address failed.
        /// </summary>
        private bool isOnlyIPv6;
        public bool IsOnlyIPv6
        {
            get { return isOnlyIPv6; }
        }
                
        /// <summary>
        /// Broadcast target used for every IPv4 command and discovery; the device address itself is
        /// never the destination.
        /// </summary>
        private IPEndPoint ddpRemote;
        private IPEndPoint ddpV6Remote;
        private List<IPEndPoint> ddpRemoteList;

        private ReceiveMethod m_receiveMethod;
        

        private List<ReceiveThreadClass> multiReceiveThreadList;

        /// <summary>
        /// Backing field for the lazily created instance returned by Single.
        /// </summary>
        private static DDPServer m_server;

        private Object recordlock = new Object();
        /// <summary>
        /// Commands that still await a reply, shared by callers of SendData, the pooled analyze
        /// work and the timer callback; every access in this class goes through recordlock.
        /// </summary>
        private List<RecordObj> sendRecord = new List<RecordObj>();
        public List<RecordObj> SendRecord
        {
            get { return sendRecord; }
        }

        System.Threading.Timer m_Timer = null;

        /// <summary>
        /// Creates the instance on first access; later reads return the same object.
        /// </summary>
        public static DDPServer Single
        {
            get
            {
                if (m_server == null)
                    m_server = new DDPServer();
                return m_server;
            }
        }

        /// <summary>
        /// Start DDP Server
        /// </summary>
        public void Start()
        {
            Init();
            // The first tick fires after one second and then every second, so each tick of
            // CheckResponse counts as one second.
            m_Timer = new System.Threading.Timer(CheckResponse, null, 1000, 1000);
        }


        /// <summary>
        /// Queries WMI for adapter configurations, keeps every adapter whose IPEnabled reads
        /// "True", and parses all its address strings, so the result mixes IPv4 and IPv6 addresses.
        /// </summary>
        private List<IPAddress> getLocalIPList()
        {
            List<IPAddress> iplist = new List<IPAddress>();

            List<string> iplist_str = new List<string>();

            ManagementObjectSearcher query_ipEnabled = new ManagementObjectSearcher("SELECT * FROM Win32_NetworkAdapterConfiguration");
            ManagementObjectCollection queryCollection_ipEnabled = query_ipEnabled.Get();
            foreach (ManagementObject mo in queryCollection_ipEnabled)
            {
                if (mo["IPEnabled"].ToString() == "True")
                {
                    // Each adapter can report several addresses, for example one IPv4 and one IPv6
                    // link-local.
                    string[] ips = mo["IPAddress"] as String[]; 
                    iplist_str.AddRange(ips);
                }

            }

            foreach (String ip in iplist_str)
            {
                iplist.Add(IPAddress.Parse(ip));
            }

            return iplist;
        }
        /// <summary>
        /// 初始化伺服器
        /// </summary>
        private void Init()
        {

            ddpRemoteList = new List<IPEndPoint>();
            m_receiveMethod = new ReceiveMethod();
            //初始化ddp封包目的IP
            ddpRemote = new IPEndPoint(IPAddress.Broadcast, Contast.DDPClientPort);
            // IPv6 commands go to this multicast group, which the link-local sockets join further
            // down.
            ddpV6Remote = new IPEndPoint(IPAddress.Parse(Contast.DDPIPV6MultiCastAddress), Contast.DDPClientPort);

            List<UdpClient> UdpListv4 = new List<UdpClient>();
            List<UdpClient> UdpListv6 = new List<UdpClient>();

            // Sockets are bound per address so that broadcasts and multicasts leave through every
            // adapter.
            List<IPAddress> localiplist = getLocalIPList();




            //建立資料收發的Thread-------------------------------------------------
            try
            {
                // Set to true first and cleared by the first IPv4 address met here or in the loop
                // below.
                isOnlyIPv6 = true;
                receiveThreadList = new List<ReceiveThreadClass>();
                foreach (IPAddress ip in localiplist)
                {
                    // Loopback addresses are skipped, so no socket or thread is created for them.
                    if (IPAddress.IsLoopback(ip))
                        continue;

                    // Every adapter binds the same local port 62992. An address that cannot be
                    // bound is left out; the others still send and receive.
                    UdpClient client;
                    try
                    {
                        client = new UdpClient(new IPEndPoint(ip, Contast.DDPServerPort));
                    }
                    catch (SocketException ex)
                    {
                        ErrorLog.Write(ex);
                        continue;
                    }


                    // IPv4 sockets start receiving at once and are also used for sending
                    // broadcasts.
                    if (ip.AddressFamily == AddressFamily.InterNetwork)
                    {
                        isOnlyIPv6 = false;
                        UdpListv4.Add(client);
                        //---------
                        ReceiveThreadClass receiveThread = new ReceiveThreadClass(client);
                        receiveThread.ReceivedData += new ReceiveDataEventHandler(receiveThread_ReceivedData);
                        receiveThread.Start();
                        receiveThreadList.Add(receiveThread);

                    }
                    else if (ip.IsIPv6LinkLocal)
                    {
                        // Link-local sockets get their receive threads only after they join the
                        // multicast group below.
                        UdpListv6.Add(client);
                    }
                    else
                    {
                        // Other IPv6 addresses are not used.
                        client.Close();
                    }

                }
            }
            catch (Exception ex)
            {
                // If enumeration fails here, Init returns before the send thread is created, so
                // SendData and both discovery methods then do nothing.
                return;
            }

            // Recomputes the flag from the address list itself, so addresses that failed to bind
            // still count.
            foreach (IPAddress ip in localiplist)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(ip))
                {
                    isOnlyIPv6 = false;
                }
            }


            try
            {
                multiReceiveThreadList = new List<ReceiveThreadClass>();
                for (int i = 0; i < UdpListv6.Count; i++)
                {
                    // The socket joins the group before receiving starts, so multicast replies on
                    // that link reach it; if one join throws, the remaining sockets are skipped.
                    UdpListv6[i].JoinMulticastGroup(IPAddress.Parse(Contast.DDPIPV6MultiCastAddress));
                    ReceiveThreadClass receiveThread = new ReceiveThreadClass(UdpListv6[i]);
                    receiveThread.ReceivedData += new ReceiveDataEventHandler(receiveThread_ReceivedData);
                    receiveThread.Start();
                    multiReceiveThreadList.Add(receiveThread);
                }
            }
            catch
            {
            }
            //----------------------------------------

            //建立送DDP封包的Thread
            sendThread = new SendThreadClass(UdpListv4, UdpListv6);
            // The same UdpClient objects are used for receiving and sending on each address.
            sendThread.Start();

        }


        /// <summary>
        /// 當收到封包，則進行解封包的運算
        /// </summary>
        /// <param name="info"></param>
        void receiveThread_ReceivedData(KeyValuePair<IPEndPoint, byte[]> info)
        {
            //將收到的封包加入封包處理緩衝區
            try
            {
                // Parsing runs on a ThreadManager worker, so the receive side's analyze thread
                // only holds its queue lock briefly.
                ThreadManager.QueueUserWorkItem(new ThreadTask(AnalyzeMethod), info, -1);
            }
            catch
            {
            }

        }

        /// <summary>
        /// 解封包
        /// </summary>
        /// <param name="info"></param>
        private void AnalyzeMethod(KeyValuePair<IPEndPoint, byte[]> info)
        {
            //解標頭
            int tempPosition = 0;
            // GetDDPHeader advances tempPosition past the header; a null header means the packet
            // is dropped.
            DDPHeader header = DDPHeader.GetDDPHeader(info.Value, ref tempPosition);
            // Only IPv4 or IPv6 replies pass. A non-discovery reply is handled only if
            // RemoveRecord finds its sequence, which also stops further resends; a second reply
            // with the same sequence is dropped. Discovery replies skip this check because
            // discovery packets are sent without a record.
            if (header == null)
                return;
            //當封包為回應時
            if (header.Identifier != IdentifierType.IPv4Reply && header.Identifier != IdentifierType.IPv6Reply)
                return;

            //回應discover封包則不刪除Record
            if ((header.OPCode != OPCodeType.Discovery) && !RemoveRecord(header.Sequence))
            {
                //此回應封包的Record已不存在
                return;
            }

            // Several opcodes share one parser: plain set commands use GetExecutionStatus, file
            // transfers use GetReplyStatus, and the address and device-info setters use
            // GetBasicReplyStatus. GeneralReport and unknown opcodes are consumed without action.
            switch (header.OPCode)
            {
                case OPCodeType.GeneralReport:
                    //裝置事件通知 (Device General Report)
                    break;
                case OPCodeType.Discovery:
                    //裝置掃描 (Discovery)
                    m_receiveMethod.GetDeviceInfo(header, info.Value);
                    break;
                case OPCodeType.SetBasicInformation:
                    //設定基本網路設定資訊 (Set Basic Network Setting)
                    m_receiveMethod.GetExecutionStatus(header, info.Value);
                    break;
                case OPCodeType.GetDevicesAlertInformation:
                    //取得裝置資訊 (Get DEvice Alert Information)
                    m_receiveMethod.GetAlertInformation(header, info.Value);
                    break;
                case OPCodeType.QuerySupportedFunction:
                    //查詢設備功能封包 (Query Supported Function)
                    m_receiveMethod.GetSupportedFunction(header, info.Value);
                    break;
                case OPCodeType.ChangeIDAndPassword:
                    //變更使用者帳號及密碼 (Change ID and Password Recording)
                    m_receiveMethod.GetExecutionStatus(header, info.Value);
                    break;
                case OPCodeType.FirmwareUpgrade:
                    //韌體更新封包(Firmware upgrade)
                    m_receiveMethod.GetReplyStatus(header, info.Value);
                    break;
                case OPCodeType.ConfigurationBackup:
                    //設定備份封包(Configuration Backup)
                    m_receiveMethod.GetReplyStatus(header, info.Value);
                    break;
                case OPCodeType.ConfigurationUpgrade:
                    //設定檔更新的封包(Configuration Renew)
                    m_receiveMethod.GetReplyStatus(header, info.Value);
                    break;
                case OPCodeType.Reboot:
                    //重新開機封包(Reboot)
                    m_receiveMethod.GetExecutionStatus(header, info.Value);
                    break;
                case OPCodeType.Reset:
                    //重置封包(Reset)
                    m_receiveMethod.GetExecutionStatus(header, info.Value);
                    break;
                case OPCodeType.ResetToFactorySettings:
                    //重置到出場設定的封包(Reset to factory Settings)
                    m_receiveMethod.GetExecutionStatus(header, info.Value);
                    break;
                case OPCodeType.GetSystemDatetime:
                    //取得裝置系統時間封包(Get System Datetime)
                    m_receiveMethod.GetSystemDateTime(header, info.Value);
                    break;
                case OPCodeType.SetSystemDatetime:
                    //設定裝置系統時間封包(Set System Datetime)
                    m_receiveMethod.GetExecutionStatus(header, info.Value);
                    break;
                case OPCodeType.SetASVConfiguration:
                    //Set Auto Surveillance VLAN (ASV)
                    m_receiveMethod.GetExecutionStatus(header, info.Value);
                    break;
                case OPCodeType.GetASVConfiguration:
                    //Get Auto Surveillance VLAN (ASV)
                    m_receiveMethod.GetASV(header, info.Value);
                    break;
                case OPCodeType.SNMPConfiguration:
                    //Set SNMP Configuration
                    m_receiveMethod.GetExecutionStatus(header, info.Value);
                    break;
                case OPCodeType.GetSNMPConfiguration:
                    //Get SNMP Configuration
                    m_receiveMethod.GetSNMPConfiguration(header, info.Value);
                    break;
                case OPCodeType.GetDevicePortNumber:
                    //Get Device Port Number
                    m_receiveMethod.GetPortNumber(header, info.Value);
                    break;
                case OPCodeType.UserDefineMAC:
                    //Set User Define MAC
                    m_receiveMethod.GetExecutionStatus(header, info.Value);
                    break;
                case OPCodeType.GetUserDefineMAC:
                    m_receiveMethod.GetUserDefineMAC(header, info.Value);
                    break;
                case OPCodeType.GetDDPInformation:
                    m_receiveMethod.GetDDPInformation(header, info.Value);
                    break;
                case OPCodeType.SetIPV4Address:
                    m_receiveMethod.GetBasicReplyStatus(header, info.Value);
                    break;
                case OPCodeType.SetIPV6Address:
                    m_receiveMethod.GetBasicReplyStatus(header, info.Value);
                    break;
                case OPCodeType.SetDeviceInformation:
                    m_receiveMethod.GetBasicReplyStatus(header, info.Value);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 當有發送Command時，觸發此事件，將Command封包加到SendQueue中，等待SendDataThread進行發送
        /// </summary>
        /// <param name="packet"></param>
        public void SendData(byte[] packet, ushort sequence, IPAddress deviceip)
        {
            // Before Start, sendThread is null and the packet is neither recorded nor sent.
            if (sendThread != null)
            {
                //由於一些交換器的Discovery封包要getdevice資訊都會回為IPv6，造成Discovery後device都被歸於IPv6，故remote改成IPv4
                if (deviceip.AddressFamily == AddressFamily.InterNetwork)
                {
                    try
                    {
                        // The record is added before queuing, so a fast reply can already find its
                        // sequence. deviceip only chooses IPv4 broadcast or IPv6 multicast.
                        AddRecord(new RecordObj(sequence, new KeyValuePair<IPEndPoint, byte[]>(ddpRemote, packet)));
                        sendThread.Enqueue(new KeyValuePair<IPEndPoint, byte[]>(ddpRemote, packet));
                    }
                    catch (Exception ex)
                    {
                        ErrorLog.Write(ex);
                    }
                }
                else
                {
                    // Unlike the IPv4 branch, an exception here is not caught and reaches the
                    // caller.
                    AddRecord(new RecordObj(sequence, new KeyValuePair<IPEndPoint, byte[]>(ddpV6Remote, packet)));
                    sendThread.Enqueue(new KeyValuePair<IPEndPoint, byte[]>(ddpV6Remote, packet));
                }
            }
        }

        /// <summary>
        /// No record is kept, so discovery packets are sent once and never resent by CheckResponse.
        /// </summary>
        public void SendDiscoverData(byte[] packet)
        {
            if (sendThread != null)
            {
                sendThread.Enqueue(new KeyValuePair<IPEndPoint, byte[]>(ddpRemote, packet));
            }

        }
        /// <summary>
        /// SendDiscoverDataV6
        /// </summary>
        /// <param name="packet"></param>
        public void SendDiscoverDataV6(byte[] packet)
        {
            if (sendThread != null)
            {
                sendThread.Enqueue(new KeyValuePair<IPEndPoint, byte[]>(ddpV6Remote, packet));
            }
        }

        /// <summary>
        /// Stops pooled work first, then closes the sockets so that blocked receive loops throw and
        /// then see their stop flag.
        /// </summary>
        public void Stop()
        {
            ThreadManager.StopThreadList();

            if (receiveThreadList != null)
            {
                for (int i = receiveThreadList.Count - 1; i >= 0; i--)
                {
                    try
                    {
                        receiveThreadList[i].Client.Close();
                        receiveThreadList[i].Stop();
                    }
                    catch
                    {
                    }
                    receiveThreadList[i].Stop();
                }
            }

            if (multiReceiveThreadList != null)
            {
                for (int i = multiReceiveThreadList.Count - 1; i >= 0; i--)
                {
                    try
                    {
                        // The group is left before the socket closes, and each step is guarded on
                        // its own, so one failure does not stop the rest.
                        multiReceiveThreadList[i].Client.DropMulticastGroup(IPAddress.Parse(Contast.DDPIPV6MultiCastAddress));
                    }
                    catch
                    {
                    }
                    try
                    {
                        multiReceiveThreadList[i].Client.Close();
                    }
                    catch
                    {
                    }
                    multiReceiveThreadList[i].Stop();
                }
            }

            if (sendThread != null)
            {
                sendThread.Stop();
            }

            if (m_Timer != null)
            {
                // Disabling the timer first prevents further CheckResponse callbacks before it is
                // disposed.
                m_Timer.Change(-1, -1);
                m_Timer.Dispose();
                m_Timer = null;
            }
        }

        /// <summary>
        /// Stops everything and then closes every socket held by the send thread; these are the
        /// same sockets the receive threads used.
        /// </summary>
        public void Free()
        {
            Stop();
            
            //關閉Client
            if (sendThread != null)
            {
                try
                {
                    if (sendThread.ClientList != null)
                    {
                        for (int j = 0; j < sendThread.ClientList.Count; j++)
                        {
                            sendThread.ClientList[j].Close();
                        }
                    }
                    if (sendThread.ClientV6List != null)
                    {
                        for (int j = 0; j < sendThread.ClientV6List.Count; j++)
                        {
                            sendThread.ClientV6List[j].Close();
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Removes only the first record with the given sequence and reports whether one was found.
        /// </summary>
        private bool RemoveRecord(ushort sequence)
        {
            bool result = false;
            lock (recordlock)
            {
                RecordObj obj = sendRecord.FirstOrDefault(o => o.Sequence == sequence);
                if (obj != null)
                {
                    sendRecord.Remove(obj);
                    result = true;
                }
            }

            return result;

        }

        private void AddRecord(RecordObj obj)
        {
            lock (recordlock)
            {

                sendRecord.Add(obj);
            }
        }

        /// <summary>
        /// 檢查封包是否需要重送的Method
        /// </summary>
        /// <param name="state"></param>
        private void CheckResponse(object state)
        {

            // Walks backwards so that RemoveAt does not skip entries. Example for a record whose
            // ResendTimes starts at 0: on each expiry the packet is re-queued and DelayTime reset
            // to 10, giving a resend about every 10 seconds; ResendTimes goes 0 to 1 to 2, and on
            // the third expiry the packet is sent once more and the record is removed.
            lock (recordlock)
            {
                for (int i = sendRecord.Count - 1; i >= 0; i--)
                {
                    // Counts down once per timer tick; a value of 1 or less means the wait is
                    // over.
                    if (sendRecord[i].DelayTime > 1)
                    {
                        sendRecord[i].DelayTime--;
                    }
                    else
                    {
                        sendThread.Enqueue(sendRecord[i].sendData);
                        sendRecord[i].DelayTime = 10;
                        if (sendRecord[i].ResendTimes < 2)
                        {
                            sendRecord[i].ResendTimes++;
                        }
                        else
                        {
                            sendRecord.RemoveAt(i);
                        }
                    }
                }

            }

        }

    }

    /// <summary>
    /// Runs two threads per socket: one drains incoming datagrams into a queue, and the other
    /// dequeues them and raises ReceivedData.
    /// </summary>
    internal class ReceiveThreadClass
    {
        public UdpClient Client;
        /// <summary>
        /// 收封包的Thread
        /// </summary>
        private Thread ReceiveThread;
        /// <summary>
        /// 解封包的Thread
        /// </summary>
        private Thread analyzeThread;

        /// <summary>
        /// Raised on the analyze thread while receiverLocker is held, so handlers should return
        /// quickly.
        /// </summary>
        public event ReceiveDataEventHandler ReceivedData = null;

        private Queue<KeyValuePair<IPEndPoint, byte[]>> _receiveDataQueue;
        public Queue<KeyValuePair<IPEndPoint, byte[]>> ReceiveDataQueue
        {
            get { return _receiveDataQueue; }
            private set { _receiveDataQueue = value; }
        }

        /// <summary>
        /// Thread是否停止
        /// </summary>
        private bool isStop = false;

        private Object receiverLocker = new Object();

        /// <summary>
        /// 接收thread的建構式
        /// </summary>
        /// <param name="udp"></param>
        public ReceiveThreadClass(UdpClient udp)
        {
            Client = udp;
            ReceiveDataQueue = new Queue<KeyValuePair<IPEndPoint, byte[]>>();
        }

        /// <summary>
        /// Thread開始
        /// </summary>
        public void Start()
        {
            // Both threads loop until Stop sets isStop.
            ReceiveThread = new Thread(new ThreadStart(this.Receive));
            ReceiveThread.Start();

            analyzeThread = new Thread(new ThreadStart(this.StartAnalyze));
            analyzeThread.Name = "Analyze";
            analyzeThread.Start();
        }
        /// <summary>
        /// Thread停止
        /// </summary>           
        public void Stop()
        {
            // Only sets the flag; each loop ends after its current sleep or pass.
            isStop = true;
        }
        /// <summary>
        /// Thread讀取的Method
        /// </summary>
        private void Receive()
        {
            while (!isStop)
            {
                try
                {
                    // Drains every pending datagram before sleeping, so a burst is queued in one
                    // pass.
                    while (Client.Available > 0)
                    {
                        IPEndPoint remote = new IPEndPoint(IPAddress.Any, 0);
                        // remote is overwritten with the sender's address and port.
                        byte[] getData = Client.Receive(ref remote);
                        KeyValuePair<IPEndPoint, byte[]> data = new KeyValuePair<IPEndPoint, byte[]>(remote, getData);
                        //lock 步驟要一起做
                        lock(receiverLocker){
                            ReceiveDataQueue.Enqueue(data);
                        }
                    }
                    // Polls every 100 ms; exceptions, such as those after the socket is closed,
                    // are swallowed and the loop retries until stopped.
                    System.Threading.Thread.Sleep(100);
                }
                catch { }
            }
        }
        /// <summary>
        /// 當ReceiveDataQueue有東西時，就會透過Delegate去觸發DDPServer的receiveThread_ReceivedData這個Method
        /// </summary>
        private void StartAnalyze()
        {
            while (!isStop)
            {
                KeyValuePair<IPEndPoint, byte[]> info = new KeyValuePair<IPEndPoint, byte[]>();
                lock (receiverLocker)
                {
                    // At most one packet is handed on per 100 ms pass, so a backlog is drained at
                    // about ten packets per second.
                    if (ReceiveDataQueue.Count > 0)
                    {
                        info = ReceiveDataQueue.Dequeue();
                        if (ReceivedData != null)
                        {
                            ReceivedData(info);
                        }
                    }

                }
                Thread.Sleep(100);
            }
        }
    }

    /// <summary>
    /// Single sender thread that sends each queued packet through every socket of the destination's
    /// address family.
    /// </summary>
    public class SendThreadClass
    {
        public UdpClient Client;
        public UdpClient ClientV6;

        private Thread SendThread;

        private Queue<KeyValuePair<IPEndPoint, byte[]>> _sendDataQueue;
        public Queue<KeyValuePair<IPEndPoint, byte[]>> SendDataQueue
        {
            get { return _sendDataQueue; }
            private set { _sendDataQueue = value; }
        }

        //vista上，目前是用ipv6來送交換器discover封包，故必須把v6的client加入該list
        public List<UdpClient> ClientList = new List<UdpClient>();
        /// <summary>
        /// Sockets used for IPv6 destinations; the list constructor fills it with the link-local
        /// sockets.
        /// </summary>
        public List<UdpClient> ClientV6List = new List<UdpClient>();

        private bool isStop = false;

        //多張網卡連入負責送出discovery封包
        public SendThreadClass(List<UdpClient> udplist, List<UdpClient> udpv6list)
        {
            // The lists are used as passed, not copied.
            ClientList = udplist;
            ClientV6List = udpv6list;
            SendDataQueue = new Queue<KeyValuePair<IPEndPoint, byte[]>>();
        }

        public SendThreadClass(UdpClient udp, UdpClient udpv6)
        {
            Client = udp;
            ClientV6 = udpv6;
            SendDataQueue = new Queue<KeyValuePair<IPEndPoint, byte[]>>();
        }

        /// <summary>
        /// The given socket handles IPv4 sends; ClientV6List stays empty, so IPv6 packets go
        /// nowhere.
        /// </summary>
        public SendThreadClass(UdpClient udp)
        {
            Client = udp;
            ClientList.Add(udp);
            SendDataQueue = new Queue<KeyValuePair<IPEndPoint, byte[]>>();
        }

        /// <summary>
        /// Queues a packet under the lock that Send takes to dequeue: replies, timers and screens
        /// queue from several threads at once.
        /// </summary>
        public void Enqueue(KeyValuePair<IPEndPoint, byte[]> data)
        {
            lock (SendDataQueue)
            {
                SendDataQueue.Enqueue(data);
            }
        }

        private void Send()
        {

            while (!isStop)
            {
                // Only this thread dequeues, so a count read outside the lock cannot drop to zero
                // before Dequeue.
                while (SendDataQueue.Count > 0)
                {
                    KeyValuePair<IPEndPoint, byte[]> info;
                    lock (SendDataQueue)
                    {
                        info = SendDataQueue.Dequeue();
                    }

                    try
                    {
                        // Entries with a null endpoint or payload are skipped.
                        if (info.Key != null && info.Value != null)
                        {

                            // A broadcast goes out once per IPv4 socket, so a device on several
                            // adapters can receive it more than once; an exception from one socket
                            // ends the sends for that packet.
                            if (info.Key.AddressFamily == AddressFamily.InterNetworkV6)
                            {
                                foreach (UdpClient client in ClientV6List)
                                {
                                    client.Send(info.Value, info.Value.Length, info.Key);
                                }
                            }
                            else
                            {
                                foreach (UdpClient client in ClientList)
                                {
                                    client.Send(info.Value, info.Value.Length, info.Key);
                                }
                            }

                        }
                    }
                    catch { }
                }
                // Polls the queue every 100 ms when it is empty.
                System.Threading.Thread.Sleep(100);
            }
        }
        public void Start()
        {
            SendThread = new Thread(new ThreadStart(this.Send));
            SendThread.Start();
        }
        public void Stop()
        {
            isStop = true;
        }
    }
}
