/*
 * Hosts the broadcast WCF service and fans each host broadcast out to registered client sessions.
 * DAPBSHandler, a lazily created singleton, hosts the service and routes SendBCastData to
 * DAPBSService.sendBCastData, or to a no-op if hosting failed. Each client session has its own
 * DAPBSService instance, which Register adds to the static _loggedinClients dictionary keyed by
 * user id; that dictionary is also the lock taken around every read or change of it. Each
 * broadcast is copied per user, stamped with the user's id, encrypted and pushed through the
 * session callback. Sessions leave through DeRegister, Channel_Closing or a failed send.
 */
using System;
using System.Collections.Specialized;
using System.Threading;
using System.ServiceModel;
using System.Linq;
using System.Threading.Tasks;
using GALVILOR.MESSAGES;
using static GALVILOR.MESSAGES.MessageHelper;
using System.Collections.Generic;

namespace GALVILOR.DAP
{
    #region DAPBSHandler

    /// <summary>
    /// Owns the service host for the broadcast endpoint; all callers share the single instance from
    /// GetInstance.
    /// </summary>
    public class DAPBSHandler : IDisposable
    {
        private static DAPBSHandler _instance = null;
        private static object _syncLock = new object();
        private ServiceHost _host;
        private GALVILOR.COMMON.WCFHelper _wcfHostHelper;
        /// <summary>
        /// Target of SendBCastData: dummySendBCast until hosting succeeds, then
        /// DAPBSService.sendBCastData.
        /// </summary>
        private BCastSend _bCastSendHandler;
        private DateTime lastMessageTime;
        private GALVILOR.COMMON.Configuration.IConfig config;

        /// <summary>
        /// Reads the WCFBICONFIG server settings and the LUDDNUMBER from the DAP application data,
        /// and hosts the service with them. Exceptions are rethrown, so GetInstance propagates them
        /// and leaves _instance null, letting the next call try again.
        /// </summary>
        private DAPBSHandler()
        {
            try
            {
                _bCastSendHandler = dummySendBCast;
                config = GALVILOR.COMMON.Configuration.ConfigManager.GetCurrentInstance().GetConfig("WCFBICONFIG");
                GALVILOR.COMMON.Configuration.ConfigApplication configData = (GALVILOR.COMMON.Configuration.ConfigApplication)GALVILOR.COMMON.Configuration.ConfigManager.GetInstance(GALVILOR.COMMON.Configuration.ConfigConstants.APPLICATIONS.CALL_DAP).GetConfig("CLIAPPDATA");
              
                _wcfHostHelper = new GALVILOR.COMMON.WCFHelper();
                if (_wcfHostHelper.hostService(config as GALVILOR.COMMON.Configuration.ConfigWCFServer, configData.LUDDNUMBER))
                {
                    Console.WriteLine(_wcfHostHelper.ToString());
                    // Switches from the no-op handler only when hosting returned true; otherwise
                    // every SendBCastData call is dropped silently.
                    _bCastSendHandler = DAPBSService.sendBCastData;
                }
                lastMessageTime = DateTime.Now;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Creates the instance under _syncLock on the first call, so concurrent first callers
        /// still get one object.
        /// </summary>
        public static DAPBSHandler GetInstance()
        {
            lock (_syncLock)
            {
                if (_instance == null)
                {
                    _instance = new DAPBSHandler();
                }
                return _instance;
            }
        }

        public void SendBCastData(byte[] data)
        {
            _bCastSendHandler(data);
        }

        private void dummySendBCast(byte[] data)
        { }

        #region IDisposable Members
        /// <summary>
        /// Closes the WCF host and drops the instance, so the next GetInstance hosts the service
        /// again; failures are logged rather than thrown.
        /// </summary>
        public void Dispose()
        {
            try
            {
                _wcfHostHelper.closeHost();
                lock (_syncLock)
                {
                    _instance = null;
                }
            }
            catch (Exception e)
            {
                DAPService.DAPLogger.writeToExceptionLog(e, "Dispose");
            }
        }
        #endregion
    }
    #endregion

    #region DAPBSService
    /// <summary>
    /// PerSession gives each client channel its own instance, and Multiple concurrency lets its
    /// operations run on several threads at once. With no synchronization context, calls and
    /// callbacks are not marshalled through a captured context.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession,
        ConcurrencyMode = ConcurrencyMode.Multiple,
        UseSynchronizationContext = false)]
    [CallbackBehavior(UseSynchronizationContext = false)]
    public class DAPBSService : IDAPBSService, IDisposable
    {
        /// <summary>
        /// Registered sessions keyed by user id, kept in insertion order and shared by all
        /// instances; every access locks on this object.
        /// </summary>
        private static OrderedDictionary _loggedinClients;
        private string _userId;
        private int _memberId;
        /// <summary>
        /// Callback channel taken from the Register call; sendBCastData and SendMessageToMember
        /// push encrypted packets through it.
        /// </summary>
        private IClientBSCallback _clientCallback;
        private OperationContext _clientContext;
        /// <summary>
        /// Updated by Register and HeartBeat and read by HeartBeatMonitor to decide whether the
        /// client has gone quiet.
        /// </summary>
        private DateTime lastMessageTime;
        /// <summary>
        /// Keeps HeartBeatMonitor looping; Register sets it, and Channel_Closing and Dispose clear
        /// it.
        /// </summary>
        private bool sessionStarted;
        private static GALVILOR.COMMON.Configuration.IConfig config;

        /// <summary>
        /// Runs once before the type is first used; a failure reading config is only logged and
        /// leaves config null.
        /// </summary>
        static DAPBSService()
        {
            try
            {
                _loggedinClients = new OrderedDictionary();
                config = GALVILOR.COMMON.Configuration.ConfigManager.GetCurrentInstance().GetConfig("WCFBICONFIG");
            }
            catch (Exception ex)
            {
                DAPService.DAPLogger.writeToExceptionLog(ex, ".cctor");
            }
        }
        /// <summary>
        /// Delivers one host packet. The member id is read from the first 128 bytes as ASCII: the
        /// eight characters at offset 48, trimmed. A nonzero id, say a field of 00001234 parsing to
        /// 1234, sends only to that member's users; zero sends to every registered session in
        /// parallel. A packet shorter than 128 bytes or a non-numeric field throws, and the outer
        /// catch logs and drops the whole packet.
        /// </summary>
        internal static void sendBCastData(byte[] data)
        {
            try
            {
                // Collects users whose send failed. They are removed only after the parallel loop
                // ends, because removing from _loggedinClients while its Values are being
                // enumerated would throw.
                List<string> removeList = new List<string>();
                int memberId = Convert.ToInt32(System.Text.Encoding.ASCII.GetString(data, 0, HeaderLength).Substring(48, 8).Trim());
                
                DAPService.DAPLogger.writeToBroadcastLog("Message Received at broadcast for 1 " + memberId);
                DAPService.DAPLogger.writeToBroadcastLog(data);

                // The member map is taken first, as DAPService.DeRegister takes it before calling
                // DeRegister here; taking _loggedinClients first would deadlock with a signing-out user.
                lock (DAPService.MemberUserMap)
                lock (_loggedinClients)
                {
                    DAPService.DAPLogger.writeToBroadcastLog("Message Received at broadcast for 2 " + memberId);
                    Thread.Sleep(10);
                    if (memberId != 0)
                    {
                        //Send Messages to Member Number Users Only
                        SendMessageToMember(data, Convert.ToString(memberId));
                    }
                    else
                    {
                        // Each session works on its own copy, so the per-user stamping in one
                        // parallel body never touches the bytes another body is reading.
                        Parallel.ForEach(_loggedinClients.Values.Cast<DAPBSService>(), eachClient =>
                        {
                            try
                            {
                                byte[] dataCopy = new byte[data.Length];
                                Buffer.BlockCopy(data, 0, dataCopy, 0, data.Length);
                                dataCopy = MessageHelper.ChangeUserIndicator(dataCopy, eachClient._userId);
                                DAPService.DAPLogger.writeToBroadcastLog(("Message after changing user indicator for user : " + eachClient._userId));
                                DAPService.DAPLogger.writeToBroadcastLog(dataCopy);
                                // A new EncryptDecrypt is created in each body, so no encryptor
                                // instance is shared between threads.
                                GALVILOR.COMMON.EncryptDecrypt encrDecr = new GALVILOR.COMMON.EncryptDecrypt();

                                byte[] dataEncrypted = encrDecr.EncryptBytes(dataCopy);
                                DAPService.DAPLogger.writeToBroadcastLog(("Message before encryption"));
                                eachClient._clientCallback.Receive(dataEncrypted);

                                DAPService.DAPLogger.writeToBroadcastLog(("Message After encryption" + dataEncrypted));
                                string sMsgHeader = System.Text.Encoding.ASCII.GetString(dataCopy, 0, HeaderLength);
                                // The transaction code, the four characters at offset 10 of the
                                // stamped header, is read only for the log line.
                                int iTxnCode = Convert.ToInt16(sMsgHeader.Substring(10, 4).Trim());
                                DAPService.DAPLogger.writeToGeneralLog(iTxnCode + "   broadcast is sending  to user :" + eachClient._userId, "sendBCastData", GALVILOR.COMMON.Constants.INFOLOGGINGLEVEL.INFOEXTREME);

                            }
                            catch (Exception ex)
                            {
                                // Any failure for a user, including a failed callback, disposes
                                // that session and queues its user id for DeRegister; removeList
                                // is locked because the bodies run concurrently.
                                DAPService.DAPLogger.writeToBroadcastLog("Error occurred for user in broadcast..Removing User : " + eachClient._userId);
                                DAPService.DAPLogger.writeToExceptionLog(ex, "sendBCastData");
                                eachClient.Dispose();
                                lock (removeList)
                                {
                                    removeList.Add(eachClient._userId);
                                }
                            }
                        });
                    }
                }
                // Runs after the dictionary lock is released. DeRegister takes the lock again for
                // each user, aborts the channel if it is still open and removes the entry.
                foreach(string userId in removeList)
                {
                    DeRegister(userId);
                }
            }
            catch (Exception ex)
            {
                DAPService.DAPLogger.writeToExceptionLog(ex, "sendBCastData");
            }
        }

        /// <summary>
        /// Called with DAPService.MemberUserMap and _loggedinClients already held; Monitor locks
        /// are reentrant, so the inner locks on them do not block. Looks up the user list for
        /// MemberNo in DAPService.MemberUserMap and sends only to registered sessions whose user id
        /// is in it; if the member has no entry, nothing is sent. Unlike the all-clients path, a
        /// failing user is only logged and stays registered.
        /// </summary>
        private static void SendMessageToMember(byte[] data, string MemberNo)
        {
            lock(DAPService.MemberUserMap)
            {
                List<string> UserNo = new List<string>();

                lock (_loggedinClients)
                {
                    if (DAPService.MemberUserMap.ContainsKey(MemberNo))
                    {
                        UserNo = DAPService.MemberUserMap[MemberNo];
                        // The filter keeps only sessions listed for this member, so users with no
                        // mapping never receive member-only packets.
                        Parallel.ForEach(_loggedinClients.Values.Cast<DAPBSService>().Where(c => UserNo.Contains(c._userId)), eachClient =>
                        {
                            try
                            {
                                DAPService.DAPLogger.writeToGeneralLog("Processing BS Packet for : " + eachClient._userId, "SendMessageToMember", GALVILOR.COMMON.Constants.INFOLOGGINGLEVEL.INFOEXTREME);
                                byte[] dataCopy = new byte[data.Length];
                                Buffer.BlockCopy(data, 0, dataCopy, 0, data.Length);
                                dataCopy = MessageHelper.ChangeUserIndicator(dataCopy, eachClient._userId);
                                DAPService.DAPLogger.writeToBroadcastLog(("Message after changing user indicator for user : " + eachClient._userId));
                                DAPService.DAPLogger.writeToBroadcastLog(dataCopy);
                                GALVILOR.COMMON.EncryptDecrypt encrDecr = new GALVILOR.COMMON.EncryptDecrypt();
                                DAPService.DAPLogger.writeToBroadcastLog(("Message before encryption"));
                                byte[] dataEncrypted = encrDecr.EncryptBytes(dataCopy);
                                DAPService.DAPLogger.writeToBroadcastLog(("Message after encryption" + dataEncrypted));
                                eachClient._clientCallback.Receive(dataEncrypted);
                                string sMsgHeader = System.Text.Encoding.ASCII.GetString(dataCopy, 0, HeaderLength);
                                int iTxnCode = Convert.ToInt16(sMsgHeader.Substring(10, 4).Trim());
                                DAPService.DAPLogger.writeToGeneralLog(iTxnCode + "   broadcast is sending  to user :" + eachClient._userId, "SendMessageToMember", GALVILOR.COMMON.Constants.INFOLOGGINGLEVEL.INFOEXTREME);

                            }
                            catch (Exception ex)
                            {
                                DAPService.DAPLogger.writeToExceptionLog(ex, "SendMessageToMember");
                            }
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Removes userId if present, aborting its channel first when it is still Opened; an
        /// unknown user id does nothing. Abort failures are logged and the entry is removed anyway.
        /// </summary>
        internal static void DeRegister(string userId)
        {
            try
            {
                lock (_loggedinClients)
                {
                    DAPService.DAPLogger.writeToGeneralLog("Start Processing BS DeRegister Request for : " + userId, "DeRegister", GALVILOR.COMMON.Constants.INFOLOGGINGLEVEL.INFOEXTREME);
                    if (_loggedinClients.Contains(userId))
                    {
                        DAPBSService dAPBS = (DAPBSService)_loggedinClients[userId];
                        if (dAPBS._clientContext.Channel.State == CommunicationState.Opened)
                        {
                            try
                            {
                                dAPBS._clientContext.Channel.Abort();
                            }
                            catch (Exception e)
                            {
                                DAPService.DAPLogger.writeToExceptionLog(e, "DeRegister");
                            }
                                                        
                        }
                        _loggedinClients.Remove(userId);
                        DAPService.DAPLogger.writeToGeneralLog("BS DeRegister successful for : " + userId, "DeRegister", GALVILOR.COMMON.Constants.INFOLOGGINGLEVEL.INFOEXTREME);
                    }
                }
            }
            catch (Exception ex)
            {
                DAPService.DAPLogger.writeToExceptionLog(ex, "DeRegister");
            }
        }

        /// <summary>
        /// Adds this session to the broadcast list. It succeeds only when
        /// DAPService.LoggedinClients has the user as LOGGED_IN with the same correlation id and
        /// both the interactive and broadcast host connections are up; otherwise it returns ERROR.
        /// Exceptions become a FaultException&lt;DAPException&gt; that carries the message, inner
        /// exception text and stack trace to the client.
        /// </summary>
        public ErrorCodes Register(string userId, int corelationId, int membernumber)
        {
            try
            {
                DAPService.DAPLogger.writeToGeneralLog("Start Processing BS Register Request for " + userId + " with Corelation Id : " + corelationId, "Register", GALVILOR.COMMON.Constants.INFOLOGGINGLEVEL.INFOEXTREME);
                lock (_loggedinClients)
                {
                    if (DAPService.LoggedinClients.ContainsKey(userId) && DAPService.LoggedinClients[userId].CurrLoginStatus == DAPLoginStatus.LOGGED_IN
                        && DAPService.LoggedinClients[userId]._corelationId == corelationId)
                    {
                        if (_loggedinClients.Contains(userId) == false)
                        {
                            if (DAPService.isInteractiveConnected == true && DAPService.isBroadcastConnected == true)
                            {
                                _userId = userId;
                                _memberId = membernumber;
                                _clientCallback = OperationContext.Current.GetCallbackChannel<IClientBSCallback>();
                                _clientContext = OperationContext.Current;
                                // Hooking the channel events lets the session remove itself when
                                // the client closes the channel or the channel faults.
                                OperationContext.Current.Channel.Closing += new EventHandler(Channel_Closing);
                                OperationContext.Current.Channel.Faulted += new EventHandler(Channel_Faulted);
                                // Mono raises this while it holds the closing object's lock, which DeRegister's
                                // Abort waits for under _loggedinClients, so the handler runs on its own task.
                                OperationContext.Current.InstanceContext.Closing += (sender, args) => Task.Run(() => Channel_Closing(sender, args));

                                // Places the session at a random position in the ordered
                                // dictionary. OrderedDictionary.Insert accepts 0 through Count, so
                                // with 3 sessions registered the index must be 0 to 3, and
                                // anything larger throws into the catch below.
                                int randomIndex = GALVILOR.COMMON.CommonFunctions.GenerateRandomNumber(0, (_loggedinClients.Count + 1));

                                _loggedinClients.Insert(randomIndex, userId, this);
                                lastMessageTime = DateTime.Now;
                                sessionStarted = true;
                                Task.Run(() => HeartBeatMonitor());
                                DAPService.DAPLogger.writeToGeneralLog("BS Register successful for user :" + this._userId, "Register", GALVILOR.COMMON.Constants.INFOLOGGINGLEVEL.INFOEXTREME);
                                DAPService.DAPLogger.writeToGeneralLog("added user   " + this._userId + "   in _loggedinClients at index :" + randomIndex, "Register", GALVILOR.COMMON.Constants.INFOLOGGINGLEVEL.INFOEXTREME);
                                DAPService.DAPLogger.writeToGeneralLog("loggedin clients count now:" + _loggedinClients.Count, "Register", GALVILOR.COMMON.Constants.INFOLOGGINGLEVEL.INFOEXTREME);
                                DAPService.DAPLogger.writeToGeneralLog("loggedin clients  now:" + _loggedinClients.Count, "Register", GALVILOR.COMMON.Constants.INFOLOGGINGLEVEL.INFOEXTREME);

                                return ErrorCodes.SUCCESS;
                            }
                            else
                            {
                                DAPService.DAPLogger.writeToGeneralLog(string.Format("BS Register for client {0} failed . Interactive connected : {1} , Broadcast Connected : {2}",
                                    userId, DAPService.isInteractiveConnected.ToString(), DAPService.isBroadcastConnected.ToString()),
                                    "Register", GALVILOR.COMMON.Constants.INFOLOGGINGLEVEL.INFOEXTREME);
                                return ErrorCodes.ERROR;
                            }
                        }
                        else
                        {
                            // A second Register for an already registered user replaces the stored
                            // session with this one: the old entry is removed and this instance is
                            // inserted at a new random position.
                            if (DAPService.isInteractiveConnected == true && DAPService.isBroadcastConnected == true)
                            {
                                _loggedinClients.Remove(userId);
                                _userId = userId;
                                _clientCallback = OperationContext.Current.GetCallbackChannel<IClientBSCallback>();

                                _clientContext = OperationContext.Current;
                                OperationContext.Current.Channel.Closing += new EventHandler(Channel_Closing);
                                OperationContext.Current.Channel.Faulted += new EventHandler(Channel_Faulted);
                                // Mono raises this while it holds the closing object's lock, which DeRegister's
                                // Abort waits for under _loggedinClients, so the handler runs on its own task.
                                OperationContext.Current.InstanceContext.Closing += (sender, args) => Task.Run(() => Channel_Closing(sender, args));

                                int randomIndex = GALVILOR.COMMON.CommonFunctions.GenerateRandomNumber(0, (_loggedinClients.Count + 1));

                                _loggedinClients.Insert(randomIndex, userId, this);
                                lastMessageTime = DateTime.Now;
                                sessionStarted = true;
                                Task.Run(() => HeartBeatMonitor());
                                DAPService.DAPLogger.writeToGeneralLog("BS Register successful for user :" + this._userId, "Register", GALVILOR.COMMON.Constants.INFOLOGGINGLEVEL.INFOEXTREME);
                                return ErrorCodes.SUCCESS;
                            }
                            else
                            {
                                DAPService.DAPLogger.writeToGeneralLog(string.Format("BS Register failed (inner) - LoggedinClients Has User : {0} , InteractiveConnected : {1} , BroadcastConnected : {2}",
                                    _loggedinClients.Contains(userId).ToString(), DAPService.isInteractiveConnected.ToString(), DAPService.isBroadcastConnected.ToString()),
                                    "Register", GALVILOR.COMMON.Constants.INFOLOGGINGLEVEL.INFOEXTREME);
                                return ErrorCodes.ERROR;
                            }
                        }
                    }
                    else
                    {
                        DAPService.DAPLogger.writeToGeneralLog((string.Format("BS Register failed with conditions - Interactive LoggedinCLients has user : {0} , currentLoginStatus : {1} , Corelation Id : {2}",
                                     DAPService.LoggedinClients.ContainsKey(userId).ToString(), DAPService.LoggedinClients.ContainsKey(userId) ? DAPService.LoggedinClients[userId].CurrLoginStatus.ToString() : ""
                                     , DAPService.LoggedinClients.ContainsKey(userId) ? DAPService.LoggedinClients[userId]._corelationId.ToString() : "")),
                                         "Register", GALVILOR.COMMON.Constants.INFOLOGGINGLEVEL.INFOEXTREME);
                        return ErrorCodes.ERROR;
                    }
                }
            }
            catch (Exception ex)
            {
                DAPService.DAPLogger.writeToExceptionLog(ex, "Register");
                DAPException dapException = new DAPException();
                dapException.Message = ex.Message;
                if (ex.InnerException != null)
                {
                    dapException.InnerExceptionMessage = ex.InnerException.ToString();
                }
                dapException.StackTrace = ex.StackTrace;
                throw new FaultException<DAPException>(dapException, new FaultReason(dapException.Message));
            }
        }

        /// <summary>
        /// Unhooks both channel events using new delegates, which compare equal to the ones added
        /// because they wrap the same method on the same instance. It then removes this user's
        /// entry if it is still this session, and clears sessionStarted, which ends
        /// HeartBeatMonitor's loop the next time it wakes.
        /// </summary>
        private void Channel_Closing(object sender, EventArgs e)
        {
            try
            {
                DAPService.DAPLogger.writeToGeneralLog("Broadcast channelFaulted Called for user " + this._userId , "Channel_Closing", GALVILOR.COMMON.Constants.INFOLOGGINGLEVEL.INFOEXTREME);

                lock (_loggedinClients)
                {
                    try
                    {
                        _clientContext.Channel.Closing -= new EventHandler(Channel_Closing);
                        _clientContext.Channel.Faulted -= new EventHandler(Channel_Faulted);
                    }
                    catch(Exception ex)
                    {
                        DAPService.DAPLogger.writeToExceptionLog(ex, "Channel_Closing");
                    }

                    // A user registered again from a new session keeps that session's entry.
                    if (_loggedinClients.Contains(this._userId) && _loggedinClients[this._userId] == this)
                    {
                        DAPService.DAPLogger.writeToGeneralLog("Removing user from Broadcast " + this._userId , "Channel_Closing", GALVILOR.COMMON.Constants.INFOLOGGINGLEVEL.INFOEXTREME);
                        _loggedinClients.Remove(_userId);
                    }
                    sessionStarted = false;
                }
            }
            catch (Exception ex)
            {
                DAPService.DAPLogger.writeToExceptionLog(ex, "Channel_Closing");
            }
        }

        /// <summary>
        /// Aborts the channel; HeartBeatMonitor also calls this when the client has been silent for
        /// a full timeout.
        /// </summary>
        private void Channel_Faulted(object sender, EventArgs e)
        {
            try
            {
                _clientContext.Channel.Abort();
            }
            catch (Exception ex)
            {
                DAPService.DAPLogger.writeToExceptionLog(ex, "Channel_Faulted");
            }
        }

        #region IDisposable Members
        /// <summary>
        /// Only clears sessionStarted and logs; the entry in _loggedinClients is left for
        /// DeRegister, which sendBCastData calls after this. All exceptions are swallowed.
        /// </summary>
        public void Dispose()
        {
            try
            {
                sessionStarted = false;
                DAPService.DAPLogger.writeToGeneralLog(string.Format("BS Client '{0}' disposed from DAP", this._userId), "Dispose", GALVILOR.COMMON.Constants.INFOLOGGINGLEVEL.INFOEXTREME);
                GC.Collect();
            }
            catch
            {
            }
        }
        #endregion

        #region IDAPBSService Members
        /// <summary>
        /// Client keep-alive: refreshes lastMessageTime so that HeartBeatMonitor does not abort the
        /// channel.
        /// </summary>
        public void HeartBeat()
        {
            try
            {
                lastMessageTime = DateTime.Now;
                DAPService.DAPLogger.writeToBroadcastLog("Broadcast Heart beat received from user " + this._userId + " at " + DateTime.Now.ToString("dd-MM-yyyy HH mm ss.fff"));
            }
            catch (Exception ex)
            {
                DAPService.DAPLogger.writeToExceptionLog(ex, "HeartBeat");
            }
        }

        /// <summary>
        /// Blocks the calling thread while sessionStarted is true and aborts the channel whenever
        /// the client has been silent for the first endpoint binding's ReceiveTimeout. Each sleep
        /// lasts until the earliest possible expiry. With a 60000 ms timeout and a heartbeat 20000
        /// ms before waking, elapsed is 20000, so the next sleep is 40000. If elapsed is 60000 or
        /// more, the channel is faulted and the wait resets to 60000. If Register has not set
        /// sessionStarted, the loop exits at once.
        /// </summary>
        public void HeartBeatMonitor()
        {
            try
            {

                int timeout = (int)((GALVILOR.COMMON.Configuration.ConfigWCFServer)config).WCFENDPOINT[0].BINDING.ReceiveTimeout.TotalMilliseconds;
                int timetoWait = timeout;

                while (sessionStarted == true)
                {
                    Thread.Sleep(timetoWait);
                    timetoWait = (int)DateTime.Now.Subtract(lastMessageTime).TotalMilliseconds;
                    if (timetoWait >= timeout)
                    {
                        try
                        {
                            DAPService.DAPLogger.writeToGeneralLog("Calling Broadcast ChannelFaulted method ", "HeartBeatMonitor", GALVILOR.COMMON.Constants.INFOLOGGINGLEVEL.INFOEXTREME);
                            Channel_Faulted(new object(), new EventArgs());
                        }
                        catch (Exception ex)
                        {
                            DAPService.DAPLogger.writeToGeneralLog(ex.Message, "HeartBeatMonitor", GALVILOR.COMMON.Constants.INFOLOGGINGLEVEL.INFOEXTREME);
                        }
                        timetoWait = timeout;
                    }
                    else
                    {
                        timetoWait = timeout - timetoWait;
                    }
                }

            }
            catch (Exception ex)
            {
                DAPService.DAPLogger.writeToExceptionLog(ex, "HeartBeatMonitor");

            }
        }
        #endregion
    }
    #endregion
}
