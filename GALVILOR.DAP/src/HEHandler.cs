/*
 * Manages one user session with the host over two channels, an interactive one built through
 * IIHandler and a broadcast one through BIHandler, and serves as their INotify callback. Sending
 * goes through a swappable delegate. Until both channels are up and the login reply code is 0, it
 * points at LoginDAPAndSend, which connects and logs in before sending; after that it points at
 * sendData, which only relays. Any channel failure, host logoff or LogOffDAP resets the delegate,
 * so the next Send logs in again. Connection state is kept in static flags here and on
 * DAPService, and every failed login empties DAPService.LoggedinClients.
 */
using System;
using GALVILOR.COMMON;
using static GALVILOR.COMMON.CommonFunctions;
using GALVILOR.COMMON.Configuration;
using static GALVILOR.COMMON.Constants;
using GALVILOR.COMMON.Security;
using GALVILOR.MESSAGES;
using GALVILOR.NET;
using System.ServiceModel;

namespace GALVILOR.DAP
{
    /// <summary>
    /// Host End Handler for Interactive and Broadcast Messages
    /// </summary>
    class HEHandler : INotify
    {
        #region Variables

        private ConfigApplication _dapConfig;

        /// <summary>
        /// To Send Data To HEHandler
        /// </summary>
        delegate void FuncSend(byte[] data);

        // A config manager for handling configuration settings
        internal static ConfigManager AppConfigManager;

        //Handler for Interactive Communication
        private IIHandler _interactiveHandler;

        //Handler for Broadcast Communication
        private BIHandler _broadcastHandler;

        // delegate for handling data received from the host
        private NetDataCallback DummyCallBck;

        //Action to call on logout notification
        private Action LogoutNotificationReceiver;

        //Action to call on disconnect Notification
        private Action<ConnectStatus> DisconnectNotify;

        internal static DateTime _dtBusinessDate;
        internal static DateTime? _dtCertificateExpiryDate;
        internal static int CertificateExpiryReminderCount;

        // Sync object for Send Interactive Messages
        private object _syncInteraciveSend;

        // LUDD Application Data .. to handle setting up of DAPService Data
        internal static string[] headerData;
        internal static char LuddTrustedFlag;
        /// <summary>
        /// Written as a side effect when SecurityBase builds its handshake headers: the configured
        /// CONNECTIONIP is stored here as well as in the header's IP field.
        /// </summary>
        internal static string DAPIPAddress;

      
        // Sync object for Send QI Messages
        private object _syncQISend;

       
        // actual function to be used for sending data
        private FuncSend _funcToSendInteractive;

        //To check host connectivity
        internal static bool IsDAPConnected;

        //To check whether the user has logged in to the system
        internal static bool IsDAPLoggedIn;

        #endregion Variables

        /// <summary>
        /// Initilaizes the DAP Interactive and Broadcast Connections.
        /// </summary>
        /// <param name="interactiveCallback"></param>
        /// <param name="broadcastCallback"></param>
        /// <param name="logoutNotificationReceiver"></param>
        /// <param name="disconnectNotify"></param>
        public HEHandler(NetDataCallback interactiveCallback, NetDataCallback broadcastCallback, Action logoutNotificationReceiver, Action<ConnectStatus> disconnectNotify)
        {
            // Any exception while building the handlers is logged and not rethrown, so the caller
            // still receives the object.
            try
            {
                // Passing this as the INotify lets each channel handler report status changes and
                // host logoff back through NotifyConnectStatusChange and handleDAPLogoff.
                _interactiveHandler = new IIHandler(interactiveCallback, this);
                _broadcastHandler = new BIHandler(broadcastCallback, this);
                LogoutNotificationReceiver = logoutNotificationReceiver;
                DisconnectNotify = disconnectNotify;
                // Starts in the log-in-first state, so the first Send connects both channels and
                // logs in before its data goes out.
                _funcToSendInteractive = LoginDAPAndSend;
                // Send locks on this object, so concurrent callers run the send delegate one at a
                // time, including a lazy login.
                _syncInteraciveSend = new object();
                // The business date is static, so each new handler resets it to its own
                // construction time for every reader.
                _dtBusinessDate = DateTime.Now;
            }
            catch (Exception ex)
            {
                DAPService.DAPLogger.writeToExceptionLog(ex, ".ctor");
            }
        }

        /// <summary>
        /// Send Log Off Message to DAP
        /// </summary>
        /// <returns></returns>
        public ErrorCodes LogOffDAP()
        {
            try
            {
                // Cleared before the logoff is sent, so the flag reads false even when the logoff
                // then fails.
                IsDAPLoggedIn = false;

                //Send Secure LogOff Message
                if ((_interactiveHandler.SendLUDDLogOff()) == 0)
                {
                    // The broadcast channel is closed only after the interactive logoff returns 0;
                    // any other return leaves both channels as they are and yields ERROR. A
                    // successful logoff rearms the login delegate, so the next Send logs in again.
                    _broadcastHandler.Disconnect();
                    _funcToSendInteractive = LoginDAPAndSend;
                    IsDAPConnected = false;
                    DAPService.isInteractiveConnected = false;
                    return ErrorCodes.SUCCESS;
                }

                return ErrorCodes.ERROR;
              
            }
            catch (Exception ex)
            {
                DAPService.DAPLogger.writeToExceptionLog(ex, "LogOffDAP");
                return ErrorCodes.ERROR;
            }
        }

        /// <summary>
        /// LogIn To DAP
        /// </summary>
        /// <returns></returns>
        public ErrorCodes LoginDAP(byte[] data = null)
        {
            try
            {
                // The fault for a failed interactive connect reports ErrorCode 2, as a broadcast
                // connect failure does.
                short s_rc = 0;
                if (_interactiveHandler.Connect())
                {
                    // Set as soon as the interactive channel connects, before the login reply is
                    // checked, and cleared again when the sign-on fails; LoginDAPAndSend sets it
                    // only after a reply code of 0.
                    IsDAPLoggedIn = true;
                    DAPService.isInteractiveConnected = true;

                    // data is null when the method is called without arguments and is handed to
                    // SendLUDDLogin unchanged; a non-zero return counts as a sign-on failure, and
                    // its code goes into the fault.
                    s_rc = _interactiveHandler.SendLUDDLogin(data);

                    if ((s_rc) == 0)
                    {
                        // Reflects only the interactive login result and is set before the
                        // broadcast channel is tried.
                        IsDAPConnected = true;

                        // The broadcast channel is opened only after the interactive login
                        // succeeded; both must be up before the send delegate is switched.
                        if (_broadcastHandler.Connect())
                        {
                            //Record Application running time as soon as connections are established...
                            //...to ensure login request has been sent...NT20.Req11
                            DAPService.isBroadcastConnected = true;
                            DAPService.lastBroadcastMessageTime = DateTime.Now;
                            // From here on Send relays directly without logging in again, until a
                            // channel failure or host logoff resets the delegate.
                            _funcToSendInteractive = sendData;
                            return ErrorCodes.SUCCESS;
                        }

                        // Every failure path empties DAPService.LoggedinClients before raising the
                        // fault to the WCF caller.
                        DAPService.LoggedinClients.Clear();

                        // ErrorCode 2 marks a broadcast or interactive connect failure; sendData
                        // uses the same code when either channel flag is down.
                        DAPException dapException = new DAPException
                        {
                            ErrorCode = (short)ErrorCodes.DAPError,
                            Message = "Error occured in connecting to Broadcast server",
                            StackTrace = Environment.StackTrace
                        };

                        // InnerExceptionMessage is never set on these faults, so the null renders
                        // as nothing between its two commas.
                        string exceptionMessage = dapException.Message + ", " + dapException.ErrorCode + ", "
                            + dapException.InnerExceptionMessage + ", "
                            + dapException.StackTrace;

                        DAPService.DAPLogger.writeToGeneralLog(exceptionMessage, "LoginDAP", INFOLOGGINGLEVEL.DetailedCessation);

                        throw new FaultException<DAPException>(dapException, new FaultReason(dapException.Message));
                    }
                    else
                    {
                        IsDAPConnected = false;
                        IsDAPLoggedIn = false;
                        DAPService.LoggedinClients.Clear();

                        DAPException dapException = new DAPException
                        {
                            ErrorCode = s_rc,
                            Message = "Error Occured in DAP Signon",
                            StackTrace = Environment.StackTrace
                        };

                        string exceptionMessage = dapException.Message + ", " + dapException.ErrorCode + ", "
                            + dapException.InnerExceptionMessage + ", "
                            + dapException.StackTrace;

                        DAPService.DAPLogger.writeToGeneralLog(exceptionMessage, "LoginDAP", INFOLOGGINGLEVEL.DetailedCessation);

                        throw new FaultException<DAPException>(dapException, new FaultReason(dapException.Message));
                    }
                }
                else
                {
                    DAPService.LoggedinClients.Clear();
                    DAPException dapException = new DAPException
                    {
                        ErrorCode = (short)ErrorCodes.DAPError,
                        Message = "Error occured in connecting to Interactive server",
                        StackTrace = Environment.StackTrace
                    };

                    string exceptionMessage = dapException.Message + ", " + dapException.ErrorCode + ", "
                            + dapException.InnerExceptionMessage + ", "
                            + dapException.StackTrace;

                    DAPService.DAPLogger.writeToGeneralLog(exceptionMessage, "LoginDAP", INFOLOGGINGLEVEL.DetailedCessation);

                    throw new FaultException<DAPException>(dapException, new FaultReason(dapException.Message));
                }
            }
            catch (FaultException<DAPException> faulex)
            {
                // Faults raised in the try land here, are logged a second time in summary form and
                // are rethrown; any other exception goes to the exception log and is rethrown as
                // well.
                DAPService.DAPLogger.writeToGeneralLog(faulex.Message + " " + faulex.Code + " " + faulex.InnerException + " " + faulex.Source, "LoginDAP", INFOLOGGINGLEVEL.DetailedCessation);
                throw faulex;
            }
            catch (Exception ex)
            {
                DAPService.DAPLogger.writeToExceptionLog(ex, "LoginDAP");
                throw ex;
            }
        }


        /// <summary>
        /// Disconnect Brodcast Channel if existing and create new one
        /// </summary>
        /// <param name="reconnect"></param>
        internal bool DisconnectBroadcast(bool reconnect = false)
        {
            try
            {
                // reconnect is passed straight to the handler; an exception is logged and reported
                // as false instead of propagating.
                _broadcastHandler.Disconnect(reconnect);
                return true;
            }
            catch (Exception ex)
            {
                DAPService.DAPLogger.writeToExceptionLog(ex, "DisconnectBroadcast");
            }
            return false;
        }

        /// <summary>
        /// Disconnect Interactive Channel if existing and create new one
        /// </summary>
        /// <param name="reconnect"></param>
        internal bool DisconnectInteractive(bool reconnect = false)
        {
            try
            {
                // Same contract as DisconnectBroadcast, but for the interactive channel.
                _interactiveHandler.Disconnect(reconnect);
                return true;
            }
            catch (Exception ex)
            {
                DAPService.DAPLogger.writeToExceptionLog(ex, "DisconnectInteractive");
            }
            return false;
        }

        /// <summary>
        /// Sends Login Data for Dap and then call sendData
        /// </summary>
        /// <param name="data"></param>
        private void LoginDAPAndSend(byte[] data)
        {
            try
            {
                short s_rc = 0;
                // Runs only through Send's lock, so at most one caller at a time performs this
                // connect-and-login sequence.
                if (_interactiveHandler.Connect())
                {
                    DAPService.isInteractiveConnected = true;
                    // The same buffer serves as the login payload and, once both channels are up,
                    // is sent again through sendData as the first interactive message.
                    s_rc = _interactiveHandler.SendLUDDLogin(data);
                    if ((s_rc) == 0)
                    {
                        // Unlike LoginDAP, the logged-in flag is set only after the login reply
                        // code is 0.
                        IsDAPLoggedIn = true;
                        IsDAPConnected = true;
                        
                        if (_broadcastHandler.Connect())
                        {
                            DAPService.isBroadcastConnected = true;
                            DAPService.DAPLogger.writeToGeneralLog(string.Format("Sending user Login Request at {0} ", DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss.fff")), "LoginDAPAndSend", INFOLOGGINGLEVEL.DetailedCessation);
                            // The data is sent before the delegate is switched; if sendData
                            // throws, the delegate stays on LoginDAPAndSend and the next Send
                            // repeats the login.
                            sendData(data);
                            _funcToSendInteractive = sendData;
                        }
                        else
                        {
                            DAPService.LoggedinClients.Clear();

                            DAPException dapException = new DAPException
                            {
                                ErrorCode = (short)ErrorCodes.DAPError,
                                Message = "Error occured in connecting to Broadcast server",
                                StackTrace = Environment.StackTrace
                            };

                            string exceptionMessage = dapException.Message + ", " + dapException.ErrorCode + ", "
                                + dapException.InnerExceptionMessage + ", "
                                + dapException.StackTrace;

                            DAPService.DAPLogger.writeToGeneralLog(exceptionMessage, "LoginDAPAndSend", INFOLOGGINGLEVEL.DetailedCessation);

                            throw new FaultException<DAPException>(dapException, new FaultReason(dapException.Message));
                        }
                    }
                    else
                    {
                        IsDAPConnected = false;
                        IsDAPLoggedIn = false;
                        DAPService.LoggedinClients.Clear();

                        DAPException dapException = new DAPException
                        {
                            ErrorCode = s_rc,
                            Message = "Error Occured in DAP Signon",
                            StackTrace = Environment.StackTrace
                        };

                        string exceptionMessage = dapException.Message + ", " + dapException.ErrorCode + ", "
                            + dapException.InnerExceptionMessage + ", "
                            + dapException.StackTrace;

                        DAPService.DAPLogger.writeToGeneralLog(exceptionMessage, "LoginDAPAndSend", INFOLOGGINGLEVEL.DetailedCessation);

                        throw new FaultException<DAPException>(dapException, new FaultReason(dapException.Message));
                    }
                }
                else
                {
                    DAPService.LoggedinClients.Clear();
                    DAPException dapException = new DAPException
                    {
                        ErrorCode = (short)ErrorCodes.DAPError,
                        Message = "Error occured in connecting to Interactive server",
                        StackTrace = Environment.StackTrace
                    };

                    string exceptionMessage = dapException.Message + ", " + dapException.ErrorCode + ", "
                        + dapException.InnerExceptionMessage + ", "
                        + dapException.StackTrace;

                    DAPService.DAPLogger.writeToGeneralLog(exceptionMessage, "LoginDAPAndSend", INFOLOGGINGLEVEL.DetailedCessation);

                    throw new FaultException<DAPException>(dapException, new FaultReason(dapException.Message));
                }
            }
            catch (FaultException<DAPException> faulex)
            {
                DAPService.DAPLogger.writeToGeneralLog(faulex.Message + " " + faulex.Code + " " + faulex.InnerException + " " + faulex.Source, "LoginDAPAndSend", INFOLOGGINGLEVEL.DetailedCessation);
                throw faulex;
            }
            catch (Exception ex)
            {
                DAPService.DAPLogger.writeToExceptionLog(ex, "LoginDAPAndSend");
                throw ex;
            }
        }

        /// <summary>
        /// Sends Interactive Data to server
        /// </summary>
        /// <param name="data"></param>
        public void Send(byte[] data)
        {
            try
            {
                lock (_syncInteraciveSend) // multiple thread may call at a time
                {
                    // Calls whichever of LoginDAPAndSend or sendData is current; faults from
                    // either are logged again here and rethrown to the caller.
                    _funcToSendInteractive(data);
                }
            }
            catch (FaultException<DAPException> faultexcep)
            {
                DAPService.DAPLogger.writeToGeneralLog(faultexcep.Message + " " + faultexcep.Code + " " + faultexcep.InnerException + " " + faultexcep.Source, "Send", INFOLOGGINGLEVEL.DetailedCessation);
                throw faultexcep;
            }
            catch (Exception ex)
            {
                DAPService.DAPLogger.writeToExceptionLog(ex, "Send");
                throw ex;
            }
        }

        /// <summary>
        /// Send Interactive Data to server
        /// </summary>
        /// <param name="data"></param>
        private void sendData(byte[] data)
        {
            try
            {
                // Both DAPService flags must be true; otherwise a fault with ErrorCode 2 reports
                // their states, for example Interactive Connected : True , Broadcast Connected :
                // False.
                if (DAPService.isInteractiveConnected && DAPService.isBroadcastConnected)
                {
                    _interactiveHandler.SendData(data);
                }
                else
                {
                    throw new FaultException<DAPException>(new DAPException { ErrorCode = (short)ErrorCodes.DAPError, Message = "Error in Communication..Interactive Connected : " + DAPService.isInteractiveConnected + " , Broadcast Connected : " + DAPService.isBroadcastConnected, StackTrace = "" }, new FaultReason("Error occured in Communication"));
                }
            }
            catch (FaultException<DAPException> faulex)
            {
                DAPService.DAPLogger.writeToGeneralLog(faulex.Message + " " + faulex.Code + " " + faulex.InnerException + " " + faulex.Source, "sendData", INFOLOGGINGLEVEL.DetailedCessation);
                throw faulex;
            }
            catch (Exception ex)
            {
                DAPService.DAPLogger.writeToExceptionLog(ex, "sendData");
                throw ex;
            }
        }

        /// <summary>
        /// Notify Disconnection from DAP
        /// </summary>
        /// <param name="connStatus"></param>
        public void NotifyConnectStatusChange(ConnectStatus connStatus)
        {
            try
            {
                // Statuses not listed fall through without effect; any exception, including one
                // from the caller's DisconnectNotify, is logged and not rethrown.
                switch (connStatus)
                {
                    case ConnectStatus.InteractiveFail:
                        // A broken interactive channel rearms the login delegate, tells the caller
                        // and then closes the broadcast channel, since sending needs both. The
                        // delegate is rearmed under Send's lock, so a first send that is running
                        // cannot overwrite it afterwards.
                        lock (_syncInteraciveSend)
                        {
                            _funcToSendInteractive = LoginDAPAndSend;
                        }
                        IsDAPLoggedIn = false;
                        DAPService.DAPLogger.writeToGeneralLog("Sender Connection Broken with Host EnD", "NotifyConnectStatusChange", INFOLOGGINGLEVEL.DetailedCessation);

                        DisconnectNotify(connStatus);
                        if (_broadcastHandler != null)
                        {
                            _broadcastHandler.Disconnect();
                        }
                        break;
                    case ConnectStatus.BroadcastFail:
                        // Mirrors the interactive case: the caller is notified first, then the
                        // interactive channel is closed.
                        lock (_syncInteraciveSend)
                        {
                            _funcToSendInteractive = LoginDAPAndSend;
                        }
                        IsDAPLoggedIn = false;
                        DAPService.DAPLogger.writeToGeneralLog("Broadcast Connection Broken with Host EnD", "NotifyConnectStatusChange", INFOLOGGINGLEVEL.DetailedCessation);

                        DisconnectNotify(connStatus);
                        DAPService.DAPLogger.writeToGeneralLog("Broadcast Connection Failed, So Disconnecting Interactive Connection", "NotifyConnectStatusChange", INFOLOGGINGLEVEL.DetailedCessation);
                        if (_interactiveHandler != null)
                        {
                            _interactiveHandler.Disconnect();
                        }

                        break;
                    // Plain disconnect and reconnect events are only forwarded to the caller; no
                    // flags or delegates change.
                    case ConnectStatus.InteractiveDisconnect:
                        DisconnectNotify(connStatus);
                        break;
                    case ConnectStatus.BroadcastDisconnect:
                        DisconnectNotify(connStatus);
                        break;
                    case ConnectStatus.InteractiveReconnect:
                        DisconnectNotify(connStatus);
                        break;
                    case ConnectStatus.BroadcastReconnect:
                        DisconnectNotify(connStatus);
                        break;
                }
            }
            catch (Exception ex)
            {
                DAPService.DAPLogger.writeToExceptionLog(ex, "NotifyConnectStatusChange");
            }
        }

        /// <summary>
        /// Handle DAPLogOff Message
        /// </summary>
        public void handleDAPLogoff()
        {
            try
            {
                // The delegate is rearmed before the channels are torn down, so the next Send logs
                // in again.
                _funcToSendInteractive = LoginDAPAndSend;
                // mgtyList is static on IIHandler, so clearing it affects every IIHandler
                // instance.
                IIHandler.mgtyList.Clear();
                _interactiveHandler.Disconnect();
                _broadcastHandler.Disconnect();
                DAPService.DAPLogger.writeToGeneralLog("HAndleDAPLogOff called n mgty cleared", "handleDAPLogoff", INFOLOGGINGLEVEL.DetailedCessation);
            }
            catch (Exception ex)
            {
                DAPService.DAPLogger.writeToExceptionLog(ex, "handleDAPLogoff");
            }
        }

        public void handleNoUserConnected(int channel)
        {}
    }
}
