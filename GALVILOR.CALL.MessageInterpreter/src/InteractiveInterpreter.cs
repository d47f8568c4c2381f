/*
 * Queues the terminal's outgoing messages and encrypts them. A dedicated sender thread then hands
 * them to the interactive service, which treats sign-in messages as logins and everything else as
 * plain sends. Replies, broadcasts and locally built status, failure and logout notices all land
 * in one receiver queue, which the Exe drains by polling CheckForRecievedMessages. A login
 * response there triggers interactive and broadcast registration, and a logoff response tears the
 * session down. A heartbeat thread keeps the channel busy, and a close or fault of the channel
 * starts a bounded reconnect loop on a task. Separate threads drain the log and exception-log
 * queues into files, encrypting entries when configured; all these loops run only while
 * sessionStarted is true.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.IO;
using System.Linq;
using GALVILOR.CALL.MessageInterpreter.DAPProxy;
using GALVILOR.MESSAGES;
using System.ServiceModel;
using GALVILOR.COMMON;
using GALVILOR.COMMON.Configuration;
using System.Threading.Tasks;
using System.Threading;



namespace GALVILOR.CALL.MessageInterpreter
{
  public class InteractiveInterpreter : DAPProxy.IDAPServiceCallback, IDisposable
    {
        /// <summary>
        /// Status values placed in the first field of the connection-changed messages that
        /// SendConnectionChangedMessage builds for the Exe.
        /// </summary>
        public const string CONNECTED = "CONN";
        public const string DISCONNECTED = "DISC";
        public const string FAILED = "FAIL";
        /// <summary>
        /// Indicator values for the second field of those messages: the DAPP ones describe this
        /// client's own channel, while HOST and HEBC relay host-side interactive and broadcast
        /// states taken from ConnectStatus callbacks or re-registration results.
        /// </summary>
        public const string DAPINTERACTIVE = "DAPP";
        public const string DAPBROADCAST = "BCST";
        public const string HOSTINTERACTIVE = "HOST";
        public const string HOSTBROADCAST = "HEBC";

        #region Private Data Members

        /// <summary>
        /// Callback context wrapping this object, passed to every client created from
        /// interactiveConfig so calls made back by the service, such as Receive and
        /// ConnectionStatusChange, reach this instance; the on-demand service methods below build a
        /// fresh one for their own clients.
        /// </summary>
        InstanceContext context;

         /// <summary>
         /// Static, so the sender thread, heartbeat, registration, deregistration and reconnection
         /// all share one proxy; reconnection assigns a new client to this field rather than
         /// reopening the old one, and the on-demand service methods use clients of their own.
         /// </summary>
         static DAPProxy.IDAPService MessageInterpreterClient;

        /// <summary>
        /// Creates the full interpreter only when none exists yet, so a second call ignores its
        /// arguments; both constructors also store themselves in objInstance, so constructing
        /// directly replaces what later GetInstance calls return.
        /// </summary>
        public static InteractiveInterpreter GetInstance(ConfigManager config,string entity)
        {
            if (InteractiveInterpreter.objInstance == null)
            {
                InteractiveInterpreter.objInstance = new InteractiveInterpreter(config,entity);
            }
           
            return InteractiveInterpreter.objInstance;
        }

         /// <summary>
         /// Lazily creates an interpreter through the one-argument constructor, which only loads
         /// the connection settings; if a full instance already exists, that one is returned
         /// instead.
         /// </summary>
         public static InteractiveInterpreter GetInstance(ConfigManager config )
        {
            if (InteractiveInterpreter.objInstance == null)
            {
                InteractiveInterpreter.objInstance = new InteractiveInterpreter(config);
            }

            return InteractiveInterpreter.objInstance;
        }

        /// <summary>
        /// Indicates whether the user is logged off
        /// </summary>
        internal static  bool IsUserLoggedOff = false;
        /// <summary>
        /// Shared instance returned by both GetInstance overloads and overwritten by every
        /// constructor call.
        /// </summary>
        private static InteractiveInterpreter objInstance = null;

        /// <summary>
        /// Queue where CallmanagerExe messages are enqueued
        /// </summary>
        iQueueHandler<CallMessage> senderQueue = null;
        /// <summary>
        /// Queue where messages to be sent to Exe are enqueued
        /// </summary>
        iQueueHandler<byte[]> receiverQueue = null;
        /// <summary>
        /// Queue where log messages are enqueued
        /// </summary>
        iQueueHandler<string> logQueue = null;

        /// <summary>
        /// Mirrors logQueue but feeds the separate exception log file through ExceptionLoggerStart.
        /// </summary>
        iQueueHandler<string> exceptionLogQueue = null;

       /// <summary>
       /// Holds ConnectStatus values pushed by ConnectionStatusChange until the
       /// ConnectionStatusProcessor task turns them into connection-changed messages for the Exe.
       /// </summary>
       iQueueHandler<DAPProxy.ConnectStatus> ConnectionNotifyQueue = null;
        /// <summary>
        /// Indicates whether the session is started
        /// </summary>
        bool sessionStarted = false;
        /// <summary>
        /// Indicates whether the interactive channel is running
        /// </summary>
        bool isRunning = false;

        /// <summary>
        /// Sender Thread
        /// </summary>
        Thread sender;
            /// <summary>
            /// HeartBeat Thread
            /// </summary>
        Thread heartBeatProcesser;
        /// <summary>
        /// Log writer threads; each drains its own queue so callers of WriteLog and
        /// WriteExceptionLog never touch the files directly.
        /// </summary>
        Thread thLogWriter;
        Thread thExceptionLogWriter;
        /// <summary>
        /// Opened in append mode with AutoFlush set, so each entry reaches disk as soon as its
        /// writer thread writes it; both are closed only in Dispose.
        /// </summary>
        StreamWriter logWriter = null;
        StreamWriter exceptionLogWriter = null;

        /// <summary>
        /// Variable to hold the last message time.
        /// </summary>
        DateTime lastMessageTime ;

        /// <summary>
        /// Config variables
        /// </summary>
        GALVILOR.COMMON.Configuration.ConfigWCFClient interactiveConfig = null;

        /// <summary>
        /// Re-read from configuration every time a synthetic message is built, so header fields
        /// always come from the current CLIAPPDATA section.
        /// </summary>
        GALVILOR.COMMON.Configuration.ConfigApplication appDataConfig = null;

        /// <summary>
        /// Indicates if reconnection procedure has started or not.
        /// </summary>
        bool reconStarted = false;

        /// <summary>
        /// Object to synchronize thread locks.
        /// </summary>
        static object syncObject = null;
        /// <summary>
        /// Only the constructor creates these lock objects, and nothing shown locks on them.
        /// </summary>
        object logSyncObject = null;
        object exceptionLogSyncObject = null;
        /// <summary>
        /// Static login identity: userName is captured from the outgoing sign-in message,
        /// userNumber is first set to the same value and later replaced from the login response,
        /// and memberId comes from the second field of a 213 or 227 message.
        /// </summary>
        static string userName;
        static string userNumber;
        static int memberId;

        /// <summary>
        /// Correlation id read from the header of the most recent outgoing message; for 213 and 227
        /// sign-ins it is appended to the user name.
        /// </summary>
        string _corelationId;

        /// <summary>
        /// Fixed for the lifetime of the object, so Register, RegisterBroadcast and every
        /// ReRegister during reconnection present the same correlation number.
        /// </summary>
        readonly int randomNumber;

        private EventLog _eventLog;

        private static ConfigManager r_AppConfig;

        /// <summary>
        /// Copied once from ISLOGENCRYPTED in the constructor; both logger threads read it for
        /// every entry.
        /// </summary>
        private bool isLogEncrypted = false;
               

        #endregion

        #region CustomMembers
        /// <summary>
        /// Lightweight constructor that only records the configuration and the CLIDAPICONN client
        /// settings, which is all GetUsersLoggedIn, GetCertificateExpiryDetails, LoginDAP and
        /// LogOffDAP need; no queues, threads or log files are created.
        /// </summary>
        public InteractiveInterpreter(ConfigManager AppConfig)
        {
            r_AppConfig = AppConfig;

            interactiveConfig = (COMMON.Configuration.ConfigWCFClient)r_AppConfig.AppConfig["CLIDAPICONN"];
            InteractiveInterpreter.objInstance = this;
        }
        /// <summary>
        /// Constructor for the class
        /// </summary>
        /// <remarks>This constructor initialises WCF, gets a connection to WCF and registers to WCF. It also initialises the Loggers. This constructor also will start the sender thread and log thread</remarks>
        public InteractiveInterpreter(ConfigManager AppConfig, string Entity)
        {
            // Steps run in a fixed order: the queues and sessionStarted come before the threads
            // that loop on them, and receiverQueue comes before any failure notice that a catch
            // below may enqueue.
            try
            {
                senderQueue = new iQueueHandler<CallMessage>();
                receiverQueue = new iQueueHandler<byte[]>();
                

                syncObject = new object();
                sessionStarted = true;
                logSyncObject = new object();
                exceptionLogSyncObject = new object();
                sender = new Thread(() => sendMessage());
                sender.Start();
                logQueue = new iQueueHandler<string>();
                exceptionLogQueue = new iQueueHandler<string>();
                ConnectionNotifyQueue = new iQueueHandler<DAPProxy.ConnectStatus>();

                 // Runs the status translator on a pool task rather than a dedicated thread; it
                 // ends when sessionStarted turns false.
                 Task.Run(() => ConnectionStatusProcessor());
                
                r_AppConfig = AppConfig;
              
                interactiveConfig = (COMMON.Configuration.ConfigWCFClient)r_AppConfig.AppConfig["CLIDAPICONN"];
                appDataConfig = (COMMON.Configuration.ConfigApplication)r_AppConfig.AppConfig["CLIAPPDATA"];
                isLogEncrypted = appDataConfig.ISLOGENCRYPTED;
                // File names combine LOGPATH, the entity, a fixed suffix and today's date as day,
                // abbreviated month and four-digit year, so each entity and day gets its own file
                // and a restart on the same day appends to it; a locked or missing path throws
                // IOException, which the first catch reports as a fatal sign-in error.
                logWriter = new StreamWriter(appDataConfig.LOGPATH+Entity+"_MessageInterpreter" + DateTime.Now.ToString("ddMMMyyyy") + ".log", true);
                exceptionLogWriter = new StreamWriter(appDataConfig.LOGPATH + Entity + "_MessageInterpreterException" + DateTime.Now.ToString("ddMMMyyyy") + ".log", true);
                logWriter.AutoFlush = true;

                exceptionLogWriter.AutoFlush = true;
                thLogWriter = new Thread(() => LoggerStart());
                thLogWriter.Start();

                thExceptionLogWriter = new Thread(() => ExceptionLoggerStart());
                thExceptionLogWriter.Start();
                WriteLog("Logging started from Constructor");
                // The callback context must exist before getWCFClient below, because the client is
                // created around it.
                context = new InstanceContext(this);

                InteractiveInterpreter.objInstance = this;

                // Seeding lastMessageTime before starting the heartbeat gives its first inactivity
                // check a baseline; the heartbeat only calls the service once isRunning is set
                // after the channel opens.
                lastMessageTime = DateTime.Now;
                heartBeatProcesser = new Thread(() => HeartBeatProcessor());
                heartBeatProcesser.Start();
                MessageInterpreterClient = WCFHelper.getWCFClient<DAPProxy.IDAPService>(interactiveConfig,context );
                
               
                int lowerLimit = 1;
                int upperLimit = Int32.MaxValue;

                // Draws a number between 1 and Int32.MaxValue and converts it to int for the
                // readonly correlation field used in every registration.
                randomNumber = Convert.ToInt32(CommonFunctions.GenerateRandomNumber(lowerLimit, upperLimit));
                WriteLog("Random Corelation Id assigned is  : " + randomNumber);

                    ((ICommunicationObject)InteractiveInterpreter.MessageInterpreterClient).Open();
                    ((ICommunicationObject)MessageInterpreterClient).Faulted += new EventHandler(DAPChannelFaulted);
                    ((ICommunicationObject)MessageInterpreterClient).Closing += new EventHandler(DAPChannelClosing);
                    _eventLog = new EventLog("");
                    _eventLog.Source = "NDS-CALL Interpreter";
                    // isRunning turns true only after Open succeeds and the Faulted and Closing
                    // handlers are attached, so the heartbeat never pings a channel that was not
                    // opened here.
                    isRunning = true;
               

            }
            catch (System.IO.IOException)
            {
                // Every constructor failure is reported to the Exe as a fatal SGIN message through
                // receiverQueue rather than thrown, so the caller still gets an object back.
                SendMessageSendingFailureMessage("SGIN", "Unable to write Logs in the given path. Check configuration file /\r\nCheck if another instance is already running.", ErrorLevel.FATL);
            }
            catch (EndpointNotFoundException ecn)
            {
                WriteExceptionLog(ecn.Message + ecn.Source + ecn.StackTrace);
                SendMessageSendingFailureMessage("SGIN", "Interactive DAP Service is not started. Please start DAP", ErrorLevel.FATL);
            }
            catch (Exception ex)
            {
                WriteExceptionLog(ex.Message + ex.Source + ex.StackTrace);
                SendMessageSendingFailureMessage("SGIN", "Error in interactive connection", ErrorLevel.FATL);
            }

        }

        /// <summary>
        /// Method to recieve message from Exe
        /// </summary>
        /// <param name="message"></param>
        public void Send(CallMessage message)
        {
            try
            {
                // Characters 10 to 13 of the header are logged as the message code; a header
                // shorter than 14 characters throws here, and the exception reaches the caller
                // without the message being queued.
                WriteLog("Message  " + message.Header.Substring(10, 4) + " enqued by Exe");
                senderQueue.Enqueue(message);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Sender thread body: drains senderQueue one message at a time. It treats 213, 215 and 227
        /// as sign-ins sent through Login and everything else as encrypted sends, and it turns
        /// every rejection or exception into a failure notice for the Exe rather than stopping the
        /// loop.
        /// </summary>
        private void sendMessage()
        {
            

            while (sessionStarted)
            {
                try
                {

                   

                    while (senderQueue.Count > 0)
                    {
                        
                        // Declared outside the inner try so the catches can pick FATL for sign-ins
                        // and RJCT otherwise; it stays empty if the failure happens before the
                        // message type is decided, for example while dequeuing or encrypting.
                        string msgType = "";

                        try
                        {
                           
                            string errText = "";
                            EncryptDecrypt e = new EncryptDecrypt();
                            CallMessage msg = senderQueue.Dequeue();
                            WriteLog("Message  " + msg.Header.Substring(10, 4) + " dequeued by Interpreter Thread  ");
                            ErrorCodes result = ErrorCodes.DAPError;
                            // The header is right-padded with spaces to 128 characters before the
                            // body is appended, which matches the 128-byte header split done in
                            // CheckForRecievedMessages; a longer header is not truncated.
                            byte[] byData = System.Text.Encoding.ASCII.GetBytes(msg.Header.PadRight(MessageHelper.HeaderLength, ' ') + msg.Message);
                            WriteLog("Message  before encryption ");
                            byte[] byEncryptedData = e.EncryptBytes(byData);
                            WriteLog("Message  After encryption ");
                            _corelationId = MessageHelper.GetCorelationIdFromHeader(byData);

                           
                            // Message numbers 213, 215 and 227 are sign-in requests, so they go
                            // through Login with the captured identity and report failures under
                            // the SGIN indicator.
                            if (MessageHelper.GetMessageNumberfromHostMessage(msg.Header) == 213 || MessageHelper.GetMessageNumberfromHostMessage(msg.Header) == 215 || MessageHelper.GetMessageNumberfromHostMessage(msg.Header) == 227)
                            {
                                msgType = "SGIN";
                                if (MessageHelper.GetMessageNumberfromHostMessage(msg.Header) == 213 || MessageHelper.GetMessageNumberfromHostMessage(msg.Header) == 227)
                                {
                                    // For 213 and 227 the user name is the first tilde field with
                                    // the correlation id appended, for example first field U1 and
                                    // correlation id 55 give U155, and the member id must be the
                                    // numeric second field; a non-numeric value throws, and the
                                    // general catch reports that as a fatal sign-in failure.
                                    string signInName = msg.Message.Split('~')[0] + _corelationId;
                                    userName = signInName;
                                    userNumber = signInName;
                                    memberId = Convert.ToInt32(msg.Message.Split('~')[1]);
                                }
                                else
                                {
                                    // A 215 sign-in uses the bare first field and leaves memberId
                                    // at whatever an earlier 213 or 227 set, or zero.
                                    string signInName = msg.Message.Split('~')[0];
                                    userName = signInName;
                                    userNumber = signInName;
                                }

                                // code added for Nexus Implementation
                                    if (((COMMON.Configuration.ConfigApplication)ConfigManager.GetCurrentInstance().AppConfig["CLIAPPDATA"]).APP_PARAMS.ContainsKey("ISNEXUSREQUIRED") && ((COMMON.Configuration.ConfigApplication)ConfigManager.GetCurrentInstance().AppConfig["CLIAPPDATA"]).APP_PARAMS["ISNEXUSREQUIRED"] == "1" && MessageHelper.GetMessageNumberfromHostMessage(msg.Header) == 227)
                                    {
                                        string serialNumber = "22e3f15602046f06";
                                        string issueDn = "SafeScrpt sub-CA for RCAI Class 2 2014";
                                        byte[] byserialNumber = System.Text.Encoding.ASCII.GetBytes(serialNumber.ToUpper());
                                        byte[] byisssueDn = System.Text.Encoding.ASCII.GetBytes(issueDn.ToUpper());
                                        byte[] byNexusData = new byte[byData.Length + byserialNumber.Length + byisssueDn.Length];
                                        byte[] separator = System.Text.Encoding.ASCII.GetBytes("~");
                                        System.Array.Copy(byData, byNexusData, byData.Length - 1);
                                        System.Array.Copy(byserialNumber, 0, byNexusData, byData.Length - 2, byserialNumber.Length);
                                        System.Array.Copy(separator, 0, byNexusData, byData.Length + byserialNumber.Length - 2, separator.Length);
                                        System.Array.Copy(byisssueDn, 0, byNexusData, byData.Length + byserialNumber.Length - 1, byisssueDn.Length);
                                        System.Array.Copy(separator, 0, byNexusData, byNexusData.Length - 1, separator.Length);
                                        string length = (msg.Message.Length + serialNumber.Length + issueDn.Length).ToString().PadLeft(4, '0');
                                        byte[] bylength = System.Text.Encoding.ASCII.GetBytes(length);
                                        System.Array.Copy(bylength, 0, byNexusData, 3, 4);

                                        result = MessageInterpreterClient.Login(userName, e.EncryptBytes(byNexusData), memberId);
                                    }
                                    else
                                    {
                                        WriteLog("Message  " + System.Text.Encoding.ASCII.GetString(byEncryptedData));
                                        result = MessageInterpreterClient.Login(userName, byEncryptedData, memberId);
                                    }

                            }
                            else
                            {
                                WriteLog("Message  " + System.Text.Encoding.ASCII.GetString(byEncryptedData));
                                msgType = "MESG";
                                result = MessageInterpreterClient.Send(byEncryptedData);
                            }

                          

                            // If the messsage is sent to DAP, update the time.
                            if(result==ErrorCodes.SUCCESS)
                            {
                            // Any accepted send counts as activity, which pushes the next
                            // heartbeat back.
                            lastMessageTime = DateTime.Now;
                            WriteLog("MessageSent sent to DAP," + MessageHelper.GetMessageNumberfromHostMessage(msg.Header) + ", " + MessageHelper.GetCorelationIdFromHeader(msg.Header));
                            }
                            else
                            {
                                WriteLog("MessageSent NOT sent to DAP," + MessageHelper.GetMessageNumberfromHostMessage(msg.Header) + ", " + MessageHelper.GetCorelationIdFromHeader(msg.Header));

                                // Only these three codes get text; any other rejection code is
                                // passed to the Exe with an empty error message.
                                if (result == ErrorCodes.LoggingInFromOtherTerminal)
                                {
                                    errText = "Login in progress from a different terminal";
                                }
                                else if (result == ErrorCodes.AlreadyLoggedIn)
                                {
                                    errText = "User is already Logged in";
                                }
                                else if (result == ErrorCodes.DAPError)
                                {
                                    errText = "Error in sending Message";
                                }

                                WriteLog("Error in sending message ..." + errText);
                                WriteLog(System.Text.Encoding.ASCII.GetString(byData));

                                // Rejections are always RJCT here, even for sign-ins; only the
                                // exception paths below raise FATL.
                                SendMessageSendingFailureMessage(msgType, errText, ErrorLevel.RJCT);
                            }
                        }
                        catch (FaultException<DAPProxy.DAPException> dapf)
                        {
                            // A service fault during sign-in is fatal for the session; for
                            // ordinary messages it rejects only that message.
                            SendMessageSendingFailureMessage(msgType, dapf.Message, msgType=="SGIN" ? ErrorLevel.FATL : ErrorLevel.RJCT);
                            WriteExceptionLog("Fault Error in sending message ...in catch method");
                            WriteExceptionLog(dapf.Message + dapf.Reason + dapf.Detail.Message);

                        }

                        catch (EndpointNotFoundException ex)
                        {

                            WriteExceptionLog("Could not connect to DAP");
                            WriteExceptionLog(ex.Message + ex.InnerException);
                            WriteExceptionLog(ex.StackTrace);
                            // An unreachable endpoint is reported as RJCT for every message type,
                            // including sign-ins.
                            SendMessageSendingFailureMessage(msgType, "Could not connect to Interactive DAP Service", ErrorLevel.RJCT);

                        }
                        catch (Exception ex)
                        {
                            WriteExceptionLog("Error in sending message ...in catch method");
                            WriteExceptionLog(ex.Message+ex.Source+ex.StackTrace);
                            // Any other failure is treated as a lost host connection: fatal for
                            // sign-ins and a rejection otherwise, and the loop continues with the
                            // next queued message.
                            SendMessageSendingFailureMessage(msgType, "Connection to Host is lost. Unable to complete Activity", msgType == "SGIN" ? ErrorLevel.FATL : ErrorLevel.RJCT);
                        }

                    }
                    // Called only after the queue is empty; Dispose clears sessionStarted before
                    // calling Set on this queue, so once Wait returns, the outer condition ends
                    // the loop.
                    senderQueue.Wait();
                }
                catch (Exception ex)
                {
                    // Failures outside the per-message handling are only logged, so the sender
                    // thread survives them and keeps polling.
                    WriteExceptionLog(ex.Message + ex.StackTrace);
                }



            }
        }

        /// <summary>
        /// Polled by the Exe. It takes at most one message from receiverQueue per call and splits
        /// it into a 128-byte header and a body. Login responses start registration, and a logoff
        /// response tears the session down; dataExists says whether anything was dequeued.
        /// </summary>
        public void CheckForRecievedMessages(ref CallMessage message, ref bool dataExists)
        {

            dataExists = false;
            message = null;
            try
            {
                if (receiverQueue.Count > 0)
                {
                    dataExists = true;
                    byte[] data = receiverQueue.Dequeue();

                    WriteLog("Message  " + System.Text.Encoding.ASCII.GetString(data, 10, 4) + " Dequeued by Exe");
                    message = new CallMessage();
                    // A packet shorter than 128 bytes makes GetString throw; the catch then queues
                    // a failure notice, and the caller still gets dataExists true with an empty
                    // CallMessage.
                    message.Header = System.Text.Encoding.ASCII.GetString(data, 0, MessageHelper.HeaderLength);

                    message.Message = System.Text.Encoding.ASCII.GetString(data, MessageHelper.HeaderLength, data.Length - MessageHelper.HeaderLength);

                    // 813, 815 and 827 are the responses to sign-ins 213, 215 and 227;
                    // registration happens only on these.
                    if (MessageHelper.GetMessageNumberfromHostMessage(message.Header) == 813 || MessageHelper.GetMessageNumberfromHostMessage(message.Header) == 815 || MessageHelper.GetMessageNumberfromHostMessage(message.Header) == 827)
                    {
                        string[] valuesArray = message.Message.Split('~');
                        // The second-to-last tilde field must be 0; for example ABC~123~0~ splits
                        // into ABC, 123, 0 and an empty string, so index 2 is checked.
                        if (valuesArray[valuesArray.Length - 2].Trim() == "0")
                        {
                            if (MessageHelper.GetMessageNumberfromHostMessage(message.Header) == 813 || MessageHelper.GetMessageNumberfromHostMessage(message.Header) == 827)
                            {
                                // Login responses to 213 and 227 carry the user number in the
                                // second field, and those to 215 carry it in the first, replacing
                                // the provisional value set by sendMessage.
                                userNumber = valuesArray[1];
                            }
                            else
                            {
                                userNumber = valuesArray[0];
                            }


                            // Interactive registration must succeed before broadcast registration
                            // is attempted; either failure throws, the outer catch turns it into
                            // an RJCT notice, and the login response itself is still returned to
                            // the Exe.
                            DAPProxy.ErrorCodes result = MessageInterpreterClient.Register(userName, userNumber, randomNumber);
                            if (result != DAPProxy.ErrorCodes.SUCCESS)
                            {
                                throw new Exception("Error in Registering to DAP");
                            }

                            WriteLog("DAP Register Successful");

                            // Registers the broadcast side with the same user number, correlation
                            // number and member id captured at sign-in.
                            DAPBSProxy.ErrorCodes regBsrResult = BroadcastInterpreter.GetInstance(r_AppConfig).RegisterBroadcast(userNumber, randomNumber, memberId);

                            if (regBsrResult != DAPBSProxy.ErrorCodes.SUCCESS)
                            {
                                throw new Exception("Error in Registering to Broadcast");
                            }

                            WriteLog("Broadcast Register Successful");
                        }

                    }
                    else if (MessageHelper.GetMessageNumberfromHostMessage(message.Header) == 814)
                    {
                        WriteLog("DeRegistering on 814 Message");
                        // Clearing sessionStarted first makes the sender, heartbeat, logger and
                        // status loops exit at their next condition check; deregistration failures
                        // below are only logged, so teardown always continues.
                        sessionStarted = false;
                        try
                        {
                            MessageInterpreterClient.DeRegister(userNumber);
                            BroadcastInterpreter.GetInstance(r_AppConfig).UnSubscribe();
                        }
                        catch (FaultException<DAPProxy.DAPException> dapf)
                        {
                            WriteExceptionLog("Error in DeRegistering");
                            WriteExceptionLog(dapf.Message + dapf.StackTrace);

                        }
                        catch (Exception ex)
                        {
                            WriteExceptionLog("Error in DeRegistering");
                            WriteExceptionLog(ex.Message + ex.StackTrace);
                        }

                        // Unsubscribe and close the message interpreter interactive client

                        try
                        {
                            ((ICommunicationObject)MessageInterpreterClient).Closing -= new EventHandler(DAPChannelClosing);
                            ((ICommunicationObject)MessageInterpreterClient).Faulted -= new EventHandler(DAPChannelFaulted);
                            ((ICommunicationObject)MessageInterpreterClient).Abort();

                        }
                        catch (Exception ex)
                        {
                            WriteExceptionLog("Error in unsubscribing Interactive faulted events");
                            WriteExceptionLog(ex.Message + ex.StackTrace);
                        }
                        // Also stops the broadcast interpreter's session loops, after its
                        // subscription was dropped above.
                        BroadcastInterpreter.GetInstance(r_AppConfig).sessionStarted = false;
                    }
                }
            }
            catch (Exception e)
            {
                WriteExceptionLog(e.Message + e.Source + e.StackTrace);
                SendMessageSendingFailureMessage("MESG", e.Message, ErrorLevel.RJCT);

            }


        }

        /// <summary>
        /// Event subscription  for DAP Channel Faulted
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void DAPChannelFaulted(object sender, EventArgs e)
        {
            try
            {


                // Removes only the fault handler and aborts the channel; DAPChannelClosing then
                // decides whether to reconnect. It is called directly, since Mono's Abort does not
                // raise Closing. The heartbeat calls this method when a ping fails.
                WriteLog("DAPChannel Faulted Called");
                ((ICommunicationObject)MessageInterpreterClient).Faulted -= new EventHandler(DAPChannelFaulted);

                ((ICommunicationObject)MessageInterpreterClient).Abort();
                DAPChannelClosing(sender, e);

            }
            catch (Exception ex)
            {
                WriteExceptionLog(ex.Message);
            }
        }

        /// <summary>
        /// Event subscription  for DAP Channel Closing
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void DAPChannelClosing(object sender, EventArgs e)
        {
            try
            {

                WriteLog("DAPChannel Closing Called");
                // Reconnection starts only when none is already running, the session is active,
                // the user has not been forced off, and the channel has truly left the Opened
                // state.
                if (!reconStarted && sessionStarted && !IsUserLoggedOff)
                {

                    if (((ICommunicationObject)MessageInterpreterClient).State != CommunicationState.Opened)
                    {

                        // reconStarted blocks both a second reconnection and heartbeat-triggered
                        // faults; isRunning false stops heartbeats until re-registration succeeds.
                        reconStarted = true;
                        isRunning = false;
                        SendConnectionChangedMessage(DISCONNECTED, DAPINTERACTIVE);

                        #region Reconnect

                        // RETRY_INTERVAL is in seconds and bounds both the wait for Open and the
                        // length of each attempt; RETRY_COUNT is the maximum number of attempts.
                        int reconWait = interactiveConfig.RETRY_INTERVAL;
                        int reconCount = interactiveConfig.RETRY_COUNT;
                        ((ICommunicationObject)MessageInterpreterClient).Closing -= new EventHandler(DAPChannelClosing);
                        // Reconnection runs on a pool task so the Closing event handler returns at
                        // once; the Closing handler was detached from the old client just above,
                        // so aborting it cannot start this process again.
                        Task.Run(() =>
                        {
                            try
                            {

                                DateTime openTime = DateTime.Now;
                                for (int i = 1; i <= reconCount; i++)
                                {
                                    try
                                    {
                                        WriteLog("Interactive Reconnection try : " + i.ToString());

                                        // Each attempt builds a brand-new client around the same
                                        // callback context, replacing the shared static field.
                                        openTime = DateTime.Now;
                                        MessageInterpreterClient = WCFHelper.getWCFClient<DAPProxy.IDAPService>(interactiveConfig, context);
                                        ThreadStart ts = () =>
                                        {
                                            try
                                            {
                                                ((ICommunicationObject)MessageInterpreterClient).Open();
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLog(ex.Message);
                                            }
                                        };
                                        Thread th = new Thread(ts);
                                        th.Start();
                                        // Open runs on its own thread so a hanging connect cannot
                                        // exceed the interval: the join waits RETRY_INTERVAL
                                        // seconds, and a client that did not open is aborted,
                                        // then a thread still running.
                                        bool threadCompleted = th.Join(TimeSpan.FromSeconds(reconWait));

                                        if (!threadCompleted || ((ICommunicationObject)MessageInterpreterClient).State != CommunicationState.Opened)
                                        {
                                            try
                                            {
                                                ((ICommunicationObject)MessageInterpreterClient).Abort();
                                                th.Abort();
                                            }
                                            catch
                                            {
                                                // no action
                                            }
                                            // Sleeps out the rest of the interval so attempts are
                                            // evenly spaced; with an interval of 5 and an Open
                                            // that failed after 1200 ms, it sleeps 3800 ms, and
                                            // continue skips the sleep at the bottom of the loop.
                                            double reconwaitTime = reconWait * 1000;
                                            double timeDiff = reconwaitTime - (DateTime.Now.Subtract(openTime)).TotalMilliseconds;
                                            WriteLog("Interactive thread sleeping for " + timeDiff);
                                            System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(timeDiff > 0 ? timeDiff : 0));
                                            continue;
                                        }

                                        WriteLog("Interactive Reconnection successful..registering using User Number  : " + userNumber + "  CorelationId : " + randomNumber);

                                        // Re-registers with the user number from the login
                                        // response and the same random correlation number; only
                                        // NoError restores isRunning, reattaches both handlers,
                                        // tells the Exe that all three links are connected and
                                        // ends the loop.
                                        DAPProxy.ReRegisterErrorCodes reRegisterResult =
                                            MessageInterpreterClient.ReRegister(userNumber, randomNumber);

                                        if (reRegisterResult == DAPProxy.ReRegisterErrorCodes.SUCCESS)
                                        {
                                            WriteLog("Reregistering successful for User Number  : " + userNumber);
                                            isRunning = true;
                                            reconStarted = false;
                                            ((ICommunicationObject)MessageInterpreterClient).Closing += new EventHandler(DAPChannelClosing);
                                            ((ICommunicationObject)MessageInterpreterClient).Faulted += new EventHandler(DAPChannelFaulted);

                                            SendConnectionChangedMessage(CONNECTED, HOSTINTERACTIVE);
                                            SendConnectionChangedMessage(CONNECTED, HOSTBROADCAST);
                                            SendConnectionChangedMessage(CONNECTED, DAPINTERACTIVE);

                                            break;

                                        }
                                        else
                                        {
                                            WriteLog("ReRegister Failed " + reRegisterResult.ToString());
                                            ((ICommunicationObject)MessageInterpreterClient).Abort();
                                            // On a failed re-registration the new client is
                                            // aborted, the Exe is told which host links are down,
                                            // and the loop falls through to the interval sleep
                                            // before retrying.
                                            if (reRegisterResult == DAPProxy.ReRegisterErrorCodes.II_BB_DISC)
                                            {
                                                SendConnectionChangedMessage(DISCONNECTED, HOSTBROADCAST);
                                                SendConnectionChangedMessage(DISCONNECTED, HOSTINTERACTIVE);
                                            }
                                            else if (reRegisterResult == DAPProxy.ReRegisterErrorCodes.BROADCAST_DISC)
                                            {
                                                SendConnectionChangedMessage(DISCONNECTED, HOSTBROADCAST);
                                            }
                                            else if (reRegisterResult == DAPProxy.ReRegisterErrorCodes.INTERACTIVE_DISC)
                                            {
                                                SendConnectionChangedMessage(DISCONNECTED, HOSTINTERACTIVE);
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteExceptionLog("Error occurred in Reconnection in DAPChannelFaulted method");
                                        WriteExceptionLog(ex.Message + ex.StackTrace);
                                    }

                                    // Same spacing rule as above, applied after a failed
                                    // re-registration or an exception; a negative remainder
                                    // becomes no sleep.
                                    int waitTime = Convert.ToInt32((reconWait * 1000) - (DateTime.Now.Subtract(openTime)).TotalMilliseconds);
                                    WriteLog("Interactive thread sleeping for " + waitTime);
                                    System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(waitTime > 0 ? waitTime : 0));
                                }



                                // After the last attempt, or after a success, this reports FAIL
                                // for DAPP only if the channel is not open or re-registration
                                // never succeeded, and clears reconStarted so a later close can
                                // start a new round.
                                if (((ICommunicationObject)MessageInterpreterClient).State != CommunicationState.Opened || !isRunning)
                                {
                                    reconStarted = false;

                                    SendConnectionChangedMessage(FAILED, DAPINTERACTIVE);
                                }
                            }
                            catch (Exception ex)
                            {
                                WriteExceptionLog("Error occurred in Reconnection in DAPChannelFaulted method");
                                WriteExceptionLog(ex.Message + ex.StackTrace);
                            }
                        });
                        #endregion
                    }
                }
                else
                {
                    WriteLog("Reconnection to DAP not started as reconnection is already in progress");
                }
            }
            catch (Exception ex)
            {
                WriteExceptionLog(ex.Message);
            }
        }

       /// <summary>
       /// Builds a synthetic message and puts it on receiverQueue so the Exe receives it through
       /// CheckForRecievedMessages exactly like a server message; failures are only logged.
       /// </summary>
       public void SendConnectionChangedMessage(string status, string indicator)
        {
            try
            {
                CallMessage msg = new CallMessage();
                appDataConfig = (COMMON.Configuration.ConfigApplication)r_AppConfig.AppConfig["CLIAPPDATA"];
                msg.Message = status + "~" + indicator + "~";
                // The length field is the body length, right-padded to four characters, so
                // CONN~DAPP~ gives 10 followed by two spaces; the N109999 code marks the message
                // as a connection change.
                msg.Header = appDataConfig.SYSTEMINDICATOR + appDataConfig.ENVIRONMENT + appDataConfig.INSTANCE + msg.Message.Length.ToString().PadRight(4) + "N109999" + new string(' ', 20) + "PUSH" + new string(' ', 26) + "00123456" + new string(' ', 26);

              
                receiverQueue.Enqueue(MessageHelper.ConvertMessagetoBytes(msg));
            }
            catch (Exception ex)
            {
                WriteExceptionLog("Error in sending connection changed message to exe..." + ex.Message);
            }
        }

        /// <summary>
        /// Same path as SendConnectionChangedMessage but with the N109998 code; the body is level,
        /// indicator and text joined by tildes, for example RJCT~MESG~Error in sending Message~.
        /// </summary>
        public void SendMessageSendingFailureMessage(string errorIndicator, string errorMessage, ErrorLevel errorLevel)
        {
            try
            {
                CallMessage msg = new CallMessage();
                appDataConfig = (COMMON.Configuration.ConfigApplication)r_AppConfig.AppConfig["CLIAPPDATA"];
                msg.Message = errorLevel + "~" + errorIndicator + "~" + errorMessage + "~";
                msg.Header = appDataConfig.SYSTEMINDICATOR + appDataConfig.ENVIRONMENT + appDataConfig.INSTANCE + msg.Message.Length.ToString().PadRight(4) + "N109998" + new string(' ', 20) + "PUSH" + new string(' ', 26) + "00123456" + new string(' ', 26);
                receiverQueue.Enqueue(MessageHelper.ConvertMessagetoBytes(msg));
            }
            catch (Exception ex)
            {
                WriteExceptionLog("Error in sending MesageSendingFailure message to exe...  " + ex.Message);
            }
        }

        /// <summary>
        /// Translates ConnectStatus values into connection-changed messages with host indicators;
        /// values without a case are dropped.
        /// </summary>
        private void ConnectionStatusProcessor()
        {
            try
            { 
                // The try sits outside the loop, so one exception ends this task for good after it
                // is logged.
                while (sessionStarted)
                {
                    while (ConnectionNotifyQueue.Count > 0)
                    {
                        DAPProxy.ConnectStatus status = ConnectionNotifyQueue.Dequeue();

                        WriteLog("Connection Status message processing :" + status.ToString());
                        switch (status)
                        {
                            case DAPProxy.ConnectStatus.InteractiveDisconnect:
                                SendConnectionChangedMessage(DISCONNECTED, HOSTINTERACTIVE);
                                break;

                            case DAPProxy.ConnectStatus.InteractiveReconnect:
                                SendConnectionChangedMessage(CONNECTED, HOSTINTERACTIVE);
                                break;

                            case DAPProxy.ConnectStatus.InteractiveFail:
                                SendConnectionChangedMessage(FAILED, HOSTINTERACTIVE);
                                break;

                            case DAPProxy.ConnectStatus.BroadcastDisconnect:
                                SendConnectionChangedMessage(DISCONNECTED, HOSTBROADCAST);
                                break;

                            case DAPProxy.ConnectStatus.BroadcastReconnect:
                                SendConnectionChangedMessage(CONNECTED, HOSTBROADCAST);
                                break;
                            case DAPProxy.ConnectStatus.BroadcastFail:
                                SendConnectionChangedMessage(FAILED, HOSTBROADCAST);
                                break;

                            default:
                                break;
                        }
                    }
                    ConnectionNotifyQueue.Wait();
                }
            }
            catch (Exception ex)
            {
                WriteExceptionLog(ex.Message + ex.StackTrace);
            }

        }

        /// <summary>
        /// Only enqueues, so the caller returns at once and ConnectionStatusProcessor's task does
        /// the translation.
        /// </summary>
        public void ConnectionStatusChange(DAPProxy.ConnectStatus status)
        {
            try
            {
                WriteLog("Connection Status message Enqueued :" + status.ToString());
                ConnectionNotifyQueue.Enqueue(status);
            }
            catch (Exception ex)
            {
                WriteExceptionLog("Error in ConnectionStatusChange :" + ex.Message.ToString());
            }
        }

        public void Receive(byte[] Data)
        {
            try
            {
                
                
                EncryptDecrypt e = new EncryptDecrypt();

                WriteLog("Message  before decryption ");
                // Only decrypted bytes go into receiverQueue; a decryption failure is logged and
                // the message is dropped.
                byte[] byDecryptedData = e.DecryptBytes(Data);
                WriteLog("Message  after decryption ");
                // Whenever a message arrives from the DAP server - update the last message arrived time.
                lastMessageTime = DateTime.Now;
                WriteLog("Message " + System.Text.Encoding.ASCII.GetString(byDecryptedData, 10, 4) + " received from DAP");
                receiverQueue.Enqueue(byDecryptedData);
                WriteLog(System.Text.Encoding.ASCII.GetString(byDecryptedData));
            }
            catch (Exception ex)
            {
                WriteExceptionLog("FAIL : Message received from DAP receive method and not enqued");
                WriteExceptionLog(ex.Message);
            }
        }

        /// <summary>
        /// method used by broadcast interpreter to push messages into the interactive interpreter queue.
        /// </summary>
        /// <param name="data"></param>
        public void EnqueuReceiver(byte[] data)
        {
                // Broadcast data arrives already in the form the Exe reads, so it is queued
                // without decryption; unlike Receive, it does not update lastMessageTime.
                try
                {
                    //Broadcast messages need not be decryted as the total message is in encrypted format 
                    // as sent from OUC

                    WriteLog("Message " + System.Text.Encoding.ASCII.GetString(data, 10, 4) + " received from DAP Broadcast");
                    receiverQueue.Enqueue(data);
                }
                catch (Exception ex)
                {
                    WriteExceptionLog("FAIL : Message received from DAP Broadcast receive method and not enqued");
                    WriteExceptionLog(ex.Message);
                }
        }

        public void ForcelogOut()
        {
            try
            {
                // Setting IsUserLoggedOff first stops DAPChannelClosing from starting a
                // reconnection; the Exe is then sent an N100161 message whose body is
                // userNumber~USER~MSVR~.
                InteractiveInterpreter.IsUserLoggedOff = true;
                GALVILOR.MESSAGES.CallMessage msg = new GALVILOR.MESSAGES.CallMessage();
                appDataConfig = (COMMON.Configuration.ConfigApplication)r_AppConfig.AppConfig["CLIAPPDATA"];
                msg.Message = userNumber + "~USER~MSVR~";
                msg.Header = appDataConfig.SYSTEMINDICATOR + appDataConfig.ENVIRONMENT + appDataConfig.INSTANCE + msg.Message.Length.ToString().PadRight(4) + "N100161" + new string(' ', 20) + "PUSH" + new string(' ', 26) + "00123456" + new string(' ', 26);

                receiverQueue.Enqueue(MessageHelper.ConvertMessagetoBytes(msg));
            }
            catch (Exception ex)
            {
                WriteExceptionLog("Error in sending connection changed message to exe..." + ex.Message);
            }
        }


        /// <summary>
        /// Sends a heartbeat only after a stretch of silence equal to half the binding's
        /// ReceiveTimeout, so the service's own timeout never expires while the session is idle.
        /// </summary>
        private void HeartBeatProcessor()
        {
            try
            {

                // Check for how long the interpreter was inactive. This is updated whenever any message is recieved or sent to / from dap.

                int inactiveWaitTime = (int)(interactiveConfig.BINDING.ReceiveTimeout.TotalMilliseconds /2) ; // divide by 2 as other side(DAP) is also waitng for time out 
                // The first sleep is one full inactivity window; afterwards the wait is
                // recalculated from lastMessageTime, which sends, receives and heartbeats all
                // refresh.
                int waitTime = inactiveWaitTime;

                while (sessionStarted)
                {
                    try
                    {


                        Thread.Sleep(waitTime);

                        // Check for last HeartBeat time and broadcast time
                        waitTime = (int)DateTime.Now.Subtract(lastMessageTime).TotalMilliseconds;



                        // With a 60-second ReceiveTimeout the window is 30000 ms: if the last
                        // message was 10000 ms ago, the next sleep is 20000 ms, and if 30000 ms or
                        // more have passed, a heartbeat is sent and the next sleep is a full
                        // window.
                        if (waitTime >= inactiveWaitTime)
                        {
                            if (isRunning)
                            {
                                try
                                {
                                    // A failed heartbeat is treated as a channel fault, which
                                    // aborts the client and leads to reconnection, unless a
                                    // reconnection is already under way.
                                    MessageInterpreterClient.HeartBeat();
                                    WriteLog("Sent Interactive HeartBeat at " + DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss.ffffff"));
                                }
                                catch(Exception ex)
                                {
                                    WriteLog("Channel Faulted called from HeartBeatProcessor");
                                    WriteLog(ex.Message + ex.Source + ex.StackTrace);
                                    if (!reconStarted)
                                    {
                                        DAPChannelFaulted(new Object(), new EventArgs());
                                    }
                                }
                            }

                            waitTime = inactiveWaitTime;

                        }
                        else
                        {
                            // Sleeps only for the rest of the window; if the clock moved backwards
                            // and the difference falls outside 0 to the window, it checks again
                            // immediately.
                            waitTime = inactiveWaitTime - waitTime;
                            if (waitTime < 0 || waitTime > inactiveWaitTime)
                            {
                                waitTime = 0;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        WriteLog(ex.Message + ex.Source + ex.StackTrace);
                    }


                }
            }
            catch (Exception ex)
            {
                WriteLog(ex.Message + ex.Source + ex.StackTrace);
            }
        }

        /// <summary>
        /// Writes a log message to the appropriate queue.
        /// </summary>
        /// <param name="logtoWrite">String value to be written to the file.</param>
        public void WriteLog(string logtoWrite)
        {
            // Timestamps the entry when it is queued, not when it is written; if queuing fails,
            // the error goes to the Windows event log instead.
            try
            {
                logtoWrite = DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss.ffffff") + "   " + logtoWrite;

                logQueue.Enqueue(logtoWrite);
            }
            catch (Exception ex)
            {

                _eventLog?.WriteEntry(ex.Message + "   " + ex.StackTrace, EventLogEntryType.Information);
            }
        }

        public void WriteExceptionLog(string logtoWrite) 
        {
            try
            {
                logtoWrite = DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss.ffffff") + "   " + logtoWrite;

                exceptionLogQueue.Enqueue(logtoWrite);
            }
            catch (Exception ex)
            {

                _eventLog?.WriteEntry(ex.Message + "   " + ex.StackTrace, EventLogEntryType.Information);
            }
        }

        /// <summary>
        /// Log writer thread: each entry is written between blank lines, and when encryption is on,
        /// the whole block is encrypted and written as a single line, so one entry is one encrypted
        /// record.
        /// </summary>
        private void LoggerStart()
        {
            while (sessionStarted)
            {
                try
                {
                    while (logQueue.Count > 0)
                    {
                        StringBuilder sbString = new StringBuilder();

                        sbString.AppendLine("");
                        sbString.AppendLine(logQueue.Dequeue());
                        sbString.AppendLine("");
                        // The flag is read for every entry, so the format of a file follows the
                        // setting loaded when the object was constructed.
                        if (isLogEncrypted)
                        {
                            logWriter.WriteLine(TripleDES.Encrypt(sbString.ToString(), true));
                        }
                        else
                        {
                            logWriter.WriteLine(sbString.ToString());
                        }
                        
                    }
                    logQueue.Wait();
                }
                catch (Exception ex)
                {
                    _eventLog?.WriteEntry(ex.Message + "   " + ex.StackTrace, EventLogEntryType.Information);
                }
            }
        }

        /// <summary>
        /// Same loop as LoggerStart, but for exceptionLogQueue and the exception log file.
        /// </summary>
        private void ExceptionLoggerStart()
        {
            while (sessionStarted)
            {
                try
                {
                    while (exceptionLogQueue.Count > 0)
                    {
                        StringBuilder sbString = new StringBuilder();

                        sbString.AppendLine("");
                        sbString.AppendLine(exceptionLogQueue.Dequeue());
                        sbString.AppendLine("");
                        if (isLogEncrypted)
                        {
                            exceptionLogWriter.WriteLine(TripleDES.Encrypt(sbString.ToString(), true));
                        }
                        else
                        {
                            exceptionLogWriter.WriteLine(sbString.ToString());
                        }

                    }
                    exceptionLogQueue.Wait();
                }
                catch (Exception ex)
                {
                    _eventLog?.WriteEntry(ex.Message + "   " + ex.StackTrace, EventLogEntryType.Information);
                }
            }
        }
        #endregion

        /// <summary>
        /// Builds a fresh callback context and client of its own for a one-off query, leaving the
        /// shared static client to a running session, and aborts it in finally; every failure is
        /// logged and rethrown as a generic communication error.
        /// </summary>
        public int GetUsersLoggedIn()
        {
            DAPProxy.IDAPService client = null;
            try
            {
                client = WCFHelper.getWCFClient<DAPProxy.IDAPService>(interactiveConfig, new InstanceContext(this));
                return client.NofUsersLoggedIn();
            }
            catch (FaultException<DAPProxy.DAPException> dapf)
            {
                WriteExceptionLog(dapf.Message + dapf.StackTrace);
                throw new Exception("Error in Communication. Try again");

            }
            catch (Exception ex)
            {
                WriteExceptionLog(ex.Message + ex.StackTrace);
                throw new Exception("Error in Communication. Try again");
            }
            finally
            {
                if (client != null)
                {
                    ((ICommunicationObject)client).Abort();
                }
            }
        }

        /// <summary>
        /// Same pattern as GetUsersLoggedIn for the certificate expiry query, with the same generic
        /// error on any failure.
        /// </summary>
        public string GetCertificateExpiryDetails()
        {
            DAPProxy.IDAPService client = null;
            try
            {
                client = WCFHelper.getWCFClient<DAPProxy.IDAPService>(interactiveConfig, new InstanceContext(this));
                return client.CertificateExpiryDetails();
            }
            catch (FaultException<DAPProxy.DAPException> dapf)
            {
                WriteExceptionLog(dapf.Message + dapf.StackTrace);
                throw new Exception("Error in Communication. Try again");

            }
            catch (Exception ex)
            {
                WriteExceptionLog(ex.Message + ex.StackTrace);
                throw new Exception("Error in Communication. Try again");
            }
            finally
            {
                if (client != null)
                {
                    ((ICommunicationObject)client).Abort();
                }
            }
        }

        /// <summary>
        /// Creates a new client of its own for the call, leaving the shared static client to a
        /// running session, and aborts it in finally, whether DAPLogin returned or threw;
        /// exceptions reach the caller unchanged.
        /// </summary>
        public ErrorCodes LoginDAP()
        {
            DAPProxy.IDAPService client = null;
            try
            {
                client = WCFHelper.getWCFClient<DAPProxy.IDAPService>(interactiveConfig, new InstanceContext(this));
                return client.DAPLogin();
            }
            catch (FaultException<DAPProxy.DAPException>)
            {
                throw;
            }
            catch 
            {
                throw;
            }
            finally
            {
                if (client != null)
                {
                    ((ICommunicationObject)client).Abort();
                }
            }
        }

        /// <summary>
        /// Same create, call and abort pattern as LoginDAP, using DAPLogOff.
        /// </summary>
        public ErrorCodes LogOffDAP()
        {
            DAPProxy.IDAPService client = null;
            try
            {
                client = WCFHelper.getWCFClient<DAPProxy.IDAPService>(interactiveConfig, new InstanceContext(this));
                return client.DAPLogOff();
            }
            catch (FaultException<DAPProxy.DAPException>)
            {
                throw;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (client != null)
                {
                    ((ICommunicationObject)client).Abort();
                }
            }
        }

        /// <summary>
        /// Clears sessionStarted before signalling the queues, so every waiting loop wakes to a
        /// false condition; the sender and heartbeat threads are then aborted, and the client is
        /// aborted and cleared.
        /// </summary>
        public void Dispose()
        {
            try
            {
                WriteLog("IN INTERACTIVE DISPOSE " );
                sessionStarted = false;
                senderQueue.Set();
                logQueue.Set();
                exceptionLogQueue.Set();
                ConnectionNotifyQueue.Set();
                ConnectionNotifyQueue = null;
                sender.Abort();
                senderQueue = null;
                heartBeatProcesser.Abort();
                ((ICommunicationObject)MessageInterpreterClient).Abort();
                MessageInterpreterClient = null;

            }

            catch (Exception ex)
            {
                WriteExceptionLog(ex.Message);
            }
            finally
            {
                // The finally closes both log files even if teardown above throws, so entries
                // still queued after this point are not written to them.
                logWriter.Close();
                logWriter.Dispose();
                exceptionLogWriter.Close();
                exceptionLogWriter.Dispose();
            }
        }
    }
}
