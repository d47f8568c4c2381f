/*
 * Bridges client sessions to a host connection. Each client channel gets its own DAPService
 * instance, while static state shared by all sessions holds the user maps, the HEHandler link and
 * three background loops started by the static constructor. A client calls Login, whose bytes are
 * decrypted and forwarded through Send to HEHandler, then Register, which moves the session from
 * its login name to its user number in LoggedinClients and MemberUserMap. Host interactive
 * messages arrive at InteraciveDataReceiver, which routes them by message number, activity code,
 * member or user into per-session queues; each session's dataReceiver loop encrypts them and
 * pushes them back through the client callback. Broadcast traffic goes to DAPBSHandler, status
 * changes are queued and fanned out to clients, and a closing channel gets a grace period in which
 * ReRegister can take the session over before it is logged off at the host. Nested locks always
 * take LoggedinClients before MemberUserMap.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GALVILOR.COMMON;
using GALVILOR.COMMON.Configuration;
using GALVILOR.COMMON.NexusSigner;
using GALVILOR.LOGGER;
using GALVILOR.MESSAGES;

namespace GALVILOR.DAP {
  /// <summary>
  /// InstanceContextMode.PerSession gives each client channel its own instance, so instance fields
  /// belong to one client while static fields are shared by all. ConcurrencyMode.Multiple lets
  /// calls into one instance run at the same time, and UseSynchronizationContext = false keeps them
  /// off any captured context. That is why shared state here is guarded with explicit locks.
  /// </summary>
  [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, UseSynchronizationContext = false,
                   ConcurrencyMode = ConcurrencyMode.Multiple)]
  [CallbackBehavior(UseSynchronizationContext = false)]
  public class DAPService : IDAPService {
    /// <summary>
    /// The key is the login user name from Login until Register replaces it with the user number;
    /// each value is the session instance. Example: Login("DLR1", …, 1234) adds "DLR1", then
    /// Register("DLR1", "D01", 42) removes "DLR1" and adds "D01" for the same instance.
    /// </summary>
    internal static Dictionary<string, DAPService> LoggedinClients;

    /// <summary>
    /// Maps a member number, as decimal text, to the keys of that member's sessions in
    /// LoggedinClients. Login and the router both build that text from an Int32, so it never has
    /// leading zeros. Reverse lookups use SingleOrDefault over the pairs; when no list holds the
    /// user, the default pair has a null Key, which the IsNullOrEmpty checks catch.
    /// </summary>
    internal static Dictionary<string, List<string>> MemberUserMap;

    // TCP client Objects
    private static HEHandler m_HEHandler;
    /// <summary>
    /// Receives every converted broadcast packet from BroadcastReceiver. It is fetched again from
    /// DAPBSHandler.GetInstance by the static constructor, Login and DAPLogin, and disposed by
    /// DAPLogOff.
    /// </summary>
    private static DAPBSHandler _bcastHandler;

    // Class configuration objects
    internal static ConfigManager AppConfigManager = null;

    #region Log Writer

    /// <summary>
    /// Set once in the static constructor, and every method in this class logs through it.
    /// </summary>
    internal static LogWriter DAPLogger = null;

    #endregion Log Writer

    /// <summary>
    /// Security section of the CALL_DAP configuration; only its PUBLICKEY path is read here.
    /// </summary>
    internal static ConfigGALVILORSecurity _SecurityConfig;
    /// <summary>
    /// Loaded from the PUBLICKEY file when it exists, otherwise an empty certificate. Its expiry
    /// date is what CertificateExpiryDetails later compares with the business date.
    /// </summary>
    private static X509Certificate memberPublicCertificate;

    /// <summary>
    /// The key this session is filed under: the login name after Login, the user number after
    /// Register, copied from the old session by ReRegister, and "" after DeRegister or a failed
    /// reconnection. dataReceiver writes it into every outgoing message through
    /// ChangeUserIndicator.
    /// </summary>
    private string _userId;
    /// <summary>
    /// ChannelClosing uses this login name as the key when the session never reached LOGGED_IN,
    /// because only Register moves the key to the user number.
    /// </summary>
    private string _userName;
    private Int32 _memberId;
    /// <summary>
    /// Set by Register and copied by ReRegister; a ReRegister call must present the same value to
    /// take over the session.
    /// </summary>
    internal Int32 _corelationId;
    /// <summary>
    /// Callback channel captured during Login or ReRegister. Receive, ConnectionStatusChange and
    /// ForcelogOut reach the client through it, including from background threads that have no
    /// OperationContext.
    /// </summary>
    private IClientCallback _clientCallback;
    /// <summary>
    /// OperationContext of the Login or ReRegister call, kept so that other threads can later check
    /// the channel state, abort it, or detach its Faulted and Closing handlers.
    /// </summary>
    private OperationContext _clientContext;
    /// <summary>
    /// LOGIN_IN_PROGRESS after Login, LOGGED_IN after Register, LOGGED_OUT after DeRegister or a
    /// failed reconnection. Login answers a repeated name from it, and the monitors and
    /// NofUsersLoggedIn count only LOGGED_IN sessions.
    /// </summary>
    private DAPLoginStatus _currLoginStatus;
    /// <summary>
    /// Per-session queue of host messages: EnqueueData is the producer and dataReceiver the
    /// consumer. Login and ReRegister create it before starting the consumer, and DeRegister and
    /// ChannelClosing call Set on it after clearing sessionStarted.
    /// </summary>
    private iQueueHandler<byte[]> _dataReceiver;
    /// <summary>
    /// Loop condition of dataReceiver. It is true from Login or ReRegister and false after
    /// DeRegister, ChannelFaulted or ChannelClosing.
    /// </summary>
    private Boolean sessionStarted = false;
    internal IClientCallback ClientCallback {
      get { return _clientCallback; }
      set { _clientCallback = value; }
    }
    /// <summary>
    /// Read through this property by NofUsersLoggedIn and ChannelClosing; the router sets it when
    /// an 815 reply carries a non-zero status.
    /// </summary>
    internal DAPLoginStatus CurrLoginStatus {
      get { return _currLoginStatus; }
      set { _currLoginStatus = value; }
    }

    /// <summary>
    /// Only valid inside a service operation, because OperationContext.Current is null on
    /// background threads. Login and ReRegister read it while still inside the client's call.
    /// </summary>
    private IClientCallback CurrentCallback {
      get { return OperationContext.Current.GetCallbackChannel<IClientCallback>(); }
    }

    /// <summary>
    /// Both flags start true and are set by DisconnectNotify as HEHandler reports link status.
    /// Register and ReRegister refuse while either is false, and each heartbeat monitor acts only
    /// while its own link is marked up.
    /// </summary>
    internal static bool isInteractiveConnected = true;
    internal static bool isBroadcastConnected = true;

    /// <summary>
    /// Login or ReRegister must already have created _dataReceiver before anything is enqueued
    /// here.
    /// </summary>
    internal void EnqueueData(byte[] data) {
      _dataReceiver.Enqueue(data);
    }

    /// <summary>
    /// True while a live client channel backs this session; ChannelFaulted and ChannelClosing clear
    /// it. ReRegister takes over only a disconnected session, and the delayed check in
    /// ChannelClosing removes a session only if this is still false. DisconnectNotifyHandler skips
    /// sessions where it is false.
    /// </summary>
    private Boolean clientConnected = false;
    /// <summary>
    /// ChannelClosing is attached to both the channel's Closing and the InstanceContext's Closing,
    /// so this flag lets only the first of them start the reconnection wait. The wait resets it
    /// after removing the session, and ReRegister starts the new session with it false.
    /// </summary>
    private Boolean reconStarted = false;
    /// <summary>
    /// Refreshed by every broadcast packet, by 813 and 827 replies and by Register;
    /// BroadcastTimerMonitor measures silence from it. It starts at DateTime.MinValue, so the first
    /// gap is huge, but the monitor only acts on that once a LOGGED_IN session exists.
    /// </summary>
    internal static DateTime lastBroadcastMessageTime = DateTime.MinValue;
    /// <summary>
    /// Refreshed by every interactive host message, including the 8888 ones that are dropped;
    /// InteractiveHeartBeatMonitor measures silence from it.
    /// </summary>
    internal static DateTime lastInteractiveMessageTime = DateTime.MinValue;
    // Mono opens a callback channel on its first call, and a second call while it opens fails (a
    // reply racing a status change), so a session's Receive and ConnectionStatusChange go one at a time.
    private object syncObject = new object();

    /// <summary>
    /// Per-session consumer started with Task.Run by Login and ReRegister. It drains the queue,
    /// stamps each message with this session's _userId, encrypts it and calls Receive on the client
    /// callback, then waits once the queue is empty. If the channel is Faulted when a message comes
    /// up, the message is logged and dropped, not re-queued. An exception in one pass is logged,
    /// the message in hand is lost, and the loop goes round again while sessionStarted holds. The
    /// log lines show header bytes 10 to 13 as ASCII.
    /// </summary>
    private void dataReceiver() {
      try {
        while (sessionStarted) {
          try {
            while (_dataReceiver.Count > 0) {
              byte[] receiveData = _dataReceiver.Dequeue();
              EncryptDecrypt objDataCrypt = new EncryptDecrypt();
              // The user indicator is rewritten before encryption, so what the client decrypts
              // carries this session's key even for a copy fanned out to a whole member or to all
              // users.
              receiveData = MessageHelper.ChangeUserIndicator(receiveData, _userId);
              DAPLogger.writeToGeneralLog("Message before encryption",
                                          "dataReceiver", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
              byte[] encReceiveData = objDataCrypt.EncryptBytes(receiveData);
              DAPLogger.writeToGeneralLog("Message After encryption",
                                          "dataReceiver", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
              DAPLogger.writeToGeneralLog(string.Format("data before encryption",
                                                        Encoding.ASCII.GetString(receiveData, 10, 4),
                                                        DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss.fff")),
                                          "dataReceiver", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
              DAPLogger.writeToReceiverLog("Message after changing Indicator for User  : " +
                                           _userId + "  " + Encoding.ASCII.GetString(receiveData), "dataReceiver");
              // A Faulted channel cannot carry the callback, so the message is only written to the
              // exception log and is not kept for a later ReRegister.
              if (_clientContext.Channel.State == CommunicationState.Faulted) {
                Exception ex = new Exception("Message not sent to Exe as Communication state is faulted for User : " +
                                             _userId);
                DAPLogger.writeToExceptionLog(ex, "dataReceiver");
              }
              else {
                DAPLogger.writeToGeneralLog(string.Format("Message  {0}  sending to exe from dataReceiver at  {1}",
                                                          Encoding.ASCII.GetString(receiveData, 10, 4),
                                                          DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss.fff")),
                                            "dataReceiver", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
                lock (syncObject) {
                  _clientCallback.Receive(encReceiveData);
                }
              }
            }

            // Reached only with an empty queue. DeRegister and ChannelClosing clear sessionStarted
            // before calling Set on the queue, and the outer while ends the loop when it re-checks
            // the flag.
            _dataReceiver.Wait();
          }
          catch (Exception e) {
            DAPLogger.writeToExceptionLog(e, "dataReceiver");
          }
        }
      }
      catch (Exception e) {
        DAPLogger.writeToExceptionLog(e, "dataReceiver");
      }
    }

    /// <summary>
    /// Runs once, before the first use of the type, and the order of steps matters. Configuration
    /// and the certificate come first, then the logger (a logger that fails to start aborts setup),
    /// then HEHandler with its four callbacks, the shared maps, and the status handler and both
    /// monitor loops on background tasks. Any exception is written to the event log and exception
    /// log and rethrown. A static constructor that throws leaves the type unusable for the rest of
    /// the process, so every later access fails with TypeInitializationException.
    /// </summary>
    static DAPService() {
      try {
        bool isNewlyCreated = false;
        AppConfigManager = ConfigManager.GetInstance(ConfigConstants.APPLICATIONS.CALL_DAP);
        _SecurityConfig = (ConfigGALVILORSecurity) AppConfigManager.GetConfig("SECURITY");
        // With no key file the certificate is empty and the expiry date null, so
        // CertificateExpiryDetails compares against null and returns "".
        if (!System.IO.File.Exists(_SecurityConfig.PUBLICKEY)) {
          memberPublicCertificate = new X509Certificate();
          HEHandler._dtCertificateExpiryDate = null;
        }
        else {
          memberPublicCertificate = new X509Certificate(_SecurityConfig.PUBLICKEY);
          // GetExpirationDateString returns local-time text, which Convert.ToDateTime parses with
          // the current culture.
          HEHandler._dtCertificateExpiryDate = Convert.ToDateTime(memberPublicCertificate.GetExpirationDateString());
        }

        // At DateTime.MinValue, expiry minus business date is many years, larger than any reminder
        // count, so no expiry warning appears until the business date is set.
        HEHandler._dtBusinessDate = DateTime.MinValue;
        DAPLogger = LogWriter.GetInstance(AppConfigManager, "DAP", out isNewlyCreated);

        // A logger that did not start makes setup fail here, and the catch below records that in
        // the event log.
        if (LogWriter.isLoggerInstanceStarted == false) {
          throw new Exception("Unable to Write Logs");
        }

        // HEHandler reports back through these callbacks: interactive bytes go to
        // InteraciveDataReceiver, broadcast bytes to BroadcastReceiver, a logout notice to
        // LogoutNotificationReceiver, and link status to DisconnectNotify.
        m_HEHandler = new HEHandler(new NetDataCallback(InteraciveDataReceiver),
                                    new NetDataCallback(BroadcastReceiver), LogoutNotificationReceiver,
                                    DisconnectNotify);
        LoggedinClients = new Dictionary<string, DAPService>();
        // The queue must exist before DisconnectNotifyHandler starts on the next line, because
        // that loop reads it straight away.
        _disconnectStatusReceiver = new iQueueHandler<ConnectStatus>();
        Task.Run(() => DisconnectNotifyHandler());
        MemberUserMap = new Dictionary<string, List<string>>();
        _bcastHandler = DAPBSHandler.GetInstance();
        // BroadcastTimerMonitor and InteractiveHeartBeatMonitor loop for the life of the process,
        // each watching one host link for silence.
        Task.Run(() => BroadcastTimerMonitor());
        Task.Run(() => InteractiveHeartBeatMonitor());
        DAPLogger.writeToGeneralLog("DAP Initialized Successfully.",
                                    ".cctor", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
      }
      catch (Exception ex) {
        CommonMethods.LogToEventViewer(ex, "NDS-CALL DAPService");
        LogWriter.GetInstance().writeToExceptionLog(ex, ".cctor");
        throw;
      }
    }

    /// <summary>
    /// Central router for interactive host messages. The whole body holds the LoggedinClients lock,
    /// so routing, removals and forced logouts are serialised with Login, Register, DeRegister and
    /// ReRegister. It reads user, message and member numbers from the header, then tries the
    /// special message numbers in order: 8888, the 813/827/815 replies, 161, 811 and 997. Most of
    /// these end with return; anything left is routed by the activity code at bytes 34 to 37 or to
    /// the header's user. Exceptions are logged and the message is dropped.
    /// </summary>
    private static void InteraciveDataReceiver(byte[] Data) {
      try {
        DAPLogger.writeToGeneralLog(string.Format("Message  {0}  Received in InteraciveDataReceiver in DAPService at  {1}",
                                                  Encoding.ASCII.GetString(Data, 10, 4),
                                                  DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss.fff")),
                                    "InteraciveDataReceiver", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
        DAPLogger.writeToInteractiveLog(Data);
        lock (LoggedinClients) {
          lastInteractiveMessageTime = DateTime.Now;
          var _userId = MessageHelper.GetUserNumberFromHeader(Data).ToString();
          Int16 _messageNumber = MessageHelper.GetMessageNumberfromHostMessage(Data);
          // The header is read as ASCII, and characters 48 to 55 are trimmed and parsed. So
          // "00001234" becomes 1234, and its ToString "1234" matches the keys Login builds from
          // its Int32 argument. Blank or non-numeric text throws here, and the outer catch drops
          // the message.
          var _memberNumber = Convert.ToInt32(Encoding.ASCII.GetString(Data, 0, MessageHelper.HeaderLength).Substring(48, 8).Trim());
          // Dropped after the timestamp above, so these messages still count as interactive
          // activity for the heartbeat monitor.
          if (_messageNumber == 8888) {
            return;
          }

          // For these replies the key comes from the body text before the first '~', not from the
          // header. For 813 and 827 the header's correlation id is appended, so body "D01~…" with
          // correlation id "42" gives key "D0142". A body with no '~' makes IndexOf return -1,
          // Substring throws, and the reply is dropped.
          if (_messageNumber == 813 || _messageNumber == 827 || _messageNumber == 815) {
            var objCallMessage = MessageHelper.GetMessageFromBytes(Data);
            var index = objCallMessage.Message.IndexOf('~');
            if (_messageNumber == 813 || _messageNumber == 827) {
              lastBroadcastMessageTime = DateTime.Now;
              _userId = objCallMessage.Message.Substring(0, index) +
                        MessageHelper.GetCorelationIdFromHeader(Data);
            }
            else {
              _userId = objCallMessage.Message.Substring(0, index);
              var replyFields = objCallMessage.Message.Split('~');
              if (Convert.ToInt32(replyFields[replyFields.Length - 2]) != 0) {
                // If ReturnStatus != 0
                LoggedinClients[_userId].CurrLoginStatus = DAPLoginStatus.LOGGED_IN;
              }
            }

            // The status is the second-to-last field because the body ends with '~': "D01~X~3~"
            // splits into "D01", "X", "3" and "", giving 3. A non-zero status for a known key
            // delivers the reply and then removes the session from both maps. A zero status falls
            // through and, unless the activity code says otherwise, is routed later by the key
            // built above.
            var strFields = objCallMessage.Message.Split('~');
            if (Convert.ToInt32(strFields[strFields.Length - 2]) != 0 &&
                LoggedinClients.ContainsKey(_userId)) {
              LoggedinClients[_userId].EnqueueData(Data);
              LoggedinClients.Remove(_userId);
              DAPLogger.writeToGeneralLog("Loggedinclient at InteraciveDataReceiver removed" + _userId,
                                          "InteraciveDataReceiver", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
              var MemberNumber = _memberNumber.ToString();
              if (!string.IsNullOrEmpty(MemberNumber)) {
                if (MemberUserMap.ContainsKey(MemberNumber)) {
                  MemberUserMap[MemberNumber].Remove(_userId);
                  DAPLogger.writeToGeneralLog("Memberusermap at InteraciveDataReceiver removed" + _userId,
                                              "InteraciveDataReceiver", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
                }
                else {
                  LogWriter.GetInstance().writeToGeneralLog("Member No Not Found during logoff",
                                                            "InteraciveDataReceiver", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
                }
              }

              return; // To Make sure one message only goes to one client
            }
          }

          // A 161 message is delivered to the header's user. Unless body field 2 is "SUSP", that
          // session is then removed from both maps. For an unknown user the message falls through
          // to the activity and user checks below.
          if (_messageNumber == 161) {
            var objCallMessage = MessageHelper.GetMessageFromBytes(Data);
            if (LoggedinClients.ContainsKey(_userId)) {
              LoggedinClients[_userId].EnqueueData(Data);
              if (objCallMessage.Message.Split('~')[2] != "SUSP") {
                DAPLogger.writeToGeneralLog("user " + _userId +
                                            " LogOff Message received...So Removing Dealer from DAP",
                                            "InteraciveDataReceiver", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
                LoggedinClients.Remove(_userId);
                var MemberNumber = MemberUserMap.Where(x => x.Value.Contains(_userId)).SingleOrDefault().Key;
                if (!string.IsNullOrEmpty(MemberNumber)) {
                  if (MemberUserMap.ContainsKey(MemberNumber)) {
                    MemberUserMap[MemberNumber].Remove(_userId);
                  }
                  else {
                    LogWriter.GetInstance().writeToGeneralLog("Member No Not Found during logoff",
                                                              "InteraciveDataReceiver", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
                  }
                }
                else {
                  LogWriter.GetInstance().writeToGeneralLog("Member No Not Found during logoff",
                                                            "InteraciveDataReceiver", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
                }
              }
              return;
            }
          }

          // Only a zero status with first field "SGNF" triggers the global shutdown. Every session
          // has its Faulted and Closing handlers detached, is sent ForcelogOut and is dropped from
          // broadcast; then both maps are cleared and HEHandler handles the DAP logoff. A failure
          // for one client is logged and the loop moves on. Any other 811 falls through to normal
          // routing.
          if (_messageNumber == 811) {
            DAPLogger.writeToGeneralLog("LUDD LogOff message received",
                                        "InteraciveDataReceiver", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
            var objCallMessage = MessageHelper.GetMessageFromBytes(Data);
            var strFields = objCallMessage.Message.Split('~');
            if (Convert.ToInt32(strFields[strFields.Length - 2]) == 0 &&
                strFields[0] == "SGNF") {
              // The keys are not changed inside the loop; removal happens in one Clear afterwards,
              // because changing a Dictionary while enumerating it throws.
              foreach (var user in LoggedinClients.Keys) {
                try {
                  // Detaching first means a channel that closes after ForcelogOut does not call
                  // ChannelFaulted or ChannelClosing through these two events.
                  LoggedinClients[user]._clientContext.Channel.Faulted -=
                    new EventHandler(LoggedinClients[user].ChannelFaulted);
                  LoggedinClients[user]._clientContext.Channel.Closing -=
                    new EventHandler(LoggedinClients[user].ChannelClosing);
                  DAPLogger.writeToGeneralLog("Logging of User :  " + user + "  using ForceLogout",
                                              "InteraciveDataReceiver", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
                  LoggedinClients[user]._clientCallback.ForcelogOut();
                  DAPBSService.DeRegister(user);
                }
                catch (Exception e) {
                  DAPLogger.writeToExceptionLog(e, "InteraciveDataReceiver");
                  DAPLogger.writeToGeneralLog("Error in sending Force Logout for user : " + user,
                                              "InteraciveDataReceiver", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
                }
              }

              // With IsDAPLoggedIn false, neither heartbeat monitor disconnects a link until it
              // becomes true again.
              HEHandler.IsDAPLoggedIn = false;
              LoggedinClients.Clear();
              MemberUserMap.Clear();
              m_HEHandler.handleDAPLogoff();
              return;
            }
          }

          // Body field 2 decides the scope. "1011" delivers the message, then removes just the
          // header's user from both maps and from broadcast. "1001" force-logs-out every session
          // and clears both maps. Other values, or "1011" for an unknown user, fall through to
          // normal routing.
          if (_messageNumber == 997) {
            var objCallMessage = MessageHelper.GetMessageFromBytes(Data);
            var strFields = objCallMessage.Message.Split('~');
            if (strFields[2] == "1011") {
              if (LoggedinClients.ContainsKey(_userId)) {
                DAPLogger.writeToGeneralLog("user " + _userId +
                                            " LogOff Error Message 997 received...So Removing Dealer from DAP",
                                            "InteraciveDataReceiver", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
                LoggedinClients[_userId].EnqueueData(Data);
                LoggedinClients.Remove(_userId);
                DAPBSService.DeRegister(_userId);
                var MemberNumber = MemberUserMap.Where(x => x.Value.Contains(_userId)).SingleOrDefault().Key;
                if (!string.IsNullOrEmpty(MemberNumber)) {
                  if (MemberUserMap.ContainsKey(MemberNumber)) {
                    MemberUserMap[MemberNumber].Remove(_userId);
                  }
                  else {
                    LogWriter.GetInstance().writeToGeneralLog("Member No Not Found during register",
                                                              "InteraciveDataReceiver", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
                  }
                }
                else {
                  LogWriter.GetInstance().writeToGeneralLog("Member No Not Found during register",
                                                            "InteraciveDataReceiver", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
                }
                return;
              }
            }
            else if (strFields[2] == "1001") {
              // Parallel.ForEach returns only after every client is handled, and this thread keeps
              // the LoggedinClients lock meanwhile. So no writer that takes the lock can change
              // the dictionary while the workers read it.
              Parallel.ForEach(LoggedinClients.Keys, (user) => {
                try {
                  DAPLogger.writeToGeneralLog("Logging of User :  " + user +
                                              "  using ForceLogout as 997 message Received", "InteraciveDataReceiver",
                                              Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
                  LoggedinClients[user]._clientCallback.ForcelogOut();
                  DAPBSService.DeRegister(user);
                }
                catch (Exception e) {
                  DAPLogger.writeToExceptionLog(e, "InteraciveDataReceiver");
                  DAPLogger.writeToGeneralLog("Error in sending Force Logout for user : " + user,
                                              "InteraciveDataReceiver", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
                }
              });
              LoggedinClients.Clear();
              MemberUserMap.Clear();
              return;
            }
          }

          // Bytes 34 to 37 of the header, read as ASCII, select broadcast-style delivery. With a
          // member number the message goes to that member's sessions; with member 0 it goes to
          // every session. Each recipient gets its own copy of the bytes.
          var activityString = Encoding.ASCII.GetString(Data, 34, 4);
          if (activityString == "MMBR" || activityString == "LUDD" || activityString == "GRUP" ||
              activityString == "MBRS" || activityString == "LDRS") {
            if (_memberNumber != 0) {
              SendMemberMessage(_memberNumber, Data);
            }
            else {
              // Each session's consumer works on its own copy, so the per-session user-indicator
              // rewrite in dataReceiver always starts from the original bytes.
              Parallel.ForEach(LoggedinClients.Keys, (user) => {
                try {
                  var sendCopy = new byte[Data.Length];
                  Buffer.BlockCopy(Data, 0, sendCopy, 0, Data.Length);
                  LoggedinClients[user].EnqueueData(sendCopy);
                  DAPLogger.writeToGeneralLog("Message Enqued in client Queue in " +
                                              "InteraciveDataReceiver method for User : " + user +
                                              " Message No. : " + _messageNumber,
                                              "InteraciveDataReceiver", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
                }
                catch (Exception e) {
                  DAPLogger.writeToExceptionLog(e, "InteraciveDataReceiver");
                  DAPLogger.writeToGeneralLog("Error in sending GRUP message for user : " + user,
                                              "InteraciveDataReceiver", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
                }
              });
            }
          }
          else {
            // Everything else is delivered to one key: the header's user number, or for
            // zero-status 813/827/815 replies the key built from the body. Unknown keys are logged
            // and the message is dropped.
            if (LoggedinClients.ContainsKey(_userId)) {
              LoggedinClients[_userId].EnqueueData(Data);
              DAPLogger.writeToGeneralLog("Message Enqued in client Queue in " +
                                          "InteraciveDataReceiver method for User : " + _userId +
                                          " Message No. : " + _messageNumber,
                                          "InteraciveDataReceiver", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
            }
            else {
              DAPLogger.writeToGeneralLog("Message not enqued in InteraciveDataReceiver queue as " +
                                          "user is not logged in : " + _userId + " Message No. : " +
                                          _messageNumber, "InteraciveDataReceiver",
                                          Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
            }
          }
        }
      }
      catch (Exception e) {
        DAPLogger.writeToExceptionLog(e, "InteraciveDataReceiver");
      }
    }

    /// <summary>
    /// Fan-out to one member. It is called from InteraciveDataReceiver while that holds the
    /// LoggedinClients lock, and it takes the MemberUserMap lock second, the same order as
    /// Register, DeRegister and ChannelClosing. A member missing from the map sends nothing. A
    /// listed key with no LoggedinClients entry throws inside its worker, which logs it without
    /// affecting the other users.
    /// </summary>
    private static void SendMemberMessage(Int32 _memberNumber, byte[] Data) {
      var MemberNumber = _memberNumber.ToString();
      Int16 _messageNumber = MessageHelper.GetMessageNumberfromHostMessage(Data);
      lock (MemberUserMap) {
        var users = new List<string>();
        if (MemberUserMap.ContainsKey(MemberNumber)) {
          users = MemberUserMap[MemberNumber];
          Parallel.ForEach(users, (user) => {
            try {
              var sendCopy = new byte[Data.Length];
              Buffer.BlockCopy(Data, 0, sendCopy, 0, Data.Length);
              DAPLogger.writeToGeneralLog("Message Enqued in client Queue in " +
                                          "InteraciveDataReceiver method for member " + _memberNumber +
                                          " for User : " + user + " Message No. : " + _messageNumber,
                                          "SendMemberMessage", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
              LoggedinClients[user].EnqueueData(sendCopy);
              DAPLogger.writeToGeneralLog("Message Enqued in client Queue in " +
                                          "InteraciveDataReceiver method for User : " + user +
                                          " Message No. : " + _messageNumber,
                                          "SendMemberMessage", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
            }
            catch (Exception e) {
              DAPLogger.writeToExceptionLog(e, "SendMemberMessage");
              DAPLogger.writeToGeneralLog("Error in sending MMBR message for user : " + user,
                                          "SendMemberMessage", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
            }
          });
        }
      }
    }

    /// <summary>
    /// The timestamp is refreshed before conversion, so even a packet that fails to convert counts
    /// as activity for BroadcastTimerMonitor. The converted bytes go to DAPBSHandler whole; no
    /// per-user routing happens here.
    /// </summary>
    private static void BroadcastReceiver(byte[] data) {
      try {
        lastBroadcastMessageTime = DateTime.Now;
        DAPLogger.writeToBroadcastLog("TCP Message Received from H.E");

        data = MessageHelper.ConvertTcpMessagetoNormalMessage(data);

        DAPLogger.writeToBroadcastLog("Message Received from H.E");
        DAPLogger.writeToBroadcastLog(data);
        _bcastHandler.SendBCastData(data);
      }
      catch (Exception e) {
        DAPLogger.writeToExceptionLog(e, "BroadcastReceiver");
      }
    }

    /// <summary>
    /// Client-to-host path, the reverse of dataReceiver: the client's encrypted bytes are decrypted
    /// and passed to HEHandler.Send. SUCCESS means only that HEHandler.Send returned without
    /// throwing. A FaultException&lt;DAPException&gt; is logged and rethrown unchanged. Any other
    /// exception becomes a DAPException fault with ErrorCode DAPError, the original message, inner
    /// exception text and stack trace, under a fixed reason.
    /// </summary>
    public ErrorCodes Send(byte[] Data) {
      try {
        EncryptDecrypt objDataCrypt = new EncryptDecrypt();
        DAPLogger.writeToGeneralLog("Message  before decryption ",
                                    "Send", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
        byte[] decryptedData = objDataCrypt.DecryptBytes(Data);
        DAPLogger.writeToGeneralLog("Message  After decryption ",
                                    "Send", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
        DAPLogger.writeToGeneralLog(string.Format("Message  {0}  Received in Send at  {1}",
                                                  Encoding.ASCII.GetString(decryptedData, 10, 4),
                                                  DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss.fff")),
                                    "Send", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
        m_HEHandler.Send(decryptedData);
        DAPLogger.writeToGeneralLog(string.Format("Message {0} sent in Send at  {1}",
                                                  Encoding.ASCII.GetString(decryptedData, 10, 4),
                                                  DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss.fff")),
                                    "Send", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
      }
      catch (FaultException<DAPException> e) {
        DAPLogger.writeToExceptionLog(e, "Send");
        throw e;
      }
      catch (Exception e) {
        DAPLogger.writeToExceptionLog(e, "Send");
        var exInfo = new DAPException();
        exInfo.ErrorCode = (short)ErrorCodes.DAPError;
        exInfo.Message = e.Message;
        if (e.InnerException != null) {
          exInfo.InnerExceptionMessage = e.InnerException.ToString();
        }

        exInfo.StackTrace = e.StackTrace;
        throw new FaultException<DAPException>(exInfo,
            new FaultReason("Error occurred in Interactive communication. Please try again."));
      }

      return ErrorCodes.SUCCESS;
    }

    /// <summary>
    /// First call of a session. For a new name it wires up this instance, files it under the name
    /// in LoggedinClients and under the member in MemberUserMap, marks it LOGIN_IN_PROGRESS and
    /// forwards the login bytes through Send. SUCCESS means only that the bytes were passed on; the
    /// session stays in progress until Register. A name already present is answered from that
    /// session's status: LOGGED_IN gives AlreadyLoggedIn, LOGGED_OUT gives ERROR, anything else
    /// gives LoggingInFromOtherTerminal.
    /// </summary>
    public ErrorCodes Login(string userName, byte[] Data, Int32 membernumber) {
      try {
        // This check runs outside the lock. If two calls with one name race, the second Add at the
        // locked step throws ArgumentException, and the general catch turns it into a DAPError
        // fault.
        if (!LoggedinClients.ContainsKey(userName)) {
          DAPLogger.writeToGeneralLog(string.Format("Login Received for user : {0} at  {1}",
                                                    userName, DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss.fff")),
                                      "Login", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
          _dataReceiver = new iQueueHandler<byte[]>();
          _clientCallback = CurrentCallback;
          _clientContext = OperationContext.Current;
          // Both Closing events lead to ChannelClosing; reconStarted makes the second of them a
          // no-op for one disconnect.
          OperationContext.Current.Channel.Faulted += new EventHandler(ChannelFaulted);
          OperationContext.Current.Channel.Closing += new EventHandler(ChannelClosing);
          OperationContext.Current.InstanceContext.Closing += new EventHandler(ChannelClosing);
          sessionStarted = true;
          // dataReceiver and DisconnectNotifyHandler read syncObject at the moment they lock, so
          // both use the object set here.
          syncObject = new object();
          // The consumer starts before _userId is set below. It reads _userId per message, and the
          // queue is still empty because the session is not yet in LoggedinClients.
          Task.Run(() => dataReceiver());
          _userId = userName;
          _userName = userName;
          _memberId = membernumber;
          // a DAPLogOff closed the broadcast service: host it again for this sign-in
          _bcastHandler = DAPBSHandler.GetInstance();
          var MemberNumber = membernumber.ToString();
          clientConnected = true;
          lock (LoggedinClients) {
            LoggedinClients.Add(userName, this);
            DAPLogger.writeToGeneralLog("Loggedinclient at Login Added" + userName,
                                        "Login", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
          }

          lock (MemberUserMap) {
            if (MemberUserMap.ContainsKey(MemberNumber)) {
              MemberUserMap[MemberNumber].Add(userName);
              DAPLogger.writeToGeneralLog("Memberusermap at Login Added" + userName,
                                          "Login", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
            }
            else {
              var UserIds = new List<string>();
              UserIds.Add(userName);
              DAPLogger.writeToGeneralLog("Memberusermap at Login Added" + userName,
                                          "Login", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
              MemberUserMap.Add(MemberNumber, UserIds);
            }
          }

          _currLoginStatus = DAPLoginStatus.LOGIN_IN_PROGRESS;
          Send(Data);
          return ErrorCodes.SUCCESS;
        }

        return LoggedinClients[userName]._currLoginStatus == DAPLoginStatus.LOGGED_IN
                 ? ErrorCodes.AlreadyLoggedIn
                 : LoggedinClients[userName]._currLoginStatus == DAPLoginStatus.LOGGED_OUT
                   ? ErrorCodes.ERROR
                   : ErrorCodes.LoggingInFromOtherTerminal;
      }
      catch (FaultException<DAPException> e) {
        throw e;
      }
      catch (Exception e) {
        DAPLogger.writeToExceptionLog(e, "Login");
        var exInfo = new DAPException();
        exInfo.ErrorCode = (short)ErrorCodes.DAPError;
        exInfo.Message = e.Message;
        if (e.InnerException != null) {
          exInfo.InnerExceptionMessage = e.InnerException.ToString();
        }

        exInfo.StackTrace = e.StackTrace;
        throw new FaultException<DAPException>(exInfo, new FaultReason(exInfo.Message));
      }
    }

    /// <summary>
    /// Second step of sign-in, allowed only while both host links are up. Under both locks, in the
    /// usual order, it moves the session from login name to user number in LoggedinClients and in
    /// its member's list, stores the correlation id and marks LOGGED_IN. Example: after
    /// Login("DLR1", …, 1234), Register("DLR1", "D01", 42) leaves LoggedinClients["D01"] and
    /// MemberUserMap["1234"] = ["D01"]. If userNumber is already a key, Add throws and the catch
    /// returns ERROR.
    /// </summary>
    public ErrorCodes Register(string userName, string userNumber, Int32 corelationId) {
      lock (LoggedinClients) {
        lock (MemberUserMap) {
          try {
            if (isBroadcastConnected == true && isInteractiveConnected == true) {
              if (LoggedinClients.ContainsKey(userName)) {
                DAPLogger.writeToGeneralLog("Loggedinclient at register removed" + userName,
                                            "Register", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
                LoggedinClients.Remove(userName);
              }
              LoggedinClients.Add(userNumber, this);
              DAPLogger.writeToGeneralLog("Loggedinclient at register added" + userNumber,
                                          "Register", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
              _corelationId = corelationId;
              _userId = userNumber;
              _currLoginStatus = DAPLoginStatus.LOGGED_IN;
              // This may be the first LOGGED_IN session, and BroadcastTimerMonitor ignores silence
              // while none exists. Refreshing the broadcast clock keeps an old timestamp from
              // counting as a gap at the next check.
              lastBroadcastMessageTime = DateTime.Now;
              var MemberNumber = MemberUserMap.Where(x => x.Value.Contains(userName)).SingleOrDefault().Key;
              if (!string.IsNullOrEmpty(MemberNumber)) {
                if (MemberUserMap.ContainsKey(MemberNumber)) {
                  MemberUserMap[MemberNumber].Remove(userName);
                  DAPLogger.writeToGeneralLog("Memberusermap at register removed" + userName,
                                              "Register", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
                  MemberUserMap[MemberNumber].Add(userNumber);
                  DAPLogger.writeToGeneralLog("Memberusermap at register added" + userNumber,
                                              "Register", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
                }
                else {
                  DAPLogger.writeToGeneralLog("Member No. Not Found during register",
                                              "Register", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
                }
              }
              else {
                DAPLogger.writeToGeneralLog("Member No. Not Found during register",
                                            "Register", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
              }
            }
            else {
              DAPLogger.writeToGeneralLog(
                  "Registering to DAP Failed with - BroadcastConnected : '{0}'," +
                  "InteractiveConnected : '{1}',BroadcastConnected : '{2}'," +
                  "BroadcastConnected : '{3}',", "Register", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
              return ErrorCodes.ERROR;
            }
          }
          catch (Exception e) {
            DAPLogger.writeToExceptionLog(e, "Register");
            return ErrorCodes.ERROR;
          }
        }
      }

      return ErrorCodes.SUCCESS;
    }

    /// <summary>
    /// Client-initiated logout for a user key; an unknown key returns SUCCESS with nothing changed.
    /// Otherwise this instance's consumer is stopped, status becomes LOGGED_OUT, the key leaves
    /// both maps and broadcast, and the identity fields are cleared. Only the channel's Faulted and
    /// Closing handlers are detached. A later InstanceContext closing still runs ChannelClosing,
    /// which looks up the cleared "" key, finds nothing and removes nothing.
    /// </summary>
    public ErrorCodes DeRegister(string userNumber) {
      lock (LoggedinClients) {
        lock (MemberUserMap) {
          try {
            if (LoggedinClients.ContainsKey(userNumber)) {
              sessionStarted = false;
              _dataReceiver.Set();
              Thread.Sleep(10);
              OperationContext.Current.Channel.Faulted -=
                new EventHandler(LoggedinClients[userNumber].ChannelFaulted);
              OperationContext.Current.Channel.Closing -=
                new EventHandler(LoggedinClients[userNumber].ChannelClosing);
              _currLoginStatus = DAPLoginStatus.LOGGED_OUT;
              LoggedinClients.Remove(userNumber);
              DAPBSService.DeRegister(userNumber);
              var MemberNumber = MemberUserMap.Where(x => x.Value.Contains(userNumber)).SingleOrDefault().Key;
              if (!string.IsNullOrEmpty(MemberNumber)) {
                if (MemberUserMap.ContainsKey(MemberNumber)) {
                  MemberUserMap[MemberNumber].Remove(userNumber);
                }
                else {
                  DAPLogger.writeToGeneralLog("Member No Not Found during register",
                                              "DeRegister", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
                }
              }
              else {
                DAPLogger.writeToGeneralLog("Member No Not Found during register",
                                            "DeRegister", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
              }
              _userName = _userId = "";
            }
          }
          catch (Exception e) {
            DAPLogger.writeToExceptionLog(e, "DeRegister");
            return ErrorCodes.ERROR;
          }
        }
      }

      return ErrorCodes.SUCCESS;
    }

    /// <summary>
    /// Reconnection path: a new session on a new channel takes over an existing key. It succeeds
    /// only if the key exists, both host links are up, the old session is disconnected and the
    /// correlation id matches. The old handlers are detached (errors ignored), a fresh queue and
    /// consumer are set up, identity and status are copied, queued messages are moved across and
    /// the dictionary entry is replaced. MemberUserMap is untouched because the key does not
    /// change. On refusal the result names the link that is down, or is ERROR when both are up.
    /// </summary>
    public ReRegisterErrorCodes ReRegister(string userNumber, Int32 corelationId) {
      try {
        DAPLogger.writeToGeneralLog("Reregister request with User Number : " + userNumber +
                                    " CorelationId : " + corelationId + "  and existing Corelation Id in DAP : " +
                                    (LoggedinClients.ContainsKey(userNumber)
                                     ? LoggedinClients[userNumber]._corelationId.ToString()
                                     : "User Id not found"),
                                    "ReRegister", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
        lock (LoggedinClients) {
          if (LoggedinClients.ContainsKey(userNumber) && isInteractiveConnected && isBroadcastConnected &&
              !LoggedinClients[userNumber].clientConnected &&
              corelationId == LoggedinClients[userNumber]._corelationId) {
            var oldClient = LoggedinClients[userNumber];
            try {
              LoggedinClients[userNumber]._clientContext.Channel.Faulted -=
                new EventHandler(LoggedinClients[userNumber].ChannelFaulted);
              LoggedinClients[userNumber]._clientContext.Channel.Closing -=
                new EventHandler(LoggedinClients[userNumber].ChannelClosing);
            }
            catch { }

            _dataReceiver = new iQueueHandler<byte[]>();
            sessionStarted = true;
            reconStarted = false;
            _clientCallback = CurrentCallback;
            _clientContext = OperationContext.Current;
            Task.Run(() => dataReceiver());
            LoggedinClients.Remove(userNumber);
            clientConnected = true;
            _userName = oldClient._userName;
            _userId = oldClient._userId;
            _corelationId = oldClient._corelationId;
            _currLoginStatus = oldClient._currLoginStatus;
            // messages routed to the old session while the client was away wait in its queue
            while (oldClient._dataReceiver.Count > 0) {
              EnqueueData(oldClient._dataReceiver.Dequeue());
            }
            LoggedinClients.Add(userNumber, this);
            // The old session's pending ChannelClosing wait compares its captured token with the
            // one on the session now under the key. It finds this fresh, different value and
            // leaves the new session alone.
            _disconnectTS = CommonFunctions.GenerateRandomNumber(1, Int32.MaxValue);
            OperationContext.Current.Channel.Faulted += new EventHandler(ChannelFaulted);
            OperationContext.Current.Channel.Closing += new EventHandler(ChannelClosing);
            OperationContext.Current.InstanceContext.Closing += new EventHandler(ChannelClosing);
            DAPLogger.writeToGeneralLog("ReRegister Successful for User : " + userNumber +
                                        "  and Corelation Id is : " + _corelationId,
                                        "ReRegister", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
            return ReRegisterErrorCodes.SUCCESS;
          }

          DAPLogger.writeToGeneralLog(
              $"ReRegister for client '{userNumber}' failed with conditions, " +
              $"Client Logged in : '{LoggedinClients.ContainsKey(userNumber)}' , " +
              $"Interactive Connected : '{isInteractiveConnected}' , Broadcast Connected : '{isBroadcastConnected}' , " +
              $"client Connected : {(LoggedinClients.ContainsKey(userNumber) ? LoggedinClients[userNumber].clientConnected.ToString() : "")} , " +
              $"corelationId matched : {(corelationId == (LoggedinClients.ContainsKey(userNumber) ? LoggedinClients[userNumber]._corelationId : 0) ? "true" : "false")}",
              "ReRegister",
              Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
          // The link checks run only after the main test failed, so a caller with a wrong
          // correlation id still gets a link code when a link is down.
          if (isInteractiveConnected == false && isBroadcastConnected == false)
            return ReRegisterErrorCodes.II_BB_DISC;
          if (isInteractiveConnected == false) return ReRegisterErrorCodes.INTERACTIVE_DISC;
          if (isBroadcastConnected == false) return ReRegisterErrorCodes.BROADCAST_DISC;
          return ReRegisterErrorCodes.ERROR;
        }
      }
      catch (Exception e) {
        DAPLogger.writeToExceptionLog(e, "ReRegister");
      }

      return ReRegisterErrorCodes.ERROR;
    }

    /// <summary>
    /// Only logs the call; it refreshes neither host timestamp nor any session state.
    /// </summary>
    public void HeartBeat() {
      try {
        DAPLogger.writeToGeneralLog("Heart beat received from user " + _userId,
                                    "HeartBeat", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
      }
      catch (Exception e) {
        DAPLogger.writeToExceptionLog(e, "HeartBeat");
      }
    }

    /// <summary>
    /// Token for the reconnection wait. ChannelClosing stores a new random value here and captures
    /// it, ReRegister stores another, and the wait acts only if the session under the key still
    /// carries the captured value.
    /// </summary>
    private Int32 _disconnectTS = 0;

    /// <summary>
    /// Marks the session stopped and disconnected and aborts the channel. It leaves the maps alone,
    /// so removal is left to other paths such as the ChannelClosing wait.
    /// </summary>
    private void ChannelFaulted(object sender, EventArgs e) {
      try {
        sessionStarted = false;
        clientConnected = false;
        _clientContext.Channel.Abort();
      }
      catch (Exception ex) {
        DAPLogger.writeToExceptionLog(ex, "ChannelFaulted");
      }
    }

    /// <summary>
    /// Starts the reconnection grace period for this session, once per disconnect; the key is the
    /// user number when LOGGED_IN, else the login name. After detaching handlers and stopping the
    /// consumer it waits in the background. If the same disconnected session is still filed under
    /// the key afterwards, and the interactive link and DAP connection are up, it sends a host
    /// logoff for LOGGED_IN users, removes the session from both maps and broadcast, and clears its
    /// identity. If the links are down it only logs, and the session stays filed.
    /// </summary>
    private void ChannelClosing(object sender, EventArgs e) {
      try {
        if (!reconStarted) {
          reconStarted = true;
          var userid = _currLoginStatus == DAPLoginStatus.LOGGED_IN ? _userId : _userName;

          try {
            _clientContext.Channel.Faulted -= new EventHandler(LoggedinClients[userid].ChannelFaulted);
            _clientContext.Channel.Closing -= new EventHandler(LoggedinClients[userid].ChannelClosing);
          }
          catch (Exception ex) {
            DAPLogger.writeToExceptionLog(ex, "ChannelClosing");
            DAPLogger
              .writeToGeneralLog("Error in Unsubscribing faulted events for user : " + _userId, "ChannelClosing",
                                 Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
          }

          sessionStarted = false;
          clientConnected = false;
          var disconnectTS = _disconnectTS =
                               CommonFunctions.GenerateRandomNumber(1, int.MaxValue);
          Task.Run(() => {
            try {
              DAPLogger.writeToGeneralLog(String.Format("Client '{0}' Channel Faulted", userid), "ChannelClosing",
                                          Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
              _dataReceiver.Set();
              var autoReconnectnAttempts = 5;
              var autoReconnectInitialInterval = 1500;
              var openTimeOut = 5000;
              CommonMethods.GetAutoReconnectSettings(ref autoReconnectnAttempts, ref autoReconnectInitialInterval,
                                                     ref openTimeOut);
              // With the defaults, 5 × 1500 + 1500 = 9000 ms; GetAutoReconnectSettings may replace
              // all three values.
              int totalReconWait = autoReconnectnAttempts * autoReconnectInitialInterval +
                                   autoReconnectInitialInterval;
              DAPLogger.writeToGeneralLog(
                  String.Format("Client '{0}' Waiting for {1} to get reconnected to DAP.. ", userid,
                                totalReconWait), "ChannelClosing", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
              Thread.Sleep(TimeSpan.FromMilliseconds(totalReconWait));
              DAPLogger.writeToGeneralLog(String.Format("Client '{0}' out of sleep after {1} ", userid, totalReconWait),
                                          "ChannelClosing", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
              var localUsers = LoggedinClients;
              // The token test makes this wait act only on the session that started it. After a
              // ReRegister, the entry holds a new session with a different token and
              // clientConnected true, so nothing is removed.
              if (localUsers.ContainsKey(userid) && !localUsers[userid].clientConnected &&
                  disconnectTS == localUsers[userid]._disconnectTS) {
                DAPLogger.writeToGeneralLog(String.Format("Client '{0}' reconnection fail", userid), "ChannelClosing",
                                            Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
                if (!string.IsNullOrEmpty(userid)) {
                  // For a LOGGED_IN user, the interactive link gets one more chance before the
                  // logoff is given up. It is polled every 500 ms for up to attempts × interval,
                  // 7500 ms with the defaults.
                  if (!isInteractiveConnected && localUsers[userid].CurrLoginStatus == DAPLoginStatus.LOGGED_IN) {
                    var stopwatch = Stopwatch.StartNew();
                    while (!isInteractiveConnected && stopwatch.ElapsedMilliseconds <
                                                   autoReconnectnAttempts * autoReconnectInitialInterval) {
                      Thread.Sleep(500);
                    }
                  }

                  if (isInteractiveConnected && HEHandler.IsDAPConnected) {
                    lock (LoggedinClients) {
                      // Re-checked under the lock because the session may have been removed while
                      // this task slept.
                      if (LoggedinClients.ContainsKey(userid)) {
                        if (LoggedinClients[userid].CurrLoginStatus == DAPLoginStatus.LOGGED_IN) {
                          try {
                            // Only LOGGED_IN users get a host logoff; a session still in
                            // LOGIN_IN_PROGRESS is just removed. A send failure is logged, and the
                            // removal goes ahead.
                            m_HEHandler.Send(GetUserLogOffMessage(userid));
                            DAPLogger.writeToGeneralLog(String.Format("Client '{0}' logOff sent to H.E", userid),
                                                        "ChannelClosing", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
                          }
                          catch (Exception ex) {
                            DAPLogger.writeToExceptionLog(ex, "ChannelClosing");
                          }
                        }

                        LoggedinClients.Remove(userid);
                        lock (MemberUserMap) {
                          var MemberNumber = MemberUserMap.Where(x => x.Value.Contains(userid)).SingleOrDefault().Key;
                          if (!string.IsNullOrEmpty(MemberNumber)) {
                            MemberUserMap[MemberNumber].Remove(userid);
                          }
                        }

                        _currLoginStatus = DAPLoginStatus.LOGGED_OUT;
                        DAPBSService.DeRegister(userid);
                        DAPLogger.writeToGeneralLog(
                            String.Format("Client '{0}' Removed from DAP and Broadcast", userid), "ChannelClosing",
                            Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
                        _userName = _userId = "";
                        reconStarted = false;
                      }
                    }
                  }
                  else {
                    DAPLogger.writeToGeneralLog(
                        String.Format("Client '{0}' logOff not sent to H.E as Interactive not connected/DAP not logged in", userid),
                        "ChannelClosing", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
                  }
                }

              }
            }
            catch (Exception ex) {
              DAPLogger.writeToExceptionLog(ex, "ChannelClosing");
            }
          });
        }
      }
      catch (Exception ex) {
        DAPLogger.writeToExceptionLog(ex, "ChannelClosing");
      }
    }

    #region Notification Methods

    ////Dummy Method for keepalive with only service contract
    public static void DummyMethod(string s) {
      ;
    }

    private static iQueueHandler<ConnectStatus> _disconnectStatusReceiver;

    /// <summary>
    /// Consumer of link status changes, running forever. For each status it copies LoggedinClients
    /// under the lock, then notifies the copies in parallel outside it, skipping sessions whose
    /// callback is not Opened or that are disconnected. Each call holds that session's syncObject.
    /// Afterwards InteractiveFail and BroadcastFail also drop every user from broadcast and clear
    /// LoggedinClients; the disconnect and reconnect statuses only notify.
    /// </summary>
    private static void DisconnectNotifyHandler() {
      while (true) {
        try {
          while (_disconnectStatusReceiver.Count > 0) {
            var connStatus = _disconnectStatusReceiver.Dequeue();
            DAPLogger.writeToGeneralLog("DisconnectNotify called : " + connStatus.ToString(),
                                        "DisconnectNotifyHandler", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
            try {
              var localUsers = new Dictionary<string, DAPService>();
              lock (LoggedinClients) {
                // The copy lets slow client callbacks run without holding the lock, so Login and
                // the interactive router are not blocked by them.
                localUsers = new Dictionary<string, DAPService>(LoggedinClients);
              }
              DAPLogger.writeToGeneralLog("Start Notifying all users of " + connStatus.ToString(),
                                          "DisconnectNotifyHandler", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
              Parallel
                .ForEach(localUsers.Values, (client) => {
                  try {
                    DAPLogger
                      .writeToGeneralLog(
                        string.Format("Notifying user '{0}' of {1}", client._userId, connStatus.ToString()),
                        "DisconnectNotifyHandler", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
                    if (((ICommunicationObject) client._clientCallback).State == CommunicationState.Opened &&
                        client.clientConnected) {
                      DAPLogger
                        .writeToGeneralLog(string.Format("Before Notifying user  inner '{0}' of {1}", client._userId,
                                                         connStatus.ToString()), "DisconnectNotifyHandler",
                                           Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
                      lock (client.syncObject) {
                        client._clientCallback.ConnectionStatusChange(connStatus);
                      }
                      DAPLogger.writeToGeneralLog(string.Format("After Notifying user  inner '{0}' of {1}",
                                                                client._userId, connStatus.ToString()),
                                                  "DisconnectNotifyHandler", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
                    }
                  }
                  catch (Exception e) {
                    DAPLogger.writeToExceptionLog(e, "DisconnectNotifyHandler");
                  }
                });
            }
            catch (Exception e) {
              DAPLogger.writeToExceptionLog(e, "DisconnectNotifyHandler");
            }

            DAPLogger.writeToGeneralLog("End Notifying all users of " + connStatus.ToString(),
                                        "DisconnectNotifyHandler", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
            // Clearing comes after the notification, so clients are told of the failure before
            // their sessions are dropped; once cleared, ReRegister cannot find them.
            switch (connStatus) {
              case ConnectStatus.InteractiveFail:
              case ConnectStatus.BroadcastFail:
                lock (LoggedinClients) {
                  foreach (string userid in LoggedinClients.Keys) {
                    try {
                      DAPBSService.DeRegister(userid);
                    }
                    catch (Exception e) {
                      DAPLogger.writeToExceptionLog(e, "DisconnectNotifyHandler");
                    }
                  }

                  LoggedinClients.Clear();
                }
                break;
              case ConnectStatus.InteractiveDisconnect:
                break;
              case ConnectStatus.InteractiveReconnect:
                break;
            }
          }

          _disconnectStatusReceiver.Wait();
        }
        catch (Exception e) {
          DAPLogger.writeToExceptionLog(e, "DisconnectNotifyHandler");
        }
      }
    }

    /// <summary>
    /// Registered with HEHandler as its status callback. The flags change at once, before the
    /// queued notification reaches any client, so Register, ReRegister and the monitors see the new
    /// state immediately. The Fail statuses also clear IIHandler.mgtyList. Only flag updates and
    /// the enqueue happen here, so the reporting thread does not wait on clients.
    /// </summary>
    private static void DisconnectNotify(ConnectStatus connStatus) {
      try {
        DAPLogger.writeToGeneralLog("Connection status Enqueued :" + connStatus.ToString(), "DisconnectNotify",
                                    Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
        switch (connStatus) {
          case ConnectStatus.BroadcastDisconnect:
            isBroadcastConnected = false;
            break;
          case ConnectStatus.BroadcastFail:
            isBroadcastConnected = false;
            IIHandler.mgtyList.Clear();
            break;
          case ConnectStatus.BroadcastReconnect:
            isBroadcastConnected = true;
            break;
          case ConnectStatus.InteractiveDisconnect:
            isInteractiveConnected = false;
            break;
          case ConnectStatus.InteractiveFail:
            isInteractiveConnected = false;
            IIHandler.mgtyList.Clear();
            break;
          case ConnectStatus.InteractiveReconnect:
            isInteractiveConnected = true;
            break;
        }

        _disconnectStatusReceiver.Enqueue(connStatus);
      }
      catch (Exception e) {
        DAPLogger.writeToExceptionLog(e, "DisconnectNotify");
      }
    }

    /// <summary>
    /// Sends ForcelogOut to every session in parallel while holding the LoggedinClients lock, then
    /// clears it. A failing client is logged and the rest are still told. MemberUserMap and
    /// broadcast registrations are not touched here.
    /// </summary>
    private static void LogoutNotificationReceiver() {
      lock (LoggedinClients) {
        Parallel.ForEach(LoggedinClients.Values, (user) => {
          try {
            DAPLogger.writeToGeneralLog(string.Format("Force logout sending to '{0}'", user._userId),
                                        "LogoutNotificationReceiver", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
            user._clientCallback.ForcelogOut();
            DAPLogger.writeToGeneralLog(string.Format("Force logout sent to '{0}'", user._userId),
                                        "LogoutNotificationReceiver", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
          }
          catch (Exception e) {
            DAPLogger.writeToExceptionLog(e, "LogoutNotificationReceiver");
          }
        });

        LoggedinClients.Clear();
      }
    }

    /// <summary>
    /// Public entry to the same forced logout, used by DAPLogOff.
    /// </summary>
    public static void ForceLogout() {
      LogoutNotificationReceiver();
    }

    /// <summary>
    /// Builds the host logoff (message number 214) that ChannelClosing sends for a user who did not
    /// come back. The member is found by reverse lookup. The body is
    /// "userId~member~ORDR~Y~$~LUDD~", and the header is a HeaderCALL whose text
    /// IIHandler.MakeHeader finishes; the result is the first HeaderLength header bytes followed by
    /// the ASCII body. Example: user "D01", member "1234" and LUDD "L9" give
    /// "D01~1234~ORDR~Y~$~L9~", 21 characters, so MessageLength is "21". A user in no member list
    /// gives a null member, which concatenates as "", giving "D01~~ORDR~…".
    /// </summary>
    private byte[] GetUserLogOffMessage(string userId) {
      string MemberNumber;
      lock (MemberUserMap) {
        MemberNumber = MemberUserMap.Where(x => x.Value.Contains(userId)).SingleOrDefault().Key;
      }

      var appconfig = (ConfigApplication) AppConfigManager.AppConfig["CLIAPPDATA"];
      var messageBody = userId + "~" + MemberNumber + "~ORDR~Y~$~" + appconfig.LUDDNUMBER + "~";
      var message = new HeaderCALL();
      message.CorrelationId = "0123456789";
      message.EnvironmentIndicator = appconfig.ENVIRONMENT + appconfig.INSTANCE;
      message.GroupCode = "0";
      message.MemberNumber = MemberNumber;
      message.MessageEncryptionFlag = 'N';
      // Counted in characters, which equals the byte count because the body is encoded as ASCII,
      // one byte per character.
      message.MessageLength = messageBody.Length.ToString();
      message.MessageNumber = "214";
      message.SystemIndicator = 'M';
      message.UserNumber = userId;
      message.IP = "";
      message.LuddNumber = appconfig.LUDDNUMBER;
      message.Timestamp = "";
      message.MessageCode = "";
      message.MessageType = "";
      var header = Encoding.ASCII.GetBytes(message.GetHeaderForDAPLogin());
      header = IIHandler.MakeHeader(header, 214, messageBody.Length);
      var fullMessageBody = new byte[MessageHelper.HeaderLength + messageBody.Length];
      Buffer.BlockCopy(header, 0, fullMessageBody, 0, MessageHelper.HeaderLength);
      Buffer.BlockCopy(Encoding.ASCII.GetBytes(messageBody), 0, fullMessageBody, MessageHelper.HeaderLength,
                       messageBody.Length);
      return fullMessageBody;
    }
    #endregion Notification Methods

    #region Methods - Test

    /// <summary>
    /// Logs the DAP itself in to the host through HEHandler.LoginDAP, fetching the broadcast
    /// handler again first as Login does. Every exception becomes ERROR.
    /// </summary>
    public ErrorCodes DAPLogin() {
      try {
        _bcastHandler = DAPBSHandler.GetInstance();
        return m_HEHandler.LoginDAP(null);
      }
      catch (FaultException<DAPException> e) {
        DAPLogger.writeToExceptionLog(e, "DAPLogin");
        return ErrorCodes.ERROR;
      }
      catch (Exception e) {
        DAPLogger.writeToExceptionLog(e, "DAPLogin");
        return ErrorCodes.ERROR;
      }
    }

    /// <summary>
    /// Order matters: clients are forced out first, then the host session is closed, then the
    /// broadcast handler is disposed. The result of LogOffDAP is returned, exceptions become ERROR,
    /// and GC.Collect runs in finally on every path.
    /// </summary>
    public ErrorCodes DAPLogOff() {
      try {
        ForceLogout();
        ErrorCodes result = m_HEHandler.LogOffDAP();
        _bcastHandler.Dispose();
        return result;
      }
      catch (FaultException<DAPException> e) {
        DAPLogger.writeToExceptionLog(e, "DAPLogOff");
        return ErrorCodes.ERROR;
      }
      catch (Exception e) {
        DAPLogger.writeToExceptionLog(e, "DAPLogOff");
        return ErrorCodes.ERROR;
      }
      finally {
        GC.Collect();
      }
    }

    /// <summary>
    /// Counts only LOGGED_IN sessions, so clients between Login and Register are left out. A
    /// failure becomes a DAPException fault without an error code.
    /// </summary>
    public Int32 NofUsersLoggedIn() {
      try {
        return LoggedinClients.Where(x => x.Value.CurrLoginStatus == DAPLoginStatus.LOGGED_IN).Count();
      }
      catch (Exception e) {
        var exInfo = new DAPException();
        exInfo.Message = e.Message;
        exInfo.StackTrace = e.StackTrace;
        throw new FaultException<DAPException>(exInfo,
            new FaultReason("Error occurred in communication. Please try again."));
      }
    }

    /// <summary>
    /// Returns "" when the trusted flag is 'Y'. Otherwise the gap is expiry date minus business
    /// date, and text is returned only when that is at most CertificateExpiryReminderCount days:
    /// negative means expired, exactly zero means today, else the whole days from TimeSpan.Days.
    /// Example: reminder 10 with expiry 3 days 6 hours ahead gives "Certificate will Expire in 3
    /// day(s)". Six hours ahead is not exactly zero and gives "in 0 day(s)". A null expiry makes
    /// the lifted comparisons false, so "" is returned.
    /// </summary>
    public string CertificateExpiryDetails() {
      try {
        if (HEHandler.LuddTrustedFlag == 'Y') {
          return "";
        }

        if ((HEHandler._dtCertificateExpiryDate - HEHandler._dtBusinessDate) <=
            TimeSpan.FromDays(HEHandler.CertificateExpiryReminderCount)) {
          if ((HEHandler._dtCertificateExpiryDate - HEHandler._dtBusinessDate) < TimeSpan.FromDays(0)) {
            return $"Certificate has Expired";
          }

          if ((HEHandler._dtCertificateExpiryDate - HEHandler._dtBusinessDate) == TimeSpan.FromDays(0)) {
            return $"Certificate will Expire Today";
          }

          return $"Certificate will Expire in {(HEHandler._dtCertificateExpiryDate.Value - HEHandler._dtBusinessDate).Days} day(s)";
        }

        return "";
      }
      catch (Exception e) {
        DAPLogger.writeToExceptionLog(e, "CertificateExpiryDetails");
        return "";
      }
    }
    #endregion Methods - Test



    /// <summary>
    /// Watchdog for the broadcast link, with its interval in milliseconds from the HOSTBICONN
    /// HOST_HEARTBEAT_INTERVAL setting. After each sleep, the gap is the time since
    /// lastBroadcastMessageTime. If a LOGGED_IN session exists, the gap reached the interval, the
    /// DAP is logged in and broadcast is marked connected, it calls
    /// HEHandler.DisconnectBroadcast(true) and next sleeps a full interval. Otherwise it sleeps the
    /// remaining time, interval minus gap.
    /// </summary>
    private static void BroadcastTimerMonitor() {
      try {
        var hostConfig =
            (ConfigNetCommTCP) ConfigManager.GetInstance(ConfigConstants.APPLICATIONS.CALL_DAP).GetConfig("HOSTBICONN");
        var beatInterval = TimeSpan.FromMilliseconds(hostConfig.HOST_HEARTBEAT_INTERVAL);
        var sleepInterval = beatInterval;
        DAPLogger
          .writeToGeneralLog($"Broadcast Timer Monitoring started with interval : {hostConfig.HOST_HEARTBEAT_INTERVAL}",
                             "BroadcastTimerMonitor", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
        while (true) {
          try {
            Thread.Sleep(sleepInterval);
            sleepInterval = TimeSpan.FromMilliseconds(DateTime.Now.Subtract(lastBroadcastMessageTime).TotalMilliseconds);
            if (LoggedinClients.Where(x => x.Value._currLoginStatus == DAPLoginStatus.LOGGED_IN).Count() > 0 &&
                sleepInterval >= beatInterval && HEHandler.IsDAPLoggedIn && isBroadcastConnected) {
              if (m_HEHandler.DisconnectBroadcast(true)) {
                DAPLogger.writeToGeneralLog(
                    "Broadcast disconnected as Broadcast message inactive time interval exceeded",
                    "BroadcastTimerMonitor", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
              }
              else {
                DAPLogger.writeToGeneralLog("Error in  disconnecting broadcast from BroadcastTimerMonitor",
                                            "BroadcastTimerMonitor", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
              }

              sleepInterval = beatInterval;
            }
            else {
              // Example: a 30 s interval with the last packet 12 s ago gives an 18 s sleep, so the
              // next check falls when silence would reach 30 s. A negative result (gap past the
              // interval while another condition failed) or one above the interval is replaced by
              // the full interval.
              sleepInterval = beatInterval - sleepInterval;
              if (sleepInterval.TotalMilliseconds < 0 || sleepInterval > beatInterval) {
                sleepInterval = beatInterval;
              }
            }
          }
          catch (Exception e) {
            DAPLogger.writeToExceptionLog(e, "BroadcastTimerMonitor");
          }
        }
      }
      catch (Exception e) {
        DAPLogger.writeToExceptionLog(e, "BroadcastTimerMonitor");
      }
    }
    /// <summary>
    /// The same watchdog for the interactive link, using HOSTIICONN, lastInteractiveMessageTime and
    /// DisconnectInteractive(true). Every interactive message refreshes the timestamp, so even the
    /// dropped 8888 ones keep the link from being judged silent.
    /// </summary>
    private static void InteractiveHeartBeatMonitor() {
      try {
        var hostConfig =
            (ConfigNetCommTCP) ConfigManager.GetInstance(ConfigConstants.APPLICATIONS.CALL_DAP).GetConfig("HOSTIICONN");
        var beatInterval = TimeSpan.FromMilliseconds(hostConfig.HOST_HEARTBEAT_INTERVAL);
        var sleepInterval = beatInterval;
        DAPLogger
          .writeToGeneralLog($"Interactive Timer Monitoring started with interval : {hostConfig.HOST_HEARTBEAT_INTERVAL}",
                             "InteractiveHeartBeatMonitor", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
        while (true) {
          try {
            Thread.Sleep(sleepInterval);
            sleepInterval =
                TimeSpan.FromMilliseconds(DateTime.Now.Subtract(lastInteractiveMessageTime).TotalMilliseconds);
            if (LoggedinClients.Where(x => x.Value._currLoginStatus == DAPLoginStatus.LOGGED_IN).Count() > 0 &&
                sleepInterval >= beatInterval && HEHandler.IsDAPLoggedIn && isInteractiveConnected) {
              if (m_HEHandler.DisconnectInteractive(true)) {
                DAPLogger.writeToGeneralLog(
                    "Interactive disconnected as heartBeat message inactive time interval exceeded",
                    "InteractiveHeartBeatMonitor", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
              }
              else {
                DAPLogger.writeToGeneralLog("Error in  disconnecting Interactive from InteractiveHeartBeatMonitor",
                                            "InteractiveHeartBeatMonitor", Constants.INFOLOGGINGLEVEL.ILOG_HIGH);
              }

              sleepInterval = beatInterval;
            }
            else {
              sleepInterval = beatInterval - sleepInterval;
              if (sleepInterval > beatInterval || sleepInterval < TimeSpan.Zero) {
                sleepInterval = beatInterval;
              }
            }
          }
          catch (Exception e) {
            DAPLogger.writeToExceptionLog(e, "InteractiveHeartBeatMonitor");
          }
        }
      }
      catch (Exception e) {
        DAPLogger.writeToExceptionLog(e, "InteractiveHeartBeatMonitor");
      }
    }
    #region "NexusSigner"
    /// <summary>
    /// Reads NEXUS_URI from the CLIAPPDATA application parameters, falling back to a fixed address
    /// when it is missing. It initialises Signer with that on every call and returns its challenge.
    /// Any failure is logged and rethrown as a DAPException fault carrying the message.
    /// </summary>
    public string GetChallenge() {
      string challenge = "";
      try {
        string uri = ((ConfigApplication) ConfigManager.GetCurrentInstance().AppConfig["CLIAPPDATA"]).APP_PARAMS
                                                                                              .ContainsKey("NEXUS_URI")
                    ? ((ConfigApplication) ConfigManager.GetCurrentInstance().AppConfig["CLIAPPDATA"]).APP_PARAMS[
                        "NEXUS_URI"]
                    : "http://signer.example:8899/osif";
        Signer.Init(uri);
        challenge = Signer.GetChallenge();
      }
      catch (Exception e) {
        DAPLogger.writeToExceptionLog(e, "GetChallenge");
        var exInfo = new DAPException();
        exInfo.Message = e.Message;
        if (e.InnerException != null) {
          exInfo.InnerExceptionMessage = e.InnerException.ToString();
        }

        exInfo.StackTrace = e.StackTrace;
        throw new FaultException<DAPException>(exInfo, new FaultReason(exInfo.Message));
      }

      return challenge;
    }

    /// <summary>
    /// Passes the challenge and signature to Signer.ValidateLogin and returns its response as is;
    /// within this class only GetChallenge calls Signer.Init. Failures are logged and become
    /// DAPException faults.
    /// </summary>
    public VerifyResponse ValidateLogin(string challenge, string signature) {
      VerifyResponse vr = null;
      try {
        vr = Signer.ValidateLogin(challenge, signature);
      }
      catch (Exception e) {
        DAPLogger.writeToExceptionLog(e, "ValidateLogin");
        var exInfo = new DAPException();
        exInfo.Message = e.Message;
        if (e.InnerException != null) {
          exInfo.InnerExceptionMessage = e.InnerException.ToString();
        }

        exInfo.StackTrace = e.StackTrace;
        throw new FaultException<DAPException>(exInfo, new FaultReason(exInfo.Message));
      }

      return vr;
    }
    #endregion
  }
}
