/*
 * Keeps one network connection to the host and moves it through three phases, each marked by which
 * receiver is set as the connection's data callback. In the first phase, SendLUDDLogin sends an
 * SGNN request and blocks on _waitForResponse while processLoginResponse handles the 811 reply and
 * one or more message-100 parts that PopulateMGTYArray collects into the static mgtyList. Once the
 * list is complete, a trusted gateway is released at once; an untrusted one first runs a key
 * exchange (messages 9 and 8) through secureConnectReceiver and processSecureConnect. After that,
 * interaciveDataReceiver validates and decrypts incoming traffic, and SendData uses mgtyList and
 * MakeHeader to frame, and where flagged encrypt, outgoing messages. The handlers share
 * _lastError, the static HEHandler flags and the reconStarted guard, which keeps a second
 * reconnect loop from starting while one is already running.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using GALVILOR.MESSAGES;
using GALVILOR.COMMON;
using GALVILOR.COMMON.Security;
using GALVILOR.NET;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.ServiceModel;
using GALVILOR.LOGGER;
using static GALVILOR.COMMON.Constants;
using Configuration = GALVILOR.COMMON.Configuration;

namespace GALVILOR.DAP
{
    internal class IIHandler : SecurityBase
    {
        #region variables
        /// <summary>
        /// The current connection; Connect replaces it with a fresh NetComm each time, so a
        /// callback set on the old instance does not carry over.
        /// </summary>
        private NetComm _commInteractive;
        private NetDataCallback _interactiveCallback;
        private INotify _hostHandler;
        /// <summary>
        /// Set by the response handlers when a login or logoff outcome is known; SendLUDDLogin and
        /// SendLUDDLogOff block on it with no timeout.
        /// </summary>
        private ManualResetEventSlim _waitForResponse;
        /// <summary>
        /// Result handed back by login and logoff: preset to 2 before login, set to 0 on success
        /// and 1 on failure by the handlers.
        /// </summary>
        short _lastError;
        protected bool reconRejected;
        /// <summary>
        /// Set before a background reconnect is queued so that other disconnect signals arriving at
        /// the same time do not start another loop.
        /// </summary>
        protected bool reconStarted;
        static string memberLogin = "0";
        private object _syncIneractive;
        internal static Configuration.ConfigGALVILORSecurity _SecurityConfig;
        private bool _bCertificateErrorOccured;
        private bool _bCertificatefilenotfound;
        /// <summary>
        /// Keyed by message number; SendData sends only numbers found here, and MakeHeader reads
        /// each entry's encryption flag and code. It is cleared at the start of every login.
        /// </summary>
        internal static Dictionary<int, MGTYMessage> mgtyList;
        private object _syncProxy;
        /// <summary>
        /// True while the list is still arriving in parts (last element not "Y"); the secure
        /// handshake starts only once this is false.
        /// </summary>
        static bool CanAddToMgty;
        private static char[] charSeperator;
        static System.Security.Cryptography.X509Certificates.X509Certificate memberPublicCertificate;
        private bool isMessageReconnected;
        #endregion

        #region constructor
        public IIHandler(NetDataCallback interactiveCallback, INotify hostHandler)
        {
            _interactiveCallback = interactiveCallback;
            _hostHandler = hostHandler;
            _syncProxy = new object();
            _waitForResponse = new ManualResetEventSlim(false);
            // Resets the shared static login flag and replaces the static list, so a new instance
            // always starts logged out with no permitted messages.
            HEHandler.IsDAPLoggedIn = false;
            charSeperator = new char[] { '~' };
            mgtyList = new Dictionary<int, MGTYMessage>();
        }
        #endregion

        #region implementation of INotify
        /// <summary>
        /// Expects data to be a 128-byte header followed by the body, with the ASCII body length at
        /// header bytes 3–6 and the message number at 10–13. It sends a 4-digit total-length
        /// prefix, the rebuilt header and the body; for example, a 200-byte unencrypted body gives
        /// 200 + 128 + 4 = 332, sent as "0332".
        /// </summary>
        public void SendData(byte[] data)
        {
            try
            {
                string secureSggHashMessage = "";
                int hashLength = 0;
                string hashString = "";
                int signDataLength = 0;
                int signHashLng = 0;

                byte[] signLength = new byte[4];
                byte[] Header = new byte[MessageHelper.HeaderLength];
                // Only the header is copied out; MakeHeader later overwrites fields in this copy
                // and leaves the caller's array unchanged.
                Array.Copy(data, Header, Header.Length);
                byte[] msgData;

                int messageLength = System.Convert.ToInt16(System.Text.Encoding.ASCII.GetString(Header, 3, 4).Trim());
                string msgStr = System.Text.Encoding.ASCII.GetString(data, 0, Header.Length);
                string SGGSndMessage = System.Text.Encoding.ASCII.GetString(data, Header.Length, messageLength);
                int messageNumber = System.Convert.ToInt16(msgStr.Substring(10, 4).Trim());
                // Total frame size counts the 4-byte length prefix as well as header and body.
                signHashLng = (messageLength + Header.Length) + 4;

                DAPService.DAPLogger.writeToInteractiveLog("Message before encryption");
                DAPService.DAPLogger.writeToInteractiveLog(msgStr + "\r\n" + SGGSndMessage);
                // A message number missing from the list is logged and dropped without raising
                // anything to the caller.
                if (mgtyList.ContainsKey(messageNumber))
                {
                    // Encryption applies only when the gateway is untrusted and the list marks
                    // this message with 'Y'.
                    if ((HEHandler.LuddTrustedFlag == 'N') && (mgtyList[messageNumber].MessageEncryptionFlag == 'Y'))
                    {
                        // Uses the security manager created during ConnectSecurely, so it relies
                        // on the secure handshake having completed for this session.
                        string encryptedMessage = secureSendDataHash(System.Text.Encoding.ASCII.GetBytes(SGGSndMessage));
                        secureSggHashMessage = encryptedMessage;
                        hashLength = secureSggHashMessage.Length;
                        // An empty result from the encryption step counts as failure and becomes a
                        // FaultException, which the first catch below passes on to the caller.
                        if (encryptedMessage.Length == 0)
                        {
                            Exception Ex = new Exception("Error in Encryption of Message");
                            DAPService.DAPLogger.writeToExceptionLog(Ex, "SendData");
                            throw new FaultException<DAPException>(new DAPException { ErrorCode = (short)ErrorCodes.DAPError, Message = Ex.Message, StackTrace = "" }, new FaultReason("Unable to Login.Certificate not found/ Certificate Expired."));
                        }

                        // The header length field must carry the encrypted length rather than the
                        // plain one, and the total is recomputed from it; hashString and
                        // signDataLength are "" and 0 here, so the total is encrypted length +
                        // 132.
                        messageLength = hashLength;
                        SGGSndMessage = secureSggHashMessage + hashString;
                        signHashLng = hashLength + signDataLength + Header.Length + 4;
                    }
                    signLength = System.Text.Encoding.ASCII.GetBytes(signHashLng.ToString().PadLeft(4, '0'));
                    byte[] Buffer = new byte[signHashLng];
                    // MakeHeader returns null if it fails, in which case the header copy below
                    // throws and the general catch logs the failure.
                    Header = MakeHeader(Header, messageNumber, messageLength);
                    msgData = System.Text.Encoding.ASCII.GetBytes(SGGSndMessage);
                    // Frame layout: bytes 0–3 length prefix, 4–131 header, body from 132.
                    System.Buffer.BlockCopy(signLength, 0, Buffer, 0, 4);
                    System.Buffer.BlockCopy(Header, 0, Buffer, 4, Header.Length);
                    System.Buffer.BlockCopy(msgData, 0, Buffer, Header.Length + 4, msgData.Length);
                    _commInteractive.WriteData(Buffer);
                    // Buffer bytes 14–17 are the header's message-number field (offset 10) moved
                    // by the 4-byte prefix.
                    DAPService.DAPLogger.writeToGeneralLog(string.Format("Message  {0}  sending to H.E at  {1}", System.Text.Encoding.ASCII.GetString(Buffer, 14, 4), System.DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss.fff")), "SendData", INFOLOGGINGLEVEL.DetailLogging);
                    DAPService.DAPLogger.writeToInteractiveLog("Message Sent to H.E....");
                    DAPService.DAPLogger.writeToInteractiveLog(Buffer);

                }
                else
                {
                    DAPService.DAPLogger.writeToInteractiveLog("Message not Sent to H.E as message number " + messageNumber + " is not present in MGTY ");
                    DAPService.DAPLogger.writeToInteractiveLog(data);
                }
            }
            catch (FaultException<DAPException> fe)
            {
                // Only encryption faults reach the caller; any other exception is logged and
                // swallowed, so the send fails without any signal.
                throw fe;
            }
            catch (Exception ex)
            {
                DAPService.DAPLogger.writeToGeneralLog("Error in sending mesage in SendData in IIHandler ", "SendData", INFOLOGGINGLEVEL.DetailLogging);
                DAPService.DAPLogger.writeToExceptionLog(ex, "SendData");
            }
        }

        /// <summary>
        /// Writes fields into the given 128-byte header at fixed offsets and returns the same
        /// array: length 3–6, encryption flag 7, message code 8–9, member IP 19–33, message type
        /// 34–37, timestamp 96–127. A trusted gateway always gets flag 'N'. A message number
        /// missing from mgtyList throws, and the catch turns that into a null return.
        /// </summary>
        public static byte[] MakeHeader(byte[] header, int messageNumber, int messageLength)
        {
            try
            {
                string MemberIP = HEHandler.DAPIPAddress;
                string MessageType = "RESP";
                byte[] encFlag = new byte[] { HEHandler.LuddTrustedFlag == 'Y' ? System.Convert.ToByte('N') : System.Convert.ToByte(mgtyList[messageNumber].MessageEncryptionFlag) };
                byte[] messageCode = System.Text.Encoding.ASCII.GetBytes(mgtyList[messageNumber].MessageCode.ToString().ToCharArray());
                byte[] memberIp = System.Text.Encoding.ASCII.GetBytes(MemberIP.PadRight(15));
                byte[] msgType = System.Text.Encoding.ASCII.GetBytes(MessageType);
                // This array is 40 bytes (8 business-date digits plus the current time padded to
                // 32); the copy below takes its first 32 bytes, filling header bytes 96–127.
                byte[] timeStamp = System.Text.Encoding.ASCII.GetBytes(HEHandler._dtBusinessDate.ToString("yyyyMMdd") + DateTime.Now.ToString("HHmmss").PadRight(32));
                byte[] msgLength = System.Text.Encoding.ASCII.GetBytes(messageLength.ToString().PadRight(4));

                Array.Copy(msgLength, 0, header, 3, 4);
                Array.Copy(encFlag, 0, header, 7, 1);
                // Assumes the code renders as exactly two digits, for example 10 as "10"; a
                // shorter array makes Array.Copy throw, which becomes a null result.
                Array.Copy(messageCode, 0, header, 8, 2);
                Array.Copy(memberIp, 0, header, 19, 15);
                Array.Copy(msgType, 0, header, 34, 4);
                Array.Copy(timeStamp, 0, header, 96, 32);
            }
            catch (Exception ex)
            {
                DAPService.DAPLogger.writeToExceptionLog(ex, "MakeHeader");
                header = null;
            }
            return header;
        }

        /// <summary>
        /// The heartbeat's error handler is wired to OnError before the network starts. The first
        /// callback is processLoginResponse because the first traffic expected on a new connection
        /// is a login reply; the method returns whatever StartNetwork reports.
        /// </summary>
        public bool Connect()
        {
            MessageHelper.Heartbeat hbManager = new MessageHelper.Heartbeat();
            hbManager.OnError = OnError;
            _commInteractive = new NetComm(DAPService.AppConfigManager.GetConfig(Configuration.ConfigConstants.DAP_HE_II_CONN), new MessageHelper.DefragmentManager(), hbManager);
            _commInteractive.DataCallback = processLoginResponse;
            return _commInteractive.StartNetwork();
        }

        /// <summary>
        /// With the default reconnect false, this only stops the network and clears the connected
        /// flag. With true, it marks reconStarted before queuing the background loop so that other
        /// triggers skip starting their own.
        /// </summary>
        public void Disconnect(bool reconnect = false)
        {
            try
            {
                DAPService.DAPLogger.writeToGeneralLog("Stopping and disposing interactive connection.", "Disconnect", INFOLOGGINGLEVEL.DetailLogging);
                _commInteractive.StopNetwork();
                DAPService.isInteractiveConnected = false;
                if (reconnect && !reconStarted)
                {
                    reconStarted = true;
                    _hostHandler.NotifyConnectStatusChange(ConnectStatus.InteractiveDisconnect);
                    DAPService.DAPLogger.writeToGeneralLog("NormalReconnect Interactive called from Disconnect", "Disconnect", INFOLOGGINGLEVEL.DetailLogging);
                    Task.Run(() => { normalReconnect(); });
                }
            }
            catch (Exception ex)
            {
                DAPService.DAPLogger.writeToExceptionLog(ex, "Disconnect");
            }
        }

        /// <summary>
        /// Called on heartbeat failure; it reconnects only when the gateway is logged in and no
        /// reconnect is already running, and marks reconStarted before queuing the loop.
        /// </summary>
        protected override void OnError()
        {
            try
            {
                DAPService.DAPLogger.writeToGeneralLog("OnError interactive called.", "OnError", INFOLOGGINGLEVEL.DetailLogging);
                if (!reconStarted && HEHandler.IsDAPLoggedIn)
                {
                    reconStarted = true;
                    DAPService.DAPLogger.writeToGeneralLog("NormalReconnect Interactive called from Onerror", "OnError", INFOLOGGINGLEVEL.DetailLogging);
                    Task.Run(() => { normalReconnect(); });
                }
            }
            catch (Exception ex)
            {
                DAPService.DAPLogger.writeToExceptionLog(ex, "OnError");
            }
        }

        /// <summary>
        /// Retries with the defaults 10 attempts and 20000 ms between them unless
        /// GetAutoReconnectSettings overwrites the values through its ref parameters.
        /// </summary>
        private void normalReconnect()
        {
            try
            {
                DAPService.DAPLogger.writeToGeneralLog("Interactive disconnect occurred", "normalReconnect", INFOLOGGINGLEVEL.DetailLogging);
                DAPService.AppConfigManager.GetConfig(Configuration.ConfigConstants.CLI_APPDATA);
                int Retries = 10;
                int waitRetry = 20000;
                int openTimeOut = 5000;
                CommonMethods.GetAutoReconnectSettings(ref Retries, ref waitRetry, ref openTimeOut);
                bool reconnected;

                // Each attempt calls Connect, which builds a fresh NetComm with the login
                // callback; on success the callback is switched straight to
                // interaciveDataReceiver, and no login request is sent here.
                for (int i = 1; i <= Retries; i++)
                {
                    try
                    {
                        DAPService.DAPLogger.writeToGeneralLog("Interactive reconnection attempted Try :" + i, "normalReconnect", INFOLOGGINGLEVEL.DetailLogging);
                        reconnected = this.Connect();
                        if (reconnected)
                        {
                            reconStarted = false;
                            _commInteractive.DataCallback = interaciveDataReceiver;
                            _hostHandler.NotifyConnectStatusChange(ConnectStatus.InteractiveReconnect);
                            DAPService.DAPLogger.writeToGeneralLog("Interactive reconnection successful", "normalReconnect", INFOLOGGINGLEVEL.DetailLogging);
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        DAPService.DAPLogger.writeToExceptionLog(ex, "normalReconnect");
                        reconnected = false;
                    }

                    // The wait also follows the final failed attempt, so giving up takes Retries ×
                    // waitRetry plus connect time, for example 10 × 20000 ms ≈ 200 s with the
                    // defaults.
                    Thread.Sleep(waitRetry);
                }
                // All attempts failed: the host link is marked disconnected and listeners get
                // InteractiveFail.
                HEHandler.IsDAPConnected = false;
                _hostHandler.NotifyConnectStatusChange(ConnectStatus.InteractiveFail);
                reconStarted = false;
                DAPService.DAPLogger.writeToGeneralLog("Interactive reconnection failed", "normalReconnect", INFOLOGGINGLEVEL.DetailLogging);
            }
            catch (Exception ex)
            {
                DAPService.isInteractiveConnected = false;
                DAPService.DAPLogger.writeToExceptionLog(ex, "normalReconnect");
            }
        }

        /// <summary>
        /// Main receiver once login is complete. An empty array is the connection's signal that the
        /// link dropped and leads to a reconnect. Message 8888 is forwarded without header
        /// validation or decryption; every other message must pass ValidateMessageReceived or it is
        /// dropped after logging.
        /// </summary>
        private void interaciveDataReceiver(byte[] data)
        {
            try
            {
                if (data.Length > 0)
                {
                    DAPService.DAPLogger.writeToGeneralLog(string.Format("Message  {0}  Received in interaciveDataReceiver in IIHandler at  {1}", System.Text.Encoding.ASCII.GetString(data, 14, 4), System.DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss.fff")), "interaciveDataReceiver", INFOLOGGINGLEVEL.DetailLogging);

                    DAPService.DAPLogger.writeToInteractiveLog("Message before decryption..");
                    DAPService.DAPLogger.writeToInteractiveLog(data);
                    // Splits the raw TCP frame into header and body strings used for the checks
                    // below.
                    GALVILOR.MESSAGES.CallMessage msg = GALVILOR.MESSAGES.MessageHelper.GetMessageStructurefromTcpMessage(data);
                    if (GALVILOR.MESSAGES.MessageHelper.GetMessageNumberfromHostMessage(msg.Header) == 8888)
                    {
                        byte[] dataIncHBHdr = System.Text.Encoding.ASCII.GetBytes(msg.Header + msg.Message);
                        _interactiveCallback(dataIncHBHdr);
                        return;
                    }

                    if (ValidateMessageReceived(msg.Header))
                    {
                        byte[] headerAndBody = System.Text.Encoding.ASCII.GetBytes(msg.Header + msg.Message);
                        // Decrypts only when the gateway is untrusted and the header's encryption
                        // flag is 'Y'.
                        if (HEHandler.LuddTrustedFlag == 'N'&& GALVILOR.MESSAGES.MessageHelper.GetEncryptionFlagfromMessage(headerAndBody) == 'Y')
                        {
                            DAPService.DAPLogger.writeToGeneralLog("STart Decryption", "interaciveDataReceiver", INFOLOGGINGLEVEL.DetailLogging);
                            string decryptedMessage = string.Empty;
                            // An encrypted body is "base64 payload~base64 hash"; a body with no
                            // '~' makes strDecr[1] throw, and the message is dropped by the outer
                            // catch.
                            string[] strDecr = msg.Message.Split('~');
                            decryptedMessage = secureDataReceiver(Convert.FromBase64String(strDecr[0]), Convert.FromBase64String(strDecr[1]));

                            {
                                // Cuts trailing padding at the first NUL character or, failing
                                // that, at the literal text "NUL"; for example "ABC\0\0" becomes
                                // "ABC".
                                if (decryptedMessage.ToCharArray().Contains('\0'))
                                {
                                    decryptedMessage = decryptedMessage.Remove(decryptedMessage.IndexOf("\0"));
                                }
                                else if (decryptedMessage.Contains("NUL"))
                                {
                                    decryptedMessage = decryptedMessage.Remove(decryptedMessage.IndexOf("NUL"));
                                }
                            }
                            // secureDataReceiver returns an empty string on any failure, so an
                            // empty result means the message is dropped here.
                            if (string.IsNullOrEmpty(decryptedMessage))
                            {
                                DAPService.DAPLogger.writeToGeneralLog("Message not decrypted properly", "interaciveDataReceiver", INFOLOGGINGLEVEL.DetailLogging);
                                return;
                            }
                            DAPService.DAPLogger.writeToGeneralLog("End Decryption", "interaciveDataReceiver", INFOLOGGINGLEVEL.DetailLogging);
                            msg.Message = decryptedMessage;
                            headerAndBody = System.Text.Encoding.ASCII.GetBytes(msg.Header + msg.Message);
                        }
                        DAPService.DAPLogger.writeToInteractiveLog("Message after decryption..");
                        DAPService.DAPLogger.writeToInteractiveLog(headerAndBody);
                        _interactiveCallback(headerAndBody);
                    }
                }
                else
                {
                    // Same guard as Disconnect: only a logged-in gateway with no reconnect running
                    // starts the loop.
                    DAPService.isInteractiveConnected = false;
                    if (!reconStarted && HEHandler.IsDAPLoggedIn)
                    {
                        reconStarted = true;
                        _hostHandler.NotifyConnectStatusChange(ConnectStatus.InteractiveDisconnect);
                        DAPService.DAPLogger.writeToGeneralLog("NormalReconnect Interactive called from interaciveDataReceiver", "interaciveDataReceiver", INFOLOGGINGLEVEL.DetailLogging);
                        Task.Run(() => { normalReconnect(); });
                    }
                }
            }
            catch (Exception ex)
            {
                DAPService.DAPLogger.writeToExceptionLog(ex, "interaciveDataReceiver");
            }
        }

        /// <summary>
        /// Accepts a header only when its environment matches ENVIRONMENT + INSTANCE from
        /// configuration and its characters 14–18, trimmed, equal the configured LUDDNUMBER; any
        /// exception counts as rejection.
        /// </summary>
        private bool ValidateMessageReceived(string header)
        {
            try
            {
                int messagenumber = GALVILOR.MESSAGES.MessageHelper.GetMessageNumberfromHostMessage(header);
                Configuration.IConfig ConfigSettings = DAPService.AppConfigManager.GetConfig(Configuration.ConfigConstants.CLI_APPDATA);
                bool isEnvironment = ((Configuration.ConfigApplication)ConfigSettings).ENVIRONMENT + ((Configuration.ConfigApplication)ConfigSettings).INSTANCE == GALVILOR.MESSAGES.MessageHelper.GetEnvironmentFromHeader(header);
                bool isLUDD = (((Configuration.ConfigApplication)ConfigSettings).LUDDNUMBER).Trim() == header.Substring(14, 5).Trim();
                if (!isEnvironment || !isLUDD)
                {
                    DAPService.DAPLogger.writeToExceptionLog(new Exception("Error in Header Received of Message : " + GALVILOR.MESSAGES.MessageHelper.GetMessageNumberfromHostMessage(header)), "ValidateMessageReceived");
                    DAPService.DAPLogger.writeToGeneralLog(string.Format("Error in message Received , isEnvironment : {0} , isLUDD : {1} ", isEnvironment, isLUDD), "ValidateMessageReceived", INFOLOGGINGLEVEL.DetailLogging);
                }
                return isEnvironment && isLUDD;
            }
            catch(Exception ex)
            {
                DAPService.DAPLogger.writeToExceptionLog(ex, "ValidateMessageReceived");
                return false;
            }
        }

        /// <summary>
        /// The lock serialises concurrent logins. The callback, event, result and list are all
        /// reset before the request goes out, so replies from an earlier attempt cannot be confused
        /// with this one.
        /// </summary>
        public short SendLUDDLogin(byte[] byMsg)
        {
            lock (_syncProxy)
            {
                _commInteractive.DataCallback = processLoginResponse;
                try
                {
                    _waitForResponse.Reset();
                    _lastError = 2;
                    mgtyList.Clear();
                    SendMemberLoginRequest("SGNN");
                    // Blocks until a handler sets the event: PopulateMGTYArray for trusted
                    // gateways, processSecureConnect after a successful handshake, or a failure
                    // branch. The result is then 0 for success, 1 for a refused login or the
                    // secure error of a failed handshake.
                    _waitForResponse.Wait();
                    return _lastError;
                }
                catch (System.Exception ex)
                {
                    // The original exception is only logged; the caller receives a new generic
                    // exception.
                    Exception Ex = new Exception("Unable to connect to Sender to Login LUDD");
                    DAPService.DAPLogger.writeToExceptionLog(ex, "SendLUDDLogin");
                    throw Ex;
                }
            }
        }


        /// <summary>
        /// Routes replies to processLogOffResponse, sends SGNF, waits for confirmation and then
        /// stops the network; the result is 0 when the host confirms.
        /// </summary>
        public short SendLUDDLogOff()
        {
            try
            {
                _commInteractive.DataCallback = processLogOffResponse;
                _waitForResponse.Reset();
                SendMemberLoginRequest("SGNF");
                _waitForResponse.Wait();
                if (_commInteractive != null)
                {
                    _commInteractive.StopNetwork();
                }
                return _lastError;
            }
            catch (Exception)
            {
                Exception Ex = new Exception("Error in LUDD LogOff");
                DAPService.DAPLogger.writeToExceptionLog(Ex, "SendLUDDLogOff");
                throw Ex;
            }
        }
        #endregion

        #region Event Data Received
        /// <summary>
        /// An 811 reply with indicator SGNF and exception number 0 releases the waiter with 0; an
        /// 811 with a non-zero exception number, or an empty array when the link drops before the
        /// waiter is released, releases it with 1. Any other reply is ignored, so SendLUDDLogOff keeps waiting.
        /// </summary>
        private void processLogOffResponse(byte[] Data)
        {
            try
            {
                if (Data.Length > 0)
                {
                    CallMessage msg = GALVILOR.MESSAGES.MessageHelper.GetMessageStructurefromTcpMessage(Data);
                    if (GALVILOR.MESSAGES.MessageHelper.GetMessageNumberfromHostMessage(msg.Header) == 811)
                    {
                        LuddLoginResponse LuddLoginResponse = new LuddLoginResponse();
                        LuddLoginResponse = LuddLoginResponse.GetLoginResponse(msg.Message);
                        if (LuddLoginResponse.ActivityIndicator == "SGNF" && LuddLoginResponse.ExceptionNumber == 0)
                        {
                            DAPService.DAPLogger.writeToGeneralLog("LUDD Logged Off successfully..", "processLogOffResponse", INFOLOGGINGLEVEL.DetailLogging);
                            _lastError = 0;
                            HEHandler.IsDAPLoggedIn = false;
                            _waitForResponse.Set();
                        }
                        else if (LuddLoginResponse.ExceptionNumber != 0)
                        {
                            _lastError = 1;
                            _waitForResponse.Set();
                        }
                    }
                }
                else if (!_waitForResponse.IsSet)
                {
                    _lastError = 1;
                    _waitForResponse.Set();
                }
            }
            catch (Exception ex)
            {
                DAPService.DAPLogger.writeToExceptionLog(ex, "processLogOffResponse");
            }
        }

        /// <summary>
        /// Handles every reply during login. A successful 811 SGNN reply stores the session values
        /// but does not release the waiter, because login finishes only after the message list
        /// arrives. Exception 2015 triggers a logoff then a fresh login on the same connection.
        /// Message 100 delivers list parts and may start the handshake. An empty array means the
        /// link dropped: the login fails and a reconnect is started.
        /// </summary>
        private void processLoginResponse(byte[] Data)
        {
            try
            {
                if (Data.Length > 0)
                {
                    DAPService.DAPLogger.writeToGeneralLog(string.Format("Ludd Login Response :  received {0} in  processLoginResponse at  {1}", System.Text.Encoding.ASCII.GetString(Data, 14, 4), System.DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss.fff")), "processLoginResponse", INFOLOGGINGLEVEL.DetailLogging);

                    DAPService.DAPLogger.writeToInteractiveLog(Data);

                    CallMessage msg = GALVILOR.MESSAGES.MessageHelper.GetMessageStructurefromTcpMessage(Data);
                    if (GALVILOR.MESSAGES.MessageHelper.GetMessageNumberfromHostMessage(msg.Header) == 811)
                    {
                        LuddLoginResponse LuddLoginResponse = new LuddLoginResponse();
                        LuddLoginResponse = LuddLoginResponse.GetLoginResponse(msg.Message);
                        if (LuddLoginResponse.ActivityIndicator == "SGNN" && LuddLoginResponse.ExceptionNumber == 0)
                        {
                            DAPService.DAPLogger.writeToInteractiveLog("LUDD Logged in successfully..");
                            // The trust flag set here decides encryption in SendData, MakeHeader
                            // and interaciveDataReceiver; the business date feeds MakeHeader's
                            // timestamp.
                            HEHandler.LuddTrustedFlag = LuddLoginResponse.LuddTrustFlag;
                            HEHandler._dtBusinessDate = LuddLoginResponse.BusinessDate;
                            HEHandler.CertificateExpiryReminderCount = LuddLoginResponse.CertificateExpiryReminderCount;
                        }
                        else if (LuddLoginResponse.ExceptionNumber == 2015)
                        {
                            DAPService.DAPLogger.writeToInteractiveLog("LUDD Already Logged in..");
                            HEHandler.IsDAPLoggedIn = false;
                            // Both replies come back through this same callback, so the second
                            // SGNN is handled by the first branch.
                            SendMemberLoginRequest("SGNF");
                            SendMemberLoginRequest("SGNN");
                        }
                        else if (LuddLoginResponse.ActivityIndicator == "SGNF" && LuddLoginResponse.ExceptionNumber == 0)
                        {
                            DAPService.DAPLogger.writeToInteractiveLog("LUDD Logged Off successfully..");
                            // The result is set to failure but the waiter is not released in this
                            // branch.
                            _lastError = 1;
                            HEHandler.IsDAPLoggedIn = false;
                        }
                        else
                        {
                            _lastError = 1;
                            _waitForResponse.Set();
                            HEHandler.IsDAPLoggedIn = false;
                        }
                    }
                    else if (GALVILOR.MESSAGES.MessageHelper.GetMessageNumberfromHostMessage(msg.Header) == 100)
                    {
                        PopulateMGTYArray(msg.Message);
                        // The handshake starts only for an untrusted gateway and only after the
                        // final list part. The callback is switched to secureConnectReceiver
                        // before the request is written so the reply does not reach this handler.
                        if ((HEHandler.LuddTrustedFlag == 'N') && (!CanAddToMgty))
                        {
                            byte[] RSAReq = ConnectSecurely();
                            _commInteractive.DataCallback = secureConnectReceiver;
                            _commInteractive.WriteData(RSAReq);
                            // The fault thrown below is caught by this method's own catch and only
                            // logged.
                            if (secureConnError != 0)
                            {
                                DAPException er = new DAPException();
                                er.ErrorCode = (short)secureConnError;
                                er.Message = "Error Occured in DAP Secure Connection ";
                                er.StackTrace = Environment.StackTrace;
                                DAPService.DAPLogger.writeToGeneralLog(er.Message + ", " + er.ErrorCode + ", " + er.InnerExceptionMessage + ", " + er.StackTrace, "processLoginResponse", INFOLOGGINGLEVEL.DetailLogging);
                                throw new FaultException<DAPException>(er, new FaultReason(er.Message));
                            }
                        }
                    }
                    else
                    {
                        // Any other message number during login marks failure without releasing
                        // the waiter.
                        _lastError = 1;
                        HEHandler.IsDAPLoggedIn = false;
                    }
                }
                else
                {
                    DAPService.isInteractiveConnected = false;
                    DAPService.DAPLogger.writeToGeneralLog("Interactive Disconnection occured during DAP Login", "processLoginResponse", INFOLOGGINGLEVEL.DetailLogging);
                    // The login waiting for the reply fails.
                    _lastError = 1;
                    _waitForResponse.Set();
                    reconStarted = true;
                    _hostHandler.NotifyConnectStatusChange(ConnectStatus.InteractiveDisconnect);
                    Task.Run(() => { normalReconnect(); });
                }
            }
            catch (Exception ex)
            {
                DAPService.DAPLogger.writeToExceptionLog(ex, "processLoginResponse");
            }
        }

        /// <summary>
        /// Parses the message type list received from the host and adds each entry to mgtyList.
        /// </summary>
        private void PopulateMGTYArray(string message)
        {
            try
            {
                // Example: "a~S~211~10~N~Y" splits into six elements; the loop runs once at i = 1,
                // giving system indicator S, number 211, code 10 and flag N, and the final "Y"
                // marks the last part. The first element is never read as an entry.
                string[] messageArray = message.Split(charSeperator, StringSplitOptions.RemoveEmptyEntries);
                // Entries come in groups of four after the first element; the bound i <= Length -
                // 3 keeps i + 3 in range. The list is only cleared by SendLUDDLogin, so entries
                // from several message-100 parts accumulate. A repeated message number makes Add
                // throw, which the catch reports as a login failure.
                for (int i = 1; i <= messageArray.Length - 3; i += 4)
                {

                    MGTYMessage messageMGTY = new MGTYMessage();
                    messageMGTY.SystemIndicator = Convert.ToChar(messageArray[i].Trim());
                    messageMGTY.MessageNumber = Convert.ToInt16(messageArray[i + 1].Trim());
                    messageMGTY.MessageCode = Convert.ToInt16(messageArray[i + 2].Trim());
                    messageMGTY.MessageEncryptionFlag = Convert.ToChar(messageArray[i + 3].Trim());
                    mgtyList.Add(messageMGTY.MessageNumber, messageMGTY);
                }

                // The final part marks the gateway logged in and switches to the data receiver;
                // only a trusted gateway is released here with 0, while an untrusted one still
                // needs the handshake.
                if (messageArray[messageArray.Length - 1] == "Y")
                {
                    CanAddToMgty = false;
                    HEHandler.IsDAPLoggedIn = true;
                    _commInteractive.DataCallback = interaciveDataReceiver;
                    if (HEHandler.LuddTrustedFlag == 'Y')
                    {
                        _lastError = 0;
                        _waitForResponse.Set();
                    }
                }
                else
                {
                    CanAddToMgty = true;
                }
            }
            catch (Exception ex)
            {
                DAPService.DAPLogger.writeToExceptionLog(ex, "PopulateMGTYArray");
                _lastError = 1;
                _waitForResponse.Set();
            }
        }

        /// <summary>
        /// Composes request data to be sent to host for LUDD login or logoff depending on "indicator".
        /// </summary>
        /// <param name="indicator"></param>
        /// <returns></returns>
        public static string GetLuddLoginMessage(string indicator)
        {
            Configuration.IConfig ConfigSettings = DAPService.AppConfigManager.GetConfig(Configuration.ConfigConstants.CLI_APPDATA);

            LuddLoginRequest LuddLoginRequest = new LuddLoginRequest();
            try
            {
                LuddLoginRequest.ActivityIndicator = indicator;
                LuddLoginRequest.LuddNumber = ((Configuration.ConfigApplication)ConfigSettings).LUDDNUMBER;
                LuddLoginRequest.Password = ((Configuration.ConfigApplication)ConfigSettings).PASSWORDKEY;
                LuddLoginRequest.SegmentIndicator = ((Configuration.ConfigApplication)ConfigSettings).SYSTEM;
                LuddLoginRequest.Version = ((Configuration.ConfigApplication)ConfigSettings).VERSION;
            }
            catch (Exception ex)
            {
                DAPService.DAPLogger.writeToExceptionLog(ex, "GetLuddLoginMessage");
            }
            return LuddLoginRequest.GetMessage();
        }


        /// <summary>
        /// Composes request data and sends it to host for member login or logoff depending on "signInIndicator".
        /// </summary>
        /// <param name="signInIndicator"></param>
        private void SendMemberLoginRequest(string signInIndicator)
        {
            try
            {
                Configuration.IConfig ConfigSettings = DAPService.AppConfigManager.GetConfig(Configuration.ConfigConstants.CLI_APPDATA);
                CallMessage msg = new CallMessage();
                msg.Message = GetLuddLoginMessage(signInIndicator);
                // Login requests always use message number 211, code 10 and flag 'N', since no
                // secure session exists yet.
                HeaderCALL header = new HeaderCALL
                {
                    SystemIndicator = Convert.ToChar(((Configuration.ConfigApplication)ConfigSettings).SYSTEMINDICATOR),
                    EnvironmentIndicator = ((Configuration.ConfigApplication)ConfigSettings).ENVIRONMENT + ((Configuration.ConfigApplication)ConfigSettings).INSTANCE,
                    MessageLength = msg.Message.Length.ToString(),
                    MessageEncryptionFlag = 'N',
                    MessageCode = "10",
                    MessageNumber = "211",
                    LuddNumber = ((Configuration.ConfigApplication)ConfigSettings).LUDDNUMBER
                };
                try
                {
                    // Uses the first IPv4 address resolved for CONNECTIONIP; if there is none,
                    // FirstOrDefault gives null, ToString throws, and the fallback address is
                    // used.
                    header.IP = Dns.GetHostEntry(((Configuration.ConfigApplication)ConfigSettings).CONNECTIONIP).AddressList.Where(c => c.AddressFamily == AddressFamily.InterNetwork).FirstOrDefault().ToString();
                }
                catch (Exception ex)
                {
                    header.IP = "255.255.255.255";
                    DAPService.DAPLogger.writeToExceptionLog(ex, "SendMemberLoginRequest");
                }
                // The pattern has no anchors, so any string that contains a dotted quad passes;
                // the accepted value is kept in HEHandler.DAPIPAddress for MakeHeader.
                Regex IPFormat = new Regex(@"(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)(\.(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)){3}");
                if (!String.IsNullOrEmpty(header.IP) && IPFormat.IsMatch(header.IP))
                    HEHandler.DAPIPAddress = header.IP;
                else
                    HEHandler.DAPIPAddress = header.IP = "255.255.255.255";
                header.MessageType = "RESP";
                header.GroupCode = "0";
                header.MemberNumber = "0";
                header.UserNumber = "0";
                header.CorrelationId = CommonFunctions.correlationId.getInstance().correlationID();
                // Two timestamp formats joined give 14 + 18 = 32 characters.
                header.Timestamp = DateTime.Now.ToString("yyyyMMddHHmmss") + DateTime.Now.ToString("yyyyMMddHHmmss.fff");
                msg.Header = header.GetHeaderForDAPLogin();
                // Length prefix covers header, body and the 4 prefix bytes, zero-padded to four
                // digits.
                msg.Length = (msg.Header.Length + msg.Message.Length + 4).ToString().PadLeft(4, '0');
                byte[] bytes = GALVILOR.MESSAGES.MessageHelper.ConvertMessagetoTcpMessage(msg);

                DAPService.DAPLogger.writeToInteractiveLog("Sendng Ludd Login Request...");
                DAPService.DAPLogger.writeToInteractiveLog(msg.Header);
                DAPService.DAPLogger.writeToGeneralLog(string.Format("Ludd Login Request :  {0}  sent from SendMemberLoginRequest at  {1}", System.Text.Encoding.ASCII.GetString(bytes, 14, 4), System.DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss.fff")), "SendMemberLoginRequest", INFOLOGGINGLEVEL.DetailLogging);
                _commInteractive.WriteData(bytes);
            }
            catch (Exception ex)
            {
                // A send error fails the login or logoff waiting on the event.
                DAPService.DAPLogger.writeToExceptionLog(ex, "SendMemberLoginRequest");
                _lastError = 1;
                _waitForResponse.Set();
            }
        }
        #endregion

        #region Encryption
        /// <summary>
        /// A new secure-connection event and security manager are created on each call. It returns
        /// the request bytes, or null after marking failure and releasing the login waiter.
        /// </summary>
        private byte[] ConnectSecurely()
        {
            _waitForSecureConnection = new ManualResetEventSlim(false);
            byte[] connectSecureRequest = null;
            try
            {
                _SecurityManager = new GALVILORSecurityManager(DAPService.DAPLogger.writeToGeneralLog);

                connectSecureRequest = SendRSARequest();

            }
            catch (Exception)
            {
                _lastError = 1;
                _waitForResponse.Set();
            }
            return connectSecureRequest;
        }

        /// <summary>
        /// An empty array means the link dropped during the handshake: the error code is set, the
        /// secure and login waiters are released and the connection is disposed.
        /// </summary>
        private void secureConnectReceiver(byte[] data)
        {
            try
            {
                DAPService.DAPLogger.writeToGeneralLog("Data of length" + data.Length + " Received on interaciveSecureConnectReceiver", "secureConnectReceiver", INFOLOGGINGLEVEL.DetailLogging);

                if (data.Length > 0)
                {
                    processSecureConnect(data);
                }
                else
                {
                    secureConnError = ErrorCodes.DAPSecureConnError;
                    _waitForSecureConnection.Set();
                    // The login waits on its own event: it fails with the secure error.
                    _lastError = (short)secureConnError;
                    _waitForResponse.Set();
                    _commInteractive.Dispose();
                }
            }
            catch (Exception ex)
            {
                DAPService.DAPLogger.writeToExceptionLog(ex, "secureConnectReceiver");
            }
        }

        /// <summary>
        /// The frame string drops its 4-character length prefix, then splits into a 128-character
        /// header and a body; the message number comes from header characters 10–13, and 8888 is
        /// ignored. Message 9 carries a base64 body whose processed reply is written back; message
        /// 8 carries '~'-separated handshake data. Every failure path sets the secure error as the
        /// login's result, releases both waiters and then disposes the connection, last, since
        /// Dispose aborts the receive thread this runs on.
        /// </summary>
        protected void processSecureConnect(byte[] msgData)
        {
            try
            {
                string strData = Encoding.ASCII.GetString(msgData);
                strData = strData.Substring(4, strData.Length - 4);
                DAPService.DAPLogger.writeToInteractiveLog(strData);
                string strHeader = strData.Substring(0, MessageHelper.HeaderLength);
                string strMessage = strData.Substring(MessageHelper.HeaderLength);
                int iMessageNumber = Convert.ToInt32(strHeader.Substring(10, 4).Trim());

                if (iMessageNumber == 8888)
                    return;

                DAPService.DAPLogger.writeToGeneralLog("processSecureConnect Start for Msg No " + iMessageNumber, "processSecureConnect", INFOLOGGINGLEVEL.DetailLogging);

                switch (iMessageNumber)
                {
                    //RSA request message
                    case 9:
                        byte[] byTCPMessage = Convert.FromBase64String(strMessage);
                        if (_SecurityManager.ProcessConnectResponseMessage(byTCPMessage, out byte[] byResp))
                        {
                            byte[] verf = VerifyRSARequest(byResp);
                            _commInteractive.WriteData(verf);
                        }
                        else
                        {
                            _bCertificateErrorOccured = true;
                            LogWriter.GetInstance().writeToGeneralLog("Message 9 not processed", "processSecureConnect", INFOLOGGINGLEVEL.DetailLogging);
                            secureConnError = ErrorCodes.DAPSecureConnError;
                            _waitForSecureConnection.Set();
                            _lastError = (short)secureConnError;
                            _waitForResponse.Set();
                            _commInteractive.Dispose();
                        }
                        break;

                    case 8:
                        string[] handshakeData = strMessage.Split(new Char[] { '~' });
                        if (_SecurityManager.ProcessHandshakeResponseMessage(handshakeData))
                        {
                            // Success here completes the login of an untrusted gateway: flags are
                            // cleared, the result becomes 0, and both waiters are released so
                            // SendLUDDLogin returns.
                            secureConnError = ErrorCodes.SUCCESS;
                            //Establish secure connection for messages other than 8 & 9
                            _commInteractive.DataCallback = interaciveDataReceiver;
                            reconRejected = false;
                            dapLoggedoff = false;
                            _lastError = 0;
                            DAPService.DAPLogger.writeToGeneralLog("ConnectSecure End  ", "processSecureConnect", INFOLOGGINGLEVEL.DetailLogging);
                            _waitForSecureConnection.Set();
                            _waitForResponse.Set();
                        }
                        else
                        {
                            _bCertificateErrorOccured = true;
                            LogWriter.GetInstance().writeToGeneralLog("Message 8 not processed", "processSecureConnect", INFOLOGGINGLEVEL.DetailLogging);
                            secureConnError = ErrorCodes.DAPSecureHandshakeError;
                            _waitForSecureConnection.Set();
                            _lastError = (short)secureConnError;
                            _waitForResponse.Set();
                            _commInteractive.Dispose();
                        }
                        break;

                    default:
                        _bCertificateErrorOccured = true;
                        secureConnError = ErrorCodes.DAPSecureConnError;
                        _waitForSecureConnection.Set();
                        _lastError = (short)secureConnError;
                        _waitForResponse.Set();
                        _commInteractive.Dispose();
                        break;
                }
            }
            catch (Exception ex)
            {
                DAPService.DAPLogger.writeToExceptionLog(ex, "processSecureConnect");

                secureConnError = ErrorCodes.DAPSecureConnError;
                _waitForSecureConnection.Set();
                _lastError = (short)secureConnError;
                _waitForResponse.Set();
                _commInteractive.Dispose();
            }
        }

        /// <summary>
        /// Decrypts a payload against its hash and returns the ASCII text, or an empty string on
        /// any exception. An empty payload starts secureReconnect in the background unless a
        /// reconnect is already running.
        /// </summary>
        public string secureDataReceiver(byte[] data, byte[] hashdata)
        {
            string strMsg = string.Empty;
            try
            {
                if (data.Length > 0)
                {
                    byte[] bytes = _SecurityManager.ProcessMessageDecryption(data, data.Length, hashdata);
                    strMsg = Encoding.ASCII.GetString(bytes);
                }
                else
                {
                    DAPService.DAPLogger.writeToGeneralLog("Interactive Receiver zero byte received.", "secureDataReceiver", INFOLOGGINGLEVEL.DetailLogging);
                    Task.Run(() =>
                    {
                        if (!reconStarted)
                        {
                            secureReconnect();
                        }
                        else
                        {
                            DAPService.DAPLogger.writeToGeneralLog("Interactive reconnect already started - Receiver.", "secureDataReceiver", INFOLOGGINGLEVEL.DetailLogging);
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                DAPService.DAPLogger.writeToExceptionLog(ex, "secureDataReceiver");
            }
            return strMsg;
        }
        #endregion


        /// <summary>
        /// Both send helpers use the security manager created during ConnectSecurely.
        /// </summary>
        protected byte[] secureSendData(byte[] msgdata)
        {
            return _SecurityManager.ProcessMessageEncryption(msgdata);
        }

        protected string secureSendDataHash(byte[] msgdata)
        {
            return _SecurityManager.ProcessMessageEncryptionWithHash(msgdata);
        }

        /// <summary>
        /// Secure-heartbeat failures run the reconnect on the calling thread, not on a background
        /// task.
        /// </summary>
        protected override void OnErrorSecure()
        {
            DAPService.DAPLogger.writeToGeneralLog("Interactive Hertbeat Error occurred.", "OnErrorSecure", INFOLOGGINGLEVEL.DetailLogging);
            if (!reconStarted)
            {
                secureReconnect();
            }
            else
            {
                DAPService.DAPLogger.writeToGeneralLog("Interactive reconnect already started - Hertbeat Error.", "OnErrorSecure", INFOLOGGINGLEVEL.DetailLogging);
            }
        }

        /// <summary>
        /// Does nothing after logoff. Otherwise it marks reconStarted, waits through the base class
        /// Wait, then tries ConnectSecure with defaults 5 attempts and 1500 ms apart, which
        /// GetAutoReconnectSettings may overwrite. If reconRejected is already set, the retries are
        /// skipped and it goes straight to the failure path, which marks the host disconnected and
        /// disposes _commChannel.
        /// </summary>
        protected override void secureReconnect()
        {
            try
            {
                if (!dapLoggedoff)
                {
                    reconStarted = true;
                    if (!reconRejected)
                    {
                        DAPService.DAPLogger.writeToGeneralLog("Interactive disconnect occurred.", "secureReconnect", INFOLOGGINGLEVEL.DetailLogging);
                        DAPService.AppConfigManager.GetConfig(Configuration.ConfigConstants.CLI_APPDATA);
                        int Retries = 5;
                        int waitRetry = 1500;
                        int openTimeOut = 0;

                        CommonMethods.GetAutoReconnectSettings(ref Retries, ref waitRetry, ref openTimeOut);
                        reconRejected = false;
                        DAPService.DAPLogger.writeToGeneralLog("Wait started Interactive.", "secureReconnect", INFOLOGGINGLEVEL.DetailLogging);
                        Wait();
                        DAPService.DAPLogger.writeToGeneralLog("Wait ended Interactive.", "secureReconnect", INFOLOGGINGLEVEL.DetailLogging);
                        bool isConnected;
                        for (int i = 1; i <= Retries; i++)
                        {
                            try
                            {
                                DAPService.DAPLogger.writeToGeneralLog("Interactive reconnection attempted " + i, "secureReconnect", INFOLOGGINGLEVEL.DetailLogging);
                                isConnected = ConnectSecure(Configuration.ConfigConstants.DAP_HE_II_CONN);
                                if (isConnected)
                                {
                                    secureSendData(getReconnectMessage());
                                    DAPService.DAPLogger.writeToGeneralLog("Interactive reconnection successful ", "secureReconnect", INFOLOGGINGLEVEL.DetailLogging);
                                    reconStarted = false;
                                    return;
                                }
                            }
                            catch (Exception ex)
                            {
                                DAPService.DAPLogger.writeToExceptionLog(ex, "secureReconnect");
                                isConnected = false;
                            }
                            Thread.Sleep(waitRetry);
                        }
                    }

                    HEHandler.IsDAPConnected = false;
                    DAPService.DAPLogger.writeToGeneralLog("Interactive reconnection failed", "secureReconnect", INFOLOGGINGLEVEL.DetailLogging);
                    _commChannel.Dispose();
                    reconStarted = false;
                }
                else
                {
                    DAPService.DAPLogger.writeToGeneralLog("Interactive reconnection cannot be done due to daplogff", "secureReconnect", INFOLOGGINGLEVEL.DetailLogging);
                }
            }
            catch (Exception ex)
            {
                DAPService.DAPLogger.writeToExceptionLog(ex, "secureReconnect");
            }
        }
    }
}
