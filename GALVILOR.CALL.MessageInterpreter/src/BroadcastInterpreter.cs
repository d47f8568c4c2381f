/*
 * Keeps one duplex WCF subscription to the broadcast service alive and passes every message it
 * pushes to the interactive interpreter. The constructor opens the channel, hooks its Faulted and
 * Closing events and starts a heartbeat loop. RegisterBroadcast signs the user in and saves the
 * identifiers, so a later reconnection can sign in again without the caller. Receive decrypts each
 * incoming message and refreshes the last-activity time, which the heartbeat loop uses to send a
 * heartbeat only after the channel has been idle. When the channel faults or closes, a background
 * task rebuilds the client, reopens it and re-registers it, reporting DISC, CONN or FAIL to the
 * interactive side.
 */
using GALVILOR.CALL.MessageInterpreter.DAPBSProxy;
using GALVILOR.COMMON;
using GALVILOR.COMMON.Configuration;
using System;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;

namespace GALVILOR.CALL.MessageInterpreter
{
    /// <summary>
    /// Acts as the duplex callback target, so the service's Receive calls land on this object
    /// through the InstanceContext built in the constructor.
    /// </summary>
    public class BroadcastInterpreter : IDAPBSServiceCallback, IDisposable
    {
        #region "Private Variables"

        /// <summary>
        /// Shared single instance. GetInstance returns it, and the constructor also assigns it.
        /// </summary>
        private static BroadcastInterpreter objInstance = null;
        private iQueueHandler<byte[]> broadcastQueue;
        /// <summary>
        /// Static client proxy. The reconnection task replaces it, so the heartbeat loop,
        /// UnSubscribe and Dispose always act on the newest channel.
        /// </summary>
        private static IDAPBSService BroadcastInterpreterClient;
        private static InteractiveInterpreter interactiveInterpreter;
        private ConfigWCFClient bcastConfig;
        /// <summary>
        /// userNumber and memberId, together with corelationId, are kept from RegisterBroadcast so
        /// the reconnection task can call Register again with the same values.
        /// </summary>
        private static string userNumber;
        private static int memberId;
        private int corelationId = 0;
        private InstanceContext context;
        private static ConfigManager r_AppConfig;
        /// <summary>
        /// Written after each heartbeat and read by HeartBeatProcessor to measure how long ago the
        /// last one was sent.
        /// </summary>
        private DateTime lastMessageTime;
        /// <summary>
        /// While true, the heartbeat loop keeps running and a Closing event may start reconnection.
        /// Dispose clears it to stop both.
        /// </summary>
        internal bool sessionStarted = false;
        /// <summary>
        /// Gates heartbeats. It is cleared as soon as reconnection starts and set again only after
        /// a successful Register.
        /// </summary>
        private bool isRunning = false;
        /// <summary>
        /// Set while a reconnection task is in progress, so a second Closing event or a heartbeat
        /// failure does not start another one.
        /// </summary>
        private bool reconStarted = false;
        private object syncObject;
        #endregion "Private Variables"

        #region "constructor "

        /// <summary>
        /// this is the constructor for the Broadcastinterprter class. It opens the connection and establishes the connection with the Broadcast WCF services  
        /// </summary>
        /// <param name="AppConfig">the AppConfig is the Configuration AppConfig file whhich contains the details of DAP-BroadCast and HEBCbroadcast</param>
        public BroadcastInterpreter(ConfigManager AppConfig)
        {
            try
            {
                r_AppConfig = AppConfig;
                // Wraps this object so that callbacks on every client built with this context,
                // including the ones built during reconnection, come back here.
                context = new InstanceContext(this);
                objInstance = this;
                interactiveInterpreter = InteractiveInterpreter.GetInstance(r_AppConfig, "");
                bcastConfig = (ConfigWCFClient)r_AppConfig.AppConfig["CLIDAPBCONN"];
                // The event handlers are attached before Open, so a failure during Open already
                // goes through DAPBroadcastFaulted and DAPBroadcastClosing.
                BroadcastInterpreterClient = WCFHelper.getWCFClient<IDAPBSService>(bcastConfig, context);
                ((ICommunicationObject)BroadcastInterpreterClient).Faulted += new EventHandler(DAPBroadcastFaulted);
                ((ICommunicationObject)BroadcastInterpreterClient).Closing += new EventHandler(DAPBroadcastClosing);
                ((ICommunicationObject)BroadcastInterpreterClient).Open();
                broadcastQueue = new iQueueHandler<byte[]>();
                syncObject = new object();
                lastMessageTime = DateTime.Now;
                sessionStarted = true;
                isRunning = true;
                // The heartbeat loop starts only if every earlier step succeeded. If any step
                // throws, control jumps to a catch and the loop never runs.
                Task.Run(() => HeartBeatProcessor());
            }
            catch (EndpointNotFoundException ex)
            {
                WriteLog(ex.Message + ex.Source + ex.StackTrace);
                // A missing endpoint is reported to the interactive side as a fatal sign-in
                // failure. The exception is not rethrown, so the caller still gets an object.
                interactiveInterpreter.SendMessageSendingFailureMessage("SGIN", "Broadcast DAP Service is not started. Please start DAP", ErrorLevel.FATL);
            }
            catch (Exception ex)
            {
                WriteLog(ex.Message + ex.Source + ex.StackTrace);
                interactiveInterpreter.SendMessageSendingFailureMessage("SGIN", ex.Message, ErrorLevel.FATL);
            }
        }


        #endregion "constructor "

        #region "Methods"

        /// <summary>
        /// Returns an instance of BroadcastInterpreter if an existing instance if available else a new is instance is created
        /// </summary>
        /// <param name="broadcastConfig">the broadcastConfig is the Configuration AppConfig file whhich contains the details of DAP-BroadCast and HEBCbroadcast
        /// </param>
        /// <returns>BroadcastInterpreter instance </returns>
        public static BroadcastInterpreter GetInstance(ConfigManager broadcastConfig)
        {
            try
            {
                // The first call builds the instance. Later calls return that same object and
                // ignore the config argument, while its session runs; one whose channel never
                // opened, or whose session has ended, is built again.
                if (objInstance == null || !objInstance.sessionStarted)
                {
                    objInstance = new BroadcastInterpreter(broadcastConfig);
                }
                return objInstance;
            }
            catch
            {
                throw;
            }

        }

        /// <summary>
        /// This function is used to register the user to the DAP-Broadcast wcf service
        /// </summary>
        /// <param name="userId">this is the UserNumber used to uniquely identify the user in the system</param>
        /// <param name="corelationId">this parameter is used to identify th request from a user. Will be used when there are mutiple 
        /// requests which are in parallel</param>
        /// <param name="membernumber">this number is used to uniquely identify the user within a group. This is required when two users have the sames
        /// userId but different membernumbers</param>
        /// <returns>the errorcode returned by DAP broadcast; Success when the registration succeeded. Please see error class at proxy for
        /// more details</returns>
        public ErrorCodes RegisterBroadcast(string userId, int corelationId, int membernumber)
        {
            try
            {
                // The identifiers are stored before the service call, so reconnection reuses them
                // even if this registration fails or throws.
                userNumber = userId;
                memberId = membernumber;
                this.corelationId = corelationId;
                ErrorCodes errorCode = BroadcastInterpreterClient.Register(userId, corelationId, membernumber);
                // Only a Success result turns on heartbeats and reconnection handling. Any other
                // code is returned to the caller unchanged.
                if (errorCode == ErrorCodes.SUCCESS)
                {
                    sessionStarted = true;
                    isRunning = true;
                }
                return errorCode;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// This function is used to recieve the messages sent by the DAP-Broadcast service
        /// </summary>
        /// <param name="Data">This is the encryped byte array sent by the server</param>
        public void Receive(byte[] Data)
        {
            try
            {
                EncryptDecrypt encryptDecrypt = new EncryptDecrypt();

                WriteLog("Message before Decryption");
                byte[] decryptedData = encryptDecrypt.DecryptBytes(Data);
                WriteLog("Message After decryption");
                // The decrypted bytes go to the interactive interpreter's queue. Nothing is
                // processed on this callback thread beyond decryption.
                interactiveInterpreter.EnqueuReceiver(decryptedData);
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so a bad message is not passed back into
                // the WCF callback dispatch.
                WriteLog(ex.Message + " : from Broadcast Receive ");
            }
        }

        /// <summary>
        /// This method is called when the broadcast channel is faulted. This method unsubscribes from the Faulted event and aborts the WCF connection with DAP-BS service
        /// </summary>
        /// <param name="sender">this is the object which rasied the event </param>
        /// <param name="e">default event argument</param>
        void DAPBroadcastFaulted(object sender, EventArgs e)
        {
            try
            {
                // Only the Faulted handler is removed. Abort then closes the channel, and
                // DAPBroadcastClosing, called directly since Mono's Abort does not raise Closing,
                // starts reconnection. A `new EventHandler` with the same target and method is
                // equal to the attached delegate, so the removal works.
                WriteLog("DAPBroadcastFaulted event called");
                ((ICommunicationObject)BroadcastInterpreterClient).Faulted -= new EventHandler(DAPBroadcastFaulted);
                ((ICommunicationObject)BroadcastInterpreterClient).Abort();
                DAPBroadcastClosing(sender, e);
            }
            catch (Exception ex)
            {
                WriteLog(ex.Message);
            }



        }

        /// <summary>
        /// Starts at most one reconnection task at a time, after an unplanned close.
        /// </summary>
        void DAPBroadcastClosing(object sender, EventArgs e)
        {
            try
            {
                // Dispose clears sessionStarted before it calls Close, so a deliberate shutdown
                // does not pass this check.
                if (!reconStarted && sessionStarted && ((ICommunicationObject)BroadcastInterpreterClient).State != CommunicationState.Opened)
                {
                    reconStarted = true;
                    WriteLog("DAPBroadcastFaulted event called ");
                    isRunning = false;
                    interactiveInterpreter.SendConnectionChangedMessage(InteractiveInterpreter.DISCONNECTED, InteractiveInterpreter.DAPBROADCAST);
                    DateTime openTime = DateTime.Now;
                    // RETRY_INTERVAL is in seconds: it is used as the Join timeout and multiplied
                    // by 1000 for the sleep. RETRY_COUNT is the number of attempts. With
                    // RETRY_COUNT set to 0 the loop is skipped and FAIL is reported straight away.
                    int reconWait = bcastConfig.RETRY_INTERVAL;
                    int reconCount = bcastConfig.RETRY_COUNT;
                    ((ICommunicationObject)BroadcastInterpreterClient).Closing -= new EventHandler(DAPBroadcastClosing);
                    Task.Run(() =>
                    {
                        try
                        {
                            // Each attempt takes at least one interval. For example, with a 10
                            // second interval, an Open that fails after 3 seconds leads to a 7000
                            // ms sleep, and an Open that times out at 10 seconds leads to no
                            // sleep.
                            for (int reconTry = 1; reconTry <= reconCount; reconTry++)
                            {
                                try
                                {
                                    WriteLog("Trying to start DAP Broadcast connection ..Try : " + reconTry);
                                    // The config is read again and a new client is built on each
                                    // attempt, because a closed or aborted WCF channel cannot be
                                    // reopened.
                                    bcastConfig = (ConfigWCFClient)r_AppConfig.AppConfig["CLIDAPBCONN"];
                                    openTime = DateTime.Now;
                                    BroadcastInterpreterClient = WCFHelper.getWCFClient<IDAPBSService>(bcastConfig, context);
                                    // Open runs on its own thread, so the Join below can stop
                                    // waiting for a hung connect after reconWait seconds.
                                    var t = new Thread(() =>
                                    {
                                        try
                                        {
                                            ((ICommunicationObject)BroadcastInterpreterClient).Open();
                                        }
                                        catch (Exception ex)
                                        {
                                            WriteLog(ex.Message);
                                        }
                                    });
                                    t.Start();
                                    var threadCompleted = t.Join(TimeSpan.FromSeconds(reconWait));
                                    // The attempt counts as failed if the Join timed out, or if
                                    // Open ended without reaching Opened, for example when Open
                                    // threw inside the thread.
                                    if (!threadCompleted || ((ICommunicationObject)BroadcastInterpreterClient).State != CommunicationState.Opened)
                                    {
                                        try
                                        {
                                            // The client that did not open is released first,
                                            // so it can neither pile up nor open late. On .NET
                                            // Framework, t.Abort raises a ThreadAbortException in
                                            // the opening thread. Any error from either abort is
                                            // only logged.
                                            ((ICommunicationObject)BroadcastInterpreterClient).Abort();
                                            t.Abort();
                                        }
                                        catch (Exception ex)
                                        {
                                            WriteLog(ex.Message);
                                        }
                                        var waitTime = reconWait * 1000 - DateTime.Now.Subtract(openTime).TotalMilliseconds;
                                        WriteLog("Broadcast thread sleeping for " + waitTime);
                                        Thread.Sleep(TimeSpan.FromMilliseconds(waitTime > 0 ? waitTime : 0));
                                        // Skips the sleep at the bottom of the loop, because the
                                        // remaining wait was already spent just above.
                                        continue;
                                    }
                                    WriteLog(" Connection to DAP Broadcast successful");
                                    // Opening alone is not enough. The stored identifiers must be
                                    // registered again before broadcasts resume.
                                    ErrorCodes errorCode = BroadcastInterpreterClient.Register(userNumber, corelationId, memberId);
                                    if (errorCode == ErrorCodes.SUCCESS)
                                    {
                                        isRunning = true;
                                        reconStarted = false;
                                        WriteLog(" Registering to Broadcast successful");
                                        // Reports all three links as connected, then attaches the
                                        // handlers to the new client so a later drop is detected
                                        // again.
                                        interactiveInterpreter.SendConnectionChangedMessage(InteractiveInterpreter.CONNECTED, InteractiveInterpreter.HOSTBROADCAST);
                                        interactiveInterpreter.SendConnectionChangedMessage(InteractiveInterpreter.CONNECTED, InteractiveInterpreter.HOSTINTERACTIVE);
                                        interactiveInterpreter.SendConnectionChangedMessage(InteractiveInterpreter.CONNECTED, InteractiveInterpreter.DAPBROADCAST);
                                        ((ICommunicationObject)BroadcastInterpreterClient).Faulted += new EventHandler(DAPBroadcastFaulted);
                                        ((ICommunicationObject)BroadcastInterpreterClient).Closing += new EventHandler(DAPBroadcastClosing);
                                        return;
                                    }
                                    // The new client has no handlers attached yet, so the Abort
                                    // that follows does not raise DAPBroadcastClosing again.
                                    WriteLog(" Registering to Broadcast failed");
                                    ((ICommunicationObject)BroadcastInterpreterClient).Abort();
                                }
                                catch (Exception ex)
                                {
                                    WriteLog(ex.Message + " : Error in DAPBroadcastFaulted");
                                }
                                // After a registration failure or an exception, the attempt waits
                                // out the rest of the interval, measured from openTime.
                                var remainingWait = reconWait * 1000 - DateTime.Now.Subtract(openTime).TotalMilliseconds;
                                WriteLog("Broadcast thread sleeping for " + remainingWait);
                                Thread.Sleep(TimeSpan.FromMilliseconds(remainingWait > 0 ? remainingWait : 0));
                            }
                            // Runs only when every attempt has been used up. It clears
                            // reconStarted so a later Closing event can try again, and reports
                            // FAIL for BCST.
                            if (((ICommunicationObject)BroadcastInterpreterClient).State != CommunicationState.Opened || !isRunning)
                            {
                                reconStarted = false;
                                WriteLog(" Registering to Broadcast failed..Sending LogOff to Exe");
                                interactiveInterpreter.SendConnectionChangedMessage(InteractiveInterpreter.FAILED, InteractiveInterpreter.DAPBROADCAST);
                            }
                        }
                        catch (Exception ex)
                        {
                            WriteLog(ex.Message + ex.StackTrace);
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                WriteLog(ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// Both handlers are removed before Abort, so this teardown does not count as a drop and
        /// start reconnection.
        /// </summary>
        internal void UnSubscribe()
        {
            try
            {
                ((ICommunicationObject)BroadcastInterpreterClient).Faulted -= new EventHandler(DAPBroadcastFaulted);
                ((ICommunicationObject)BroadcastInterpreterClient).Closing -= new EventHandler(DAPBroadcastClosing);
                if (((ICommunicationObject)BroadcastInterpreterClient).State == CommunicationState.Opened)
                {
                    ((ICommunicationObject)BroadcastInterpreterClient).Abort();
                }
            }
            catch (Exception ex)
            {
                WriteLog("Error in Unsubscribing broadcast events");
                WriteLog(ex.Message + ex.Source + ex.StackTrace);
            }
        }

        /// <summary>
        /// Sends a heartbeat once no message has arrived for half of the binding's ReceiveTimeout,
        /// so the service sees traffic before that timeout expires.
        /// </summary>
        private void HeartBeatProcessor()
        {
            try
            {
                // For example, a 10 minute ReceiveTimeout gives wait = 300000 ms.
                int wait = (int)(bcastConfig.BINDING.ReceiveTimeout.TotalMilliseconds / 2);
                int sleep = wait;
                while (sessionStarted)
                {
                    try
                    {
                        Thread.Sleep(sleep);
                        // After sleeping, sleep is reused to hold the time, in milliseconds,
                        // since the last heartbeat.
                        sleep = (int)DateTime.Now.Subtract(lastMessageTime).TotalMilliseconds;
                        if (sleep >= wait)
                        {
                            if (isRunning)
                            {
                                try
                                {
                                    // Only a heartbeat updates lastMessageTime, so one is sent
                                    // every wait milliseconds whatever the DAP broadcasts; the DAP
                                    // counts heartbeats alone as signs of life.
                                    BroadcastInterpreterClient.HeartBeat();
                                    lastMessageTime = DateTime.Now;
                                    WriteLog("Broadcast heartBeat sent at " + DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss.fff"));
                                }
                                catch (Exception ex)
                                {

                                    WriteLog("Broadcast Channel Faulted called from HeartBeatProcessor");
                                    WriteLog(ex.Message + ex.StackTrace);
                                    if (!reconStarted)
                                    {
                                        // A failed heartbeat is treated like a channel fault,
                                        // which aborts the channel and starts reconnection through
                                        // the Closing handler, unless reconnection is already
                                        // running.
                                        DAPBroadcastFaulted(new Object(), new EventArgs());
                                    }
                                }
                            }
                            sleep = wait;
                        }
                        else
                        {
                            // Sleeps just long enough to wake up exactly wait ms after the last
                            // heartbeat. For example, with wait 300000 and idle 120000, the loop
                            // sleeps 180000.
                            sleep = wait - sleep;
                            // If lastMessageTime is ahead of the clock, the idle time is negative
                            // and wait - idle is larger than wait. Such values are clamped to 0 so
                            // the loop checks again at once.
                            if (sleep < 0 || sleep > wait)
                            {
                                sleep = 0;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        WriteLog(ex.Message + ex.StackTrace);
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog(ex.Message + ex.StackTrace);
            }
        }


        /// <summary>
        /// All logging goes through the interactive interpreter, so logging depends on that interpreter
        /// being set.
        /// </summary>
        private void WriteLog(string LogtoWrite)
        {
            interactiveInterpreter.WriteLog(LogtoWrite);
        }



        #endregion "Methods"

        #region "IDisposable Methods"

        public void Dispose()
        {
            try
            {
                // Cleared first so that closing the channel does not start reconnection, and so
                // the heartbeat loop exits after its current sleep.
                sessionStarted = false;
                ((ICommunicationObject)BroadcastInterpreterClient).Abort();
                BroadcastInterpreterClient = null;
            }
            catch (Exception ex)
            {
                WriteLog(ex.Message);
            }
        }
        #endregion "IDisposable Methods"
    }
}
