/*
 * Creates and runs the network links that carry raw message frames to and from host systems. The
 * static factory reads the protocol and role from the configuration and builds one of five Comm
 * subclasses: a queue link over IBM MQ, a TCP client, a TCP server, a UDP multicast receiver, or a
 * UDP sender. Each subclass delivers incoming bytes through the inherited m_DataCallback and
 * signals a lost peer by passing an empty byte array to that same callback. Callers build the
 * object, call Connect to start receiving, call Send while it is open, then call Disconnect or
 * Dispose. The TCP classes can also set per-socket keep-alive timing through a 12-byte control
 * block.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using IBM.WMQ;
using GALVILOR.COMMON.Configuration;
using System.Text;
using System.Threading.Tasks;
using GALVILOR.COMMON;
using System.Runtime.InteropServices;
using GALVILOR.LOGGER;
using System.IO;
using Microsoft.VisualBasic;
using Constants = GALVILOR.COMMON.Constants;
using System.Linq;

namespace GALVILOR.NET
{
    /// <summary>
    /// Has only a private constructor, so it is used through its static members: GetComm picks the
    /// transport, and the keep-alive helpers build the control block that the TCP classes pass to
    /// the socket.
    /// </summary>
    class CommFactory
    {
        /// <summary>
        /// Holds the 12-byte keep-alive block as three 32-bit unsigned values: on/off at offset 0,
        /// idle time at offset 4 and probe interval at offset 8. Each value is written with
        /// BitConverter, so it is stored in the machine's byte order.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public struct TcpKeepAliveValues
        {
            [FieldOffset(0), MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            private byte[] _bytes;
            /// <summary>
            /// Creates the 12-byte array on first use, so a default-constructed struct can be
            /// filled through the setters without any setup.
            /// </summary>
            public byte[] Bytes
            {
                get
                {
                    if (_bytes == null)
                        _bytes = new byte[12];
                    return _bytes;
                }
            }
            /// <summary>
            /// Reads any nonzero first word as on. Convert.ToUInt32 on the setter writes 1 for true
            /// and 0 for false.
            /// </summary>
            public bool On_Off
            {
                get
                {
                    if (BitConverter.ToUInt32(Bytes, 0) == 0)
                        return false;
                    return true;
                }
                set
                {
                    Buffer.BlockCopy(BitConverter.GetBytes(Convert.ToUInt32(value)), 0, Bytes, 0, 4);
                }
            }
            /// <summary>
            /// Idle time before the first probe. It is in milliseconds, as the Windows
            /// tcp_keepalive structure behind IOControlCode.KeepAliveValues expects.
            /// </summary>
            public uint KeepAliveTime
            {
                get { return BitConverter.ToUInt32(Bytes, 4); }
                set
                {
                    Buffer.BlockCopy(BitConverter.GetBytes(value), 0, Bytes, 4, 4);
                }
            }
            /// <summary>
            /// Time between unanswered probes, in milliseconds, stored in bytes 8 to 11 of the
            /// block.
            /// </summary>
            public uint KeepAliveInterval
            {
                get { return BitConverter.ToUInt32(Bytes, 8); }
                set
                {
                    Buffer.BlockCopy(BitConverter.GetBytes(value), 0, Bytes, 8, 4);
                }
            }
        };
        /// <summary>
        /// Same 12-byte layout as TcpKeepAliveValues, but as an explicit overlay: the fixed byte
        /// buffer and the three uint fields share memory, so writing the fields fills Bytes
        /// directly.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        private unsafe struct TcpKeepAlive
        {
            [FieldOffset(0), MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public fixed byte Bytes[12];
            [FieldOffset(0)]
            public uint On_Off;
            [FieldOffset(4)]
            public uint KeepaLiveTime;
            [FieldOffset(8)]
            public uint KeepaLiveInterval;
        };
        private CommFactory()
        {

        }
        /// <summary>
        /// Applies keep-alive settings to an existing socket. It fills the overlay struct and
        /// copies its fixed buffer into a managed array for IOControl, then returns IOControl's
        /// result. IOControl throws if the socket rejects the call.
        /// </summary>
        public static unsafe int SetKeepAliveValues(Socket Socket,bool On_Off, uint KeepaLiveTime, uint KeepaLiveInterval)
        {
            int retVal = -1;
            TcpKeepAlive Tcp_KeepAlive = new TcpKeepAlive();
            Tcp_KeepAlive.On_Off = Convert.ToUInt32(On_Off);
            Tcp_KeepAlive.KeepaLiveTime = KeepaLiveTime;
            Tcp_KeepAlive.KeepaLiveInterval = KeepaLiveInterval;
            unsafe
            {
                // A fixed buffer cannot be handed to IOControl as a byte[], so the 12 bytes are
                // copied one by one into a managed array.
                byte[] keepAliveBytes= new byte[12];
                for(int i=0; i<12;i++)
                {
                    keepAliveBytes[i] = (Tcp_KeepAlive.Bytes[i]);
                }
                retVal=(Socket.IOControl(IOControlCode.KeepAliveValues,keepAliveBytes,null));
            }
            return retVal;
        }
        /// <summary>
        /// Chooses the transport from PROTOCOL_IDNT. The match is exact and case-sensitive: "MSMQ"
        /// and any unlisted value return null. For TCP and UDP, a COMM_TYPE of "CLIENT" (in any
        /// case) gives the client class and any other value gives the server class. The heartbeat
        /// handler only reaches the TCP client.
        /// </summary>
        public static Comm GetComm(ConfigNetComm Config, IDefragmentManager defragmentManager,IHearbeatManager heartbeatHandler=null)
        {
            Comm comm = null;

            switch (Config.PROTOCOL_IDNT)
            {
                case "MSMQ":
                    break;
                case "TCP":
                    // ToUpper makes the role check case-insensitive, so "client" and "Client" both
                    // select Tcp. A null COMM_TYPE throws here.
                    if (Config.COMM_TYPE.ToUpper() == "CLIENT")
                        comm = new Tcp(Config, defragmentManager,heartbeatHandler);
                    else
                        comm = new TcpServer(Config, defragmentManager);
                    break;
                case "IBMMQ":
                    comm = new IBMMQ(Config, defragmentManager);
                    break;
                case "UDP":
                    if (Config.COMM_TYPE.ToUpper() == "CLIENT")
                        comm = new Udp(Config, defragmentManager);
                    else
                        comm = new UdpServer(Config, defragmentManager);
                    break;

            }
            return comm;
        }
        

        private static AddressFamily GetAddressFamily(String ServerIP)
        {
            // IPAddress.Parse accepts only literal addresses and throws FormatException for a host
            // name. An IPv6 literal yields InterNetworkV6, so the listening socket is created in
            // the matching family.
            return IPAddress.Parse(ServerIP).AddressFamily;
        }
       #region IBM_MQ_COMM
        /// <summary>
        /// Queue transport. Connect opens a sender queue and a receiver queue on one queue manager
        /// and starts a background polling loop. Each received message is turned into one byte
        /// frame for m_DataCallback, and the two Send overloads build MQ messages from either a
        /// list or the same frame layout.
        /// </summary>
        class IBMMQ : Comm
        {
            private MQQueueManager m_queueManager;
            private MQQueue m_ReceiverQueue;
            private MQQueue m_SenderQueue;
            private MQQueue m_NMSenderQueue;
            private MQMessage m_queueMessage;
            private MQPutMessageOptions m_queuePutMessageOptions;
            private MQGetMessageOptions m_queueGetMessageOptions;
            /// <summary>
            /// Each IBMMQ instance keeps its own queue names and sleep time, so links built from
            /// different configurations connect to and poll their own queues.
            /// </summary>
            private String senderQueueName;
            public String nmSenderQueueName;
            private String receiverQueueName;
            private String queueManagerName;
            private String threadSleep;
            private String serverConnectionChannelName;
            private String transportType;
            private String connectionName;
            private String MQFMT_Type;
            private String message;
            private static object SyncObj = new object();
            Thread th;
            /// <summary>
            /// Controls the polling loop in DataReceived. It is set true in Connect just before the
            /// loop starts, and set false by Disconnect or when a broken connection is detected,
            /// which ends the loop.
            /// </summary>
            private bool _isConnected;
            /// <summary>
            /// Passes null to the base as the defragment manager, whatever the caller supplies. Any
            /// exception in the body, including a failed cast to ConfigNetCommIBMMQ, is caught, and
            /// the fields keep their earlier values.
            /// </summary>
            public IBMMQ(IConfig _objconfig, IDefragmentManager defragment = null) : base(_objconfig, null)
            {
                try
                {
                    ConfigNetCommIBMMQ mqConfig = (ConfigNetCommIBMMQ)_objconfig;
                    threadSleep = mqConfig.THREAD_SLEEP;
                    queueManagerName = mqConfig.MQ_MANAGER_NAME;
                    senderQueueName = mqConfig.REMOTE_SENDER_QUEUE;
                    nmSenderQueueName = mqConfig.NMON_REMOTE_SENDER_QUEUE;
                    receiverQueueName = mqConfig.LOCAL_RECEIVER_QUEUE;
                    // Builds the MQ connection name in host(port) form from SERVER_IP and
                    // SERVER_PORT.
                    connectionName = mqConfig.SERVER_IP + "(" + mqConfig.SERVER_PORT + ")";
                    transportType = mqConfig.PROTOCOL_IDNT;
                    serverConnectionChannelName = mqConfig.SERVER_CONNECTION_CHANNEL;
                    MQFMT_Type = mqConfig.MQ_FMTType;
                }
                catch (Exception ex)
                {
                }
            }
            /// <summary>
            /// Connects to the queue manager over the configured channel, opens the three queues,
            /// prepares the put and get options, then starts DataReceived on a pool thread. Any
            /// exception returns false. In that case the loop has not started, and fields assigned
            /// before the failure stay set.
            /// </summary>
            public override bool Connect()
            {
                    try
                    {
                        m_queueManager = new MQQueueManager(queueManagerName, serverConnectionChannelName, connectionName);
                       
                        // MQOO_SET_IDENTITY_CONTEXT is required so that puts with
                        // MQPMO_SET_IDENTITY_CONTEXT may carry the ApplicationIdData that both
                        // Send overloads fill in.
                        m_SenderQueue = m_queueManager.AccessQueue(senderQueueName, MQC.MQOO_FAIL_IF_QUIESCING + MQC.MQOO_SET_IDENTITY_CONTEXT + MQC.MQOO_OUTPUT);
                        m_NMSenderQueue = m_queueManager.AccessQueue(nmSenderQueueName, MQC.MQOO_FAIL_IF_QUIESCING + MQC.MQOO_SET_IDENTITY_CONTEXT + MQC.MQOO_OUTPUT);
                        // MQOO_INQUIRE lets the loop and ClearReceiverQueue read CurrentDepth.
                        // Without it, reading the depth fails.
                        m_ReceiverQueue = m_queueManager.AccessQueue(receiverQueueName, MQC.MQOO_INPUT_AS_Q_DEF + MQC.MQOO_INQUIRE + MQC.MQOO_FAIL_IF_QUIESCING);
                        m_queuePutMessageOptions = new MQPutMessageOptions();
                        m_queuePutMessageOptions.Options = MQC.MQPMO_FAIL_IF_QUIESCING + MQC.MQPMO_SET_IDENTITY_CONTEXT;
                        m_queueGetMessageOptions = new MQGetMessageOptions();
                        m_queueGetMessageOptions.WaitInterval = 5000;
                        // MQGMO_CONVERT asks the queue manager to convert message data to the
                        // receiver's character set, so ReadString decodes the text consistently.
                        m_queueGetMessageOptions.Options = MQC.MQGMO_CONVERT + MQC.MQGMO_FAIL_IF_QUIESCING;
                    // With no match options, Get takes the next available message regardless of
                    // its message or correlation id.
                    m_queueGetMessageOptions.MatchOptions = MQC.MQMO_NONE;
                    // The flag must be set before the task starts, because DataReceived exits at
                    // once when it reads false.
                    _isConnected = true;
                    Task.Run(() => { DataReceived(); });
                    }
                    catch (MQException mqEx)
                    {
                        return false;
                    }
                    catch (Exception ignore)
                    {
                        return false;
                    }
                    return true;
            }
            /// <summary>
            /// Ends the polling loop in DataReceived first.
            /// Closes both queues and disconnects only while the manager reports it is connected,
            /// and always returns true. It throws if Connect never created the queue manager.
            /// </summary>
            public override bool Disconnect()
            {
                _isConnected = false;
                if (m_queueManager.IsConnected)
                {
                    m_SenderQueue.Close();
                    m_ReceiverQueue.Close();
                    m_queueManager.Disconnect();
                }
                return true;
            }
            /// <summary>
            /// Expects a list of at least three items: message text, reply-to queue name and
            /// reply-to queue manager name. Characters 7 to 12 of the reply-to queue name choose
            /// the target queue and the ApplicationIdData. It returns false when the queue manager
            /// is not connected, the sender queue is not open or any error occurs.
            /// </summary>
            public override bool Send(ArrayList Msg)
            {
                string val = null;
                try
                {
                    if (m_queueManager.IsConnected)
                    {
                        if (m_SenderQueue !=null && m_SenderQueue.IsOpen)
                        {
                            m_queueMessage = new MQMessage();
                            m_queueMessage.WriteString(Msg[0].ToString());
                            m_queueMessage.Format = "MQSTR   ";
                            m_queueMessage.ReplyToQueueName = Msg[1].ToString();
                            m_queueMessage.ReplyToQueueManagerName = Msg[2].ToString();
                            // Substring throws when the reply-to name is shorter than 13
                            // characters. The general catch then turns that into false.
                            val = Msg[1].ToString().Substring(7, 6);
                            if (Msg[1].ToString().Substring(7, 6) == "N50150")
                            {
                                // A 14-character timestamp (yyyyMMddHHmmss) plus 18 spaces gives
                                // exactly 32 characters, the width of the MQ application identity
                                // field.
                                m_queueMessage.ApplicationIdData = System.DateTime.Now.ToString("yyyyMMddHHmmss")+ Strings.Space(18);
                                m_NMSenderQueue.Put(m_queueMessage, m_queuePutMessageOptions);
                            }
                            else
                            {
                                if (val == "N10211")
                                {
                                    // For this code the identity field is sent as 32 spaces rather
                                    // than a timestamp.
                                    m_queueMessage.ApplicationIdData = Strings.Space(32);
                                }
                                else
                                {
                                    m_queueMessage.ApplicationIdData = System.DateTime.Now.ToString("yyyyMMddHHmmss") + Strings.Space(18);
                                }
                                m_SenderQueue.Put(m_queueMessage, m_queuePutMessageOptions);
                            }
                            
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (MQException mqEx)
                {
                    // Only a message equal to "MQRC_CONNECTION_BROKEN" is treated as a lost link.
                    // In that case the loop flag is cleared, the error is logged, and the
                    // empty-array disconnect signal is sent. Other MQ errors just return false.
                    if (mqEx.Message == "MQRC_CONNECTION_BROKEN")
                    {
                        m_ReceiverQueue.ClearErrorCodes();
                        GALVILOR.LOGGER.LogWriter.GetInstance().writeToExceptionLog(mqEx, "Send");
                        _isConnected = false;
                        // An empty array is the disconnect signal that every transport in this
                        // class family sends through m_DataCallback.
                        this.m_DataCallback(new byte[0]);
                    }
                    return false;
                }
                catch (Exception ignore)
                {
                    return false;
                }
                // Reached only after a put.
                return true;
            }
            /// <summary>
            /// Reads a frame laid out as bytes 0-47 reply-to queue name, 48-95 reply-to queue
            /// manager name, 96-127 application identity data, and 128 onward message text, all
            /// ASCII. For example, a 200-byte frame yields a 72-byte message body. A frame shorter
            /// than 128 bytes makes GetString throw, which returns false.
            /// </summary>
            public override bool Send(byte[] Msg)
            {
                try
                {
                    if (m_queueManager.IsConnected)
                    {
                        if (m_SenderQueue.IsOpen)
                        {
                            m_queueMessage = new MQMessage();
                            m_queueMessage.WriteString(Encoding.ASCII.GetString(Msg, 128, Msg.Length - 128));
                            m_queueMessage.Format = "MQSTR   ";
                            m_queueMessage.ReplyToQueueName = Encoding.ASCII.GetString(Msg, 0, 48);
                            m_queueMessage.ReplyToQueueManagerName = Encoding.ASCII.GetString(Msg, 48, 48);
                            m_queueMessage.ApplicationIdData = Encoding.ASCII.GetString(Msg, 96, 32);

                            m_SenderQueue.Put(m_queueMessage, m_queuePutMessageOptions);
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (MQException mqEx)
                {
                    if (mqEx.Message == "MQRC_CONNECTION_BROKEN")
                    {
                        m_ReceiverQueue.ClearErrorCodes();
                        GALVILOR.LOGGER.LogWriter.GetInstance().writeToExceptionLog(mqEx, "Send");
                        _isConnected = false;
                        this.m_DataCallback(new byte[0]);
                    }
                    return false;
                }
                catch (Exception ignore)
                {
                    return false;
                }
                return true;
            }
            public override bool Send(byte[] Msg, short ClientId)
            {
                throw new NotImplementedException();
            }
            /// <summary>
            /// Discards every message waiting on the receiver queue by getting each one and
            /// dropping it, until the reported depth is zero. All errors, both per message and
            /// overall, are ignored.
            /// </summary>
            public override void ClearReceiverQueue()
            {
                try
                {
                    // The queue is only read when its last call did not fail.
                    if ((m_ReceiverQueue.IsOpen) && (m_ReceiverQueue.CompletionCode != MQC.MQCC_FAILED))
                    {
                        if (m_ReceiverQueue.CurrentDepth > 0)
                        {
                            while (m_ReceiverQueue.CurrentDepth > 0)
                            {
                                try
                                {
                                    m_queueMessage = new MQMessage();
                                    m_queueMessage.Format = "MQSTR   ";
                                    m_ReceiverQueue.Get(m_queueMessage, m_queueGetMessageOptions);
                                    m_queueMessage = null;
                                }
                                catch(Exception ex)
                                {

                                }
                            }            
                        }
                        
                    }        
                }
                catch (Exception ex)
                {

                }
            }
            /// <summary>
            /// Polling loop run on a pool thread by Connect, and it keeps running while
            /// _isConnected is true. When the queue has messages, it waits threadSleep
            /// milliseconds, takes one message, and forwards reply-to queue name, reply-to manager
            /// name, identity data and body as one ASCII array. With an empty queue it loops
            /// straight back to the depth check.
            /// </summary>
            void DataReceived()
            {
                try
                {
                    while (_isConnected)
                    {
                        try
                        {
                            if ((m_ReceiverQueue.IsOpen) && (m_ReceiverQueue.CompletionCode != MQC.MQCC_FAILED))
                            {
                                if (m_ReceiverQueue.CurrentDepth > 0)
                                {
                                    try
                                    {
                                        // threadSleep is configuration text. Convert.ToInt32
                                        // throws on non-numeric text, and the inner catch then
                                        // absorbs that error on every pass.
                                        System.Threading.Thread.Sleep(Convert.ToInt32(threadSleep));
                                        // A message of its own, not the field that Send fills on
                                        // the caller's thread meanwhile.
                                        MQMessage queueMessage = new MQMessage();
                                        queueMessage.Format = "MQSTR   ";
                                        m_ReceiverQueue.Get(queueMessage, m_queueGetMessageOptions);
                                        int msglength = queueMessage.MessageLength;
                                        string body = queueMessage.ReadString(msglength);
                                        Byte[] frame = new Byte[128 + msglength];
                                        // Joins the three header fields and the body in the same
                                        // order that Send(byte[]) reads them, so a received frame
                                        // can go back out through that overload.
                                        message = queueMessage.ReplyToQueueName.ToString() ;
                                        message= message +queueMessage.ReplyToQueueManagerName.ToString();
                                        message = message+ queueMessage.ApplicationIdData.ToString();
                                        message = message + body;
                                        // GetBytes returns a new array sized to the joined text,
                                        // replacing the one allocated above.
                                        frame = Encoding.ASCII.GetBytes(message);
                                        this.m_DataCallback(frame);
                                    }
                                    catch (Exception mqEx)
                                    {
                                        // Whether or not no message was available, the receiver's
                                        // error codes are cleared so the next check of
                                        // CompletionCode starts fresh.
                                        if (mqEx.Message == "MQRC_NO_MSG_AVAILABLE")
                                        {
                                            m_ReceiverQueue.ClearErrorCodes();
                                        }
                                        else
                                        {
                                            m_ReceiverQueue.ClearErrorCodes();
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // A failed completion code keeps the read branch closed. Clearing
                                // it lets the next pass try the queue again.
                                if(m_ReceiverQueue.CompletionCode == MQC.MQCC_FAILED)
                                {
                                    m_ReceiverQueue.ClearErrorCodes();
                                }

                            }
                        }
                        catch (Exception ex)
                        {
                            // A broken connection ends the loop and sends the empty-array
                            // disconnect signal. Any other error is ignored, and the loop
                            // continues.
                            if (ex.Message == "MQRC_CONNECTION_BROKEN")
                            {
                                _isConnected = false;
                                m_ReceiverQueue.ClearErrorCodes();                                
                                this.m_DataCallback(new byte[0]);
                            }
                        }
                    }
                }
                catch (Exception e)
                {

                }
            }
        }
        #endregion
        #region tcpServerCOMM
        /// <summary>
        /// TCP listener for many clients. Each accepted socket first sends a login message, which
        /// may be checked through m_RegCallback and decides the client's key. After that, the
        /// socket's data flows into m_DataCallback. Sends can go to every client or to one client
        /// by key.
        /// </summary>
        class TcpServer : Comm
        {
            private LogWriter _logger;
            private Socket m_socket;
            private IPEndPoint m_LocalEP;
            private SocketAsyncEventArgs m_saeaAccept;
            /// <summary>
            /// Maps a client key to its socket wrapper. The key is the id returned by
            /// m_RegCallback, or the socket's hash code when no callback is set. The asynchronous
            /// receive handlers and the send methods all use this dictionary from their own
            /// threads, so it is a concurrent one.
            /// </summary>
            private IDictionary<int, TCPClient> m_ConnectedClients;
            internal override int ClientCount()
            {
                return m_ConnectedClients.Count;
            }
            /// <summary>
            /// Creates the listening socket in the family of SERVER_IP, optionally with keep-alive
            /// timing, and prepares one reusable accept operation. Binding and listening wait for
            /// Connect.
            /// </summary>
            public TcpServer(IConfig Config,IDefragmentManager defragmentManager):base(Config, defragmentManager)
            {
                ConfigNetCommTCP _netConfig;
                _netConfig = (ConfigNetCommTCP)Config;
                _logger = LogWriter.GetInstance();
                try
                {
                    
                    m_socket = new Socket(GetAddressFamily(_netConfig.SERVER_IP), SocketType.Stream, ProtocolType.Tcp);
                    if(_netConfig.IsKeepAliveOn)
                    {
                        m_socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
                        TcpKeepAliveValues keepAlive = new TcpKeepAliveValues();
                        keepAlive.On_Off = true;
                        keepAlive.KeepAliveInterval = _netConfig.KeepAliveInterval;
                        keepAlive.KeepAliveTime = _netConfig.KeepAliveTime;
                        // Sends the 12-byte block built above, applying the configured idle time
                        // and probe interval to this socket.
                        m_socket.IOControl(IOControlCode.KeepAliveValues, keepAlive.Bytes, null);
                    }
                    
                    m_LocalEP = new IPEndPoint(IPAddress.Parse(_netConfig.SERVER_IP), _netConfig.SERVER_PORT);
                    m_ConnectedClients = new ConcurrentDictionary<int, TCPClient>();
                    m_saeaAccept = new SocketAsyncEventArgs();
                    // The same SocketAsyncEventArgs is reused for every accept. StartAccept clears
                    // its AcceptSocket before each reuse.
                    m_saeaAccept.Completed += OnClientConnect;

                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            /// <summary>
            /// Runs when an accept completes. It starts a receive of up to 2048 bytes on the new
            /// socket for the login message, then arms the next accept. The socket travels in
            /// UserToken so the login handler can find it.
            /// </summary>
            private void OnClientConnect(Object sender, SocketAsyncEventArgs e)
            {
                try
                {
                    Socket ClientSoc = e.AcceptSocket;
                    SocketAsyncEventArgs SocketAARecv = new SocketAsyncEventArgs();
                    Byte[] buffer = new Byte[2048];
                    SocketAARecv.SetBuffer(buffer, 0, buffer.Length);
                    SocketAARecv.Completed += LoginReceived;
                    SocketAARecv.UserToken = ClientSoc;
                    // False means the receive completed at once and no Completed event follows.
                    if (!ClientSoc.ReceiveAsync(SocketAARecv))
                        LoginReceived(ClientSoc, SocketAARecv);
                    // Arming the next accept only after this client is set up keeps a single
                    // accept pending at a time.
                    StartAccept();
                }
                catch (Exception ex)
                {
                    _logger.writeToExceptionLog(ex, "OnClientConnect");
                }
            }
            /// <summary>
            /// AcceptSocket must be null before the args object is reused, or AcceptAsync would try
            /// to accept into the previous socket.
            /// </summary>
            private void StartAccept()
            {
                m_saeaAccept.AcceptSocket = null;
                if (!m_socket.AcceptAsync(m_saeaAccept))
                    OnClientConnect(m_socket, m_saeaAccept);
            }
            #region SFS

            /// <summary>
            /// Handles a client's first message. With a registration callback, the login bytes are
            /// passed to it. A positive id registers the client under that id, and zero or negative
            /// closes the socket. Without a callback, the socket's hash code is the key. Registered
            /// clients get a data receive loop, and the login bytes are also forwarded to
            /// m_DataCallback.
            /// </summary>
            private void LoginReceived(Object sender, SocketAsyncEventArgs e)
            {
                try
                {

                    // A zero-byte login means the peer closed before sending anything. No key is
                    // added and no further receive is started.
                    if(e.BytesTransferred>0)
                    {
                        Socket ClientSoc = e.UserToken as Socket;
                        if(m_RegCallback!=null)
                        {
                            Int16 ClientId = m_RegCallback(e.Buffer.Take(e.BytesTransferred).ToArray());
                            // Add throws on a repeated id. The exception is logged, and
                            // that client gets no receive loop.
                            if (ClientId > 0)
                                m_ConnectedClients.Add(ClientId, new TCPClient(ClientSoc));
                            else
                            {
                                ClientSoc.Close();
                                return;
                            }

                        }
                        else
                            m_ConnectedClients.Add(ClientSoc.GetHashCode(), new TCPClient(ClientSoc));
                        // A fresh args object and buffer are used for the data phase, so later
                        // completions go to DataReceived instead of this login handler.
                        SocketAsyncEventArgs SocketAARecv = new SocketAsyncEventArgs();
                        Byte[] buffer = new Byte[2048];
                        SocketAARecv.SetBuffer(buffer, 0, buffer.Length);
                        SocketAARecv.Completed += DataReceived;
                        SocketAARecv.UserToken = ClientSoc;
                        if (!ClientSoc.ReceiveAsync(SocketAARecv))
                            DataReceived(ClientSoc, SocketAARecv);
                        // ToArray copies the received bytes, so the callback keeps its own data
                        // whatever later happens to the login buffer.
                        m_DataCallback(e.Buffer.Take(e.BytesTransferred).ToArray());
                    }
                }


                catch (Exception ex)
                {
                    _logger.writeToExceptionLog(ex, "LoginReceived");
                }
            }
            /// <summary>
            /// Data phase for one client. Received bytes are copied and forwarded, then the same
            /// args object is reused for the next receive. A zero-byte completion means the peer
            /// closed. The handler removes the entry whose socket hash code matches and sends the
            /// empty-array disconnect signal.
            /// </summary>
            private void DataReceived(Object sender,SocketAsyncEventArgs e)
            {
                try
                {
                    Socket ClientSoc = e.UserToken as Socket;
                    if (e.BytesTransferred > 0)
                    {
                        m_DataCallback(e.Buffer.Take(e.BytesTransferred).ToArray());
                        // The copy taken above happens before this call, because the next receive
                        // writes into the same buffer.
                        if (!ClientSoc.ReceiveAsync(e))
                            DataReceived(ClientSoc, e);
                    }
                    else
                    {
                        // First throws when no entry matches, for example after Disconnect has
                        // cleared the dictionary. The exception is logged and no disconnect signal
                        // is sent.
                        m_ConnectedClients.Remove(m_ConnectedClients.Where(c => c.Value.GetSocketHashCode() == ClientSoc.GetHashCode()).First().Key);
                        
                        m_DataCallback(new byte[0]);
                    }
                }
                catch (Exception ex)
                {
                    _logger.writeToExceptionLog(ex, "DataReceived");

                }
            }
            #endregion
            /// <summary>
            /// Binds to SERVER_IP:SERVER_PORT, listens with a backlog of 10 pending connections,
            /// and issues the first accept. Errors are rethrown to the caller.
            /// </summary>
            public override bool Connect()
            {
                try
                {
                    m_socket.Bind(m_LocalEP);
                    m_socket.Listen(10);
                    StartAccept();
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                return true;
            }
            /// <summary>
            /// Closes the listener and every client socket, empties the client map, cancels the
            /// shared exit token, then calls the base Disconnect.
            /// </summary>
            public override bool Disconnect()
            {
                try
                {
                    m_socket.Close();
                    foreach (TCPClient Client in m_ConnectedClients.Values)
                        Client.Close();
                    m_ConnectedClients.Clear();
                    this.m_ExitTokenSrc.Cancel();
                    base.Disconnect();
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                return true;
            }
            /// <summary>
            /// Sends the same bytes to every registered client in parallel. A failure on one client
            /// is logged inside the private Send and does not stop the others.
            /// </summary>
            public override bool Send(byte[] Msg)
            {
                try
                {
                    Parallel.ForEach(m_ConnectedClients, KeyValue => { Send(KeyValue.Value, Msg); });
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                return true;
            }
            /// <summary>
            /// Per-client send. Exceptions are logged and not rethrown, so a broadcast always
            /// returns true.
            /// </summary>
            private void Send(TCPClient ClientSoc,byte[] Msg)
            {
                try
                {
                    
                    
                    ClientSoc.Send(Msg);
                }
                catch (Exception ex)
                {
                    _logger.writeToExceptionLog(ex, "Send");
                }
            }
            /// <summary>
            /// Sends to one client by key. It returns false when the key is unknown, true after the
            /// send, and throws when the send fails.
            /// </summary>
            public override bool Send(byte[] Msg, Int16 ClientId)
            {
                TCPClient ClientSoc = null;

                try
                {
                    if (m_ConnectedClients.ContainsKey(ClientId))
                    {
                        // Locking the client's wrapper object stops two concurrent sends to the
                        // same client from mixing their bytes. Sends to different clients do not
                        // block each other.
                        lock (ClientSoc = m_ConnectedClients[ClientId])
                        {
                            ClientSoc.Send(Msg);
                        }
                        return true;
                    }
                    else
                        return false;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            /// <summary>
            /// Runs the base cleanup first, then closes every client socket in parallel, then the
            /// listener.
            /// </summary>
            public override void Dispose()
            {
                try
                {
                    base.Dispose();
                    Parallel.ForEach(m_ConnectedClients.ToList(), KeyValue => { KeyValue.Value.Close(); });
                    if (m_socket != null)
                        m_socket.Close();
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            public override bool Send(ArrayList Msg)
            {
                throw new NotImplementedException();
            }
            /// <summary>
            /// Thin wrapper over one accepted client socket, used to send to and close it.
            /// </summary>
            class TCPClient
            {
                private Socket ClientSocket;
                private SocketAsyncEventArgs saea;

                public TCPClient(Socket Sock)
                {
                    ClientSocket = Sock;
                }
                public void Send(byte[] buffer)
                {
                    ClientSocket.Send(buffer);
                }
                public void Close()
                {
                    ClientSocket.Close();
                }
                /// <summary>
                /// DataReceived uses this to find which dictionary entry belongs to a closed
                /// socket.
                /// </summary>
                public int GetSocketHashCode()
                {
                    return ClientSocket.GetHashCode();
                }

            }
        }
        #endregion

        /// <summary>
        /// UDP multicast receiver. It joins the group on LOCAL_IP and forwards only datagrams whose
        /// sender address equals MULTICAST_SOURCE_IP. Sending is not supported.
        /// </summary>
        class Udp : Comm
        {
            private Socket m_socket;
            private IPEndPoint m_EP;
            private SocketAsyncEventArgs m_SEAA;
            public Udp(IConfig Config, IDefragmentManager defragmentManager) : base(Config, defragmentManager)
            {

                ConfigNetCommUDP _netConfig;
                _netConfig = (ConfigNetCommUDP)Config;
                m_socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                // ReuseAddress must be set before Bind so that other sockets can bind the same
                // multicast port.
                m_socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                // Bound to any address: Linux delivers group datagrams only to sockets bound to
                // the group or to any address. The group is joined on LOCAL_IP below.
                IPEndPoint m_LocalEP = new IPEndPoint(IPAddress.Any, Convert.ToInt32(_netConfig.MULTICAST_PORT));
                m_socket.Bind(m_LocalEP);
                // Multicast time-to-live of 32 hops, which only affects datagrams this socket
                // sends.
                m_socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, 32);
                m_socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, true);
                // The receive buffer and the per-datagram read buffer are both MAX_MESSAGE_BYTES.
                // A datagram longer than the read buffer does not fit in one receive.
                m_socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, _netConfig.MAX_MESSAGE_BYTES);
                // Joins MULTICAST_IP on the interface at LOCAL_IP. Membership is tied to that
                // interface.
                m_socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, new MulticastOption(IPAddress.Parse(_netConfig.MULTICAST_IP), IPAddress.Parse(_netConfig.LOCAL_IP)));
                // Holds the expected sender address used for filtering. The port is set too, but
                // DataReceived compares only the address.
                m_EP = new IPEndPoint(IPAddress.Parse(_netConfig.MULTICAST_SOURCE_IP), Convert.ToInt32(_netConfig.MULTICAST_PORT));
                m_SEAA = new SocketAsyncEventArgs();
            
                Byte[] recvBuffer = new Byte[_netConfig.MAX_MESSAGE_BYTES];
                m_SEAA.SetBuffer(recvBuffer, 0, recvBuffer.Length);
                m_SEAA.RemoteEndPoint = m_EP;
                m_SEAA.Completed += DataReceived;
            }
            /// <summary>
            /// Forwards a copy of the datagram when its sender address matches m_EP, then reuses
            /// the same args for the next ReceiveFromAsync. Errors end receiving silently, because
            /// no new receive is started.
            /// </summary>
            private void DataReceived(Object sender, SocketAsyncEventArgs e)
            {
                try
                {
                    if (((IPEndPoint)e.RemoteEndPoint).Address.ToString() == m_EP.Address.ToString())
                    {
                        m_DataCallback(e.Buffer.Take(e.BytesTransferred).ToArray());
                    }
                    // False means the receive completed at once and no Completed event follows.
                    if (!m_socket.ReceiveFromAsync(m_SEAA))
                        DataReceived(m_socket, m_SEAA);
                }
                catch (Exception ex)
                {

                }
            }
            /// <summary>
            /// Starts the first asynchronous receive. Each completion then arms the next one from
            /// DataReceived.
            /// </summary>
            public override bool Connect()
            {
                try
                {
                    if (!m_socket.ReceiveFromAsync(m_SEAA))
                        DataReceived(m_socket, m_SEAA);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
                
                return true;
            }
            public override bool Send(byte[] Msg, Int16 ClientId)
            {
                throw new NotImplementedException();
            }
            public override bool Send(ArrayList Msg)
            {
                throw new NotImplementedException();
            }
            public override bool Send(byte[] Msg)
            {
                throw new NotImplementedException();
            }
        }
        /// <summary>
        /// UDP sender. The socket is connected to MULTICAST_IP:MULTICAST_PORT in the constructor,
        /// so Send needs no endpoint and each call goes out as one datagram to that address.
        /// </summary>
        private class UdpServer : Comm
        {
            private Socket m_socket;
            private SocketAsyncEventArgs m_SEAA;
            public UdpServer(IConfig Config, IDefragmentManager defragmentManager) : base(Config, defragmentManager)
            {
                ConfigNetCommUDP _netConfig;
                _netConfig = (ConfigNetCommUDP)Config;
                m_socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                m_socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                IPAddress Addr = IPAddress.Parse(_netConfig.MULTICAST_IP);
                IPEndPoint ep = new IPEndPoint(Addr, Convert.ToInt32(_netConfig.MULTICAST_PORT));
                // Set before Connect: Linux refuses to connect to a broadcast address without it.
                m_socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, true);
                // Connecting a UDP socket only sets its default destination and filters incoming
                // datagrams to that peer. No handshake takes place.
                m_socket.Connect(ep);
                m_socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, 32);
                m_socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, 2048);
                // Group membership is added only when UDPMODE, upper-cased, equals the name of
                // Constants.DGRAMMode.UNICAST.
                if(_netConfig.UDPMODE.ToUpper()==Constants.DGRAMMode.UNICAST.ToString())
                m_socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, new MulticastOption(IPAddress.Parse(_netConfig.MULTICAST_IP), IPAddress.Parse(_netConfig.LOCAL_IP)));
                m_SEAA = new SocketAsyncEventArgs();
                Byte[] recvBuffer = new Byte[2048];
                m_SEAA.SetBuffer(recvBuffer, 0, recvBuffer.Length);
                m_SEAA.RemoteEndPoint = new IPEndPoint(IPAddress.Parse(_netConfig.MULTICAST_SOURCE_IP), Convert.ToInt32(_netConfig.MULTICAST_PORT));
                m_SEAA.Completed += DataReceived;
            }
            /// <summary>
            /// Forwards a copy of each received datagram and reuses the same args for the next
            /// receive.
            /// </summary>
            private void DataReceived(Object sender, SocketAsyncEventArgs e)
            {
                try
                {
                    m_DataCallback(e.Buffer.Take(e.BytesTransferred).ToArray());
                    m_socket.ReceiveFromAsync(m_SEAA);
                }
                catch (Exception ex)
                {

                }
            }
            public override bool Connect()
            {
                return true;
            }
            public override bool Send(byte[] Msg, Int16 ClientId)
            {
                throw new NotImplementedException("Method Send to specific client is not implemented for UDP server");
            }
            /// <summary>
            /// Sends the whole array as one datagram to the connected address. It does nothing when
            /// the socket is null, and it rethrows socket errors.
            /// </summary>
            public override bool Send(byte[] Msg)
            {
                try
                {
                    if (m_socket != null)
                        m_socket.Send(Msg);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
                
                return true;
            }
            public override bool Send(ArrayList Msg)
            {
                throw new NotImplementedException();
            }
        }
        /// <summary>
        /// TCP client to one host. It reads into a fixed buffer and forwards each chunk, writes
        /// through a throttled stream, and can send heartbeats when the link is idle. isRunning and
        /// _lastMsgTime are shared between sends, the receive handler and the heartbeat task.
        /// </summary>
        class Tcp : Comm
        {
            private Socket m_socket;
            private IPEndPoint m_RemoteEP;
            private SocketAsyncEventArgs m_SEAA;
            private ThrottledStream _socketStream;
            private ConfigNetCommTCP _tcpConfig;
            private IHearbeatManager _heartbeatHandler;
            /// <summary>
            /// Time of the last successful Send. Heartbeats are only sent after HeartbeatInterval
            /// milliseconds have passed since this time.
            /// </summary>
            private DateTime _lastMsgTime;
            /// <summary>
            /// True while the link is thought usable. A failed send or a zero-byte receive clears
            /// it, and the heartbeat loop checks it before each heartbeat.
            /// </summary>
            private bool isRunning;
            private LogWriter _logger;
            /// <summary>
            /// Resolves SERVER_IP through DNS and uses the first address returned, so the socket
            /// family follows that address. When LOCAL_IP is set, the socket binds to it with port
            /// 0, which lets the system choose the local port. Keep-alive and the receive buffer
            /// are set up here, and the connection itself waits for Connect.
            /// </summary>
            public Tcp(IConfig Config, IDefragmentManager defragmentManager,IHearbeatManager heartbeatHandler=null) : base(Config, defragmentManager)
            {
                _tcpConfig =(ConfigNetCommTCP) Config;
                try
                {
                    IPAddress[] IpAdressList = Dns.GetHostAddresses(_tcpConfig.SERVER_IP);
                    m_socket = new Socket(IpAdressList[0].AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                    m_RemoteEP = new IPEndPoint(IPAddress.Parse(IpAdressList[0].ToString()), _tcpConfig.SERVER_PORT);
                    if (!string.IsNullOrEmpty(_tcpConfig.LOCAL_IP))
                    {
                        IPEndPoint EP = new IPEndPoint(IPAddress.Parse(_tcpConfig.LOCAL_IP), 0);
                        m_socket.Bind(EP);
                    }
                    m_SEAA = new SocketAsyncEventArgs();
                    if(_tcpConfig.IsKeepAliveOn)
                    {
                        m_socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
                        TcpKeepAliveValues keepAlive = new TcpKeepAliveValues();
                        keepAlive.On_Off = true;
                        keepAlive.KeepAliveInterval = _tcpConfig.KeepAliveInterval;
                        keepAlive.KeepAliveTime = _tcpConfig.KeepAliveTime;
                        m_socket.IOControl(IOControlCode.KeepAliveValues, keepAlive.Bytes, null);
                    }
                    // Each receive reads at most MAX_MESSAGE_BYTES. A larger host message arrives
                    // over several callbacks.
                    Byte[] recvBuffer = new Byte[_tcpConfig.MAX_MESSAGE_BYTES];
                    m_SEAA.SetBuffer(recvBuffer, 0, recvBuffer.Length);
                    m_SEAA.Completed += DataReceived;

                    _heartbeatHandler = heartbeatHandler;
                    _logger = LogWriter.GetInstance();
                }
                catch
                {
                    throw;
                }



            }
            #region TCP_CLIENT
            /// <summary>
            /// Forwards each chunk as a copy and starts the next receive on the same args. A
            /// zero-byte completion means the host closed the connection: the handler clears
            /// isRunning and sends the empty-array disconnect signal without starting another
            /// receive.
            /// </summary>
            private void DataReceived(Object sender, SocketAsyncEventArgs e)
            {
                try
                {
                    if (e.BytesTransferred > 0)
                    {
                        _logger.writeToGeneralLog("byte received from Hostend  " + e.BytesTransferred, "DataReceived", Constants.INFOLOGGINGLEVEL.LEVEL_HIGH);
                        
                        m_DataCallback(e.Buffer.Take(e.BytesTransferred).ToArray());
                        // False means the receive completed at once and no Completed event follows.
                        if (!m_socket.ReceiveAsync(m_SEAA))
                            DataReceived(m_socket, m_SEAA);
                    }
                    else
                    {
                        isRunning = false;
                        m_DataCallback(new Byte[0]);
                    }
                }
                catch (Exception ex)
                {
                    _logger.writeToExceptionLog(ex, "DataReceived");
                }
            }


            #endregion
            /// <summary>
            /// Connects synchronously, starts the receive loop, then wraps the socket in a
            /// ThrottledStream, limited to BYTES_PER_SECOND when that is positive. The heartbeat
            /// task starts only when heartbeats are configured and a handler was supplied. On
            /// failure, isRunning is cleared and the exception is rethrown.
            /// </summary>
            public override bool Connect()
            {
                try
                {
                    m_socket.Connect(m_RemoteEP);
                    if (!m_socket.ReceiveAsync(m_SEAA))
                        DataReceived(m_socket, m_SEAA);
                    if (_tcpConfig.BYTES_PER_SECOND > 0)
                        _socketStream = new ThrottledStream(new NetworkStream(m_socket), _tcpConfig.BYTES_PER_SECOND);
                    else
                        _socketStream = new ThrottledStream(new NetworkStream(m_socket));

                    if(_tcpConfig.IsHeartbeat && _heartbeatHandler!=null)
                    {
                        // Counting from the connect time stops the first heartbeat from going out
                        // immediately.
                        _lastMsgTime = DateTime.Now;
                        Task.Run(() => { processHeartbeat(); });
                    }
                    isRunning = true;
                }
                catch
                {
                    isRunning = false;
                    throw;
                }
                return true;
            }
            /// <summary>
            /// Closes the socket and stream, cancels the exit token, clears isRunning, then runs
            /// the base Disconnect. Any exception is rethrown after clearing isRunning.
            /// </summary>
            public override bool Disconnect()
            {
                try
                {
                    m_socket.Close();
                    _socketStream.Close();
                    m_ExitTokenSrc.Cancel();
                    isRunning = false;
                   
                    base.Disconnect();
                    
                }
                catch
                {
                    isRunning = false;
                    throw;
                }
                return true;
            }
            /// <summary>
            /// Writes the whole array through the throttled stream, one writer at a time, so a
            /// heartbeat and an application message never mix their bytes. It throws when the
            /// socket is missing or not connected, and rethrows write errors after clearing
            /// isRunning.
            /// </summary>
            public override bool Send(byte[] Msg)
            {
                try
                {
                    if (m_socket != null && m_socket.Connected)
                    {
                        lock (_socketStream)
                        {
                            _socketStream.Write(Msg, 0, Msg.Length);
                        }
                        // Updating the time after each send delays the next heartbeat, so
                        // heartbeats only fill idle gaps.
                        _lastMsgTime = DateTime.Now;
                        isRunning = true;
                    }
                    else
                        throw new Exception("Not connected to Host!");
                }
                catch(Exception ex)
                {
                    isRunning = false;
                    throw ex;
                }
                return true;
            }
            public override bool Send(byte[] Msg, Int16 ClientId)
            {
                throw new NotImplementedException();
            }
            /// <summary>
            /// A client connection serves no other clients, so the count is always 0.
            /// </summary>
            internal override int ClientCount()
            {
                return 0;
            }
            public override bool Send(ArrayList Msg)
            {
                throw new NotImplementedException();
            }
            /// <summary>
            /// Heartbeat loop on a pool thread, until Disconnect or Dispose cancels the exit token.
            /// After each sleep, it measures the time since the
            /// last send. If that reaches HeartbeatInterval, it sends a heartbeat (when running)
            /// and sleeps a full interval. Otherwise it sleeps only the remaining time. Example
            /// with interval 5000: a send 2000 ms before waking gives idle 2000, so the next sleep
            /// is 3000.
            /// </summary>
            private void processHeartbeat()
            {
                int _sleepTime = _tcpConfig.HeartbeatInterval;
                while (!m_ExitTokenSrc.IsCancellationRequested)
                {
                    try
                    {
                        System.Threading.Thread.Sleep(_sleepTime);
                        // The same variable holds first the idle time and then the next sleep
                        // length.
                        _sleepTime = (int)(DateTime.Now.Subtract(_lastMsgTime).TotalMilliseconds);
                        if (_sleepTime >= _tcpConfig.HeartbeatInterval)
                        {
                            // When isRunning is false, no heartbeat is sent, but the loop keeps
                            // waking every interval.
                            if (isRunning)
                            {
                                try
                                {
                                    Send(_heartbeatHandler.GetHeartbeat());
                                    _logger.writeToGeneralLog("HeartBeat sent to " + _tcpConfig.SERVER_PORT, "processHeartbeat", Constants.INFOLOGGINGLEVEL.LEVEL_HIGH);

                                }
                                catch (Exception ex)
                                {
                                    _logger.writeToGeneralLog("Error in sending Host HeartBeat to " + _tcpConfig.SERVER_PORT, "processHeartbeat", Constants.INFOLOGGINGLEVEL.LEVEL_HIGH);
                                    _logger.writeToExceptionLog(ex, "processHeartbeat");
                                    // A failed heartbeat reports through OnError when it is set,
                                    // clears isRunning, and leaves the loop for good. Heartbeats
                                    // resume only after a new Connect.
                                    if (_heartbeatHandler.OnError != null)
                                        _heartbeatHandler.OnError();
                                    isRunning = false;
                                    break;

                                }
                            }
                            _sleepTime = _tcpConfig.HeartbeatInterval;
                        }
                        else
                        {
                            // Sleeping for the remainder wakes the loop exactly one interval after
                            // the last send.
                            _sleepTime = _tcpConfig.HeartbeatInterval - _sleepTime;
                        }

                    }
                    catch(Exception e)
                    {
                        _logger.writeToGeneralLog("Outer Error in sending Host HeartBeat to " + _tcpConfig.SERVER_PORT, "processHeartbeat", Constants.INFOLOGGINGLEVEL.LEVEL_HIGH);
                        _logger.writeToExceptionLog(e, "processHeartbeat");
                    }
                }
            }
            /// <summary>
            /// Runs the base cleanup first. It then closes a connected socket or disposes an
            /// unconnected one, and logs any error instead of throwing.
            /// </summary>
            public override void Dispose()
            {
                try
                {
                    base.Dispose();
                    
                    if (m_socket != null && m_socket.Connected)
                    {
                        m_socket.Close();
                    }
                    else
                        m_socket.Dispose();
                }
                catch (Exception ex)
                {
                    _logger.writeToExceptionLog(ex, "Dispose");
                }
            }
        }
    }
}
