/*
 * Runs the secure handshake shared by the channel handlers. ConnectSecure opens a NetComm channel
 * for a config key, builds a certificate request through GALVILORSecurityManager, sends it and
 * then blocks on a ManualResetEventSlim. Whoever sets that event must first store the outcome in
 * secureConnError, which ConnectSecure turns into success or a FaultException<DAPException>.
 * VerifyRSARequest builds the follow-up message, numbered 2 where the first is 1, from the
 * security manager's verify details, using the same header and length framing. Subclasses supply
 * the reconnect and error handlers, and heartbeat errors on the channel go to OnError.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using GALVILOR.COMMON;
using GALVILOR.COMMON.Security;
using static GALVILOR.COMMON.CommonFunctions;
using GALVILOR.COMMON.Configuration;
using static GALVILOR.COMMON.Constants;
using GALVILOR.MESSAGES;
using static GALVILOR.MESSAGES.MessageHelper;
using GALVILOR.NET;
using System.ServiceModel;

namespace GALVILOR.DAP
{
    /// <summary>
    /// Base Class for DAP .Incharge of providing functionality for ConnectSecure,SendRSAV,VerifyRSA MEthods
    /// </summary>
    abstract class SecurityBase
    {
        private string SecureData = "";
       
        /// <summary>
        /// Object which controls Security (AES And Signature) when SecurityFlag in Config is True
        /// </summary>
        protected GALVILORSecurityManager _SecurityManager;

        /// <summary>
        /// Notifies whether the connection is done or Communication failed with server
        /// </summary>
        protected System.Threading.ManualResetEventSlim _waitForSecureConnection;

        //Network Communication object
        protected NetComm _commChannel;

        //Send Request To Server
        protected FuncSend _sendData;

        //Holds Securec Conn Error Code (If any)
        protected ErrorCodes secureConnError;

        //Sync Variable to handle use  AutoReset for Download format Transaction
        protected bool al;

        //Used in LogOff to check for CA Signature Fail Case
        internal static bool dapLoggedoff;

        // Sync variable to Identify the Message Type
        protected bool am;
        // Used in AutoReset for handling Interactive Connection
        protected bool IsInteractiveAutoReset;

        /// <summary>
        /// Initializes Security
        /// Networkcomm Initailzed by sending crucial layers like DefragmentManager and heart beat
        /// Config Layer handled for Setting Up Host IP,PORT
        /// </summary>
        /// <param name="connKey"></param>
        public bool ConnectSecure(string connKey)
        {
            bool blnreturn = false;
            try
            {
                DAPService.DAPLogger.writeToGeneralLog("ConnectSecure Start for " + connKey, "ConnectSecure", INFOLOGGINGLEVEL.DetailedCessation);

                // Heartbeat errors are routed to the subclass's OnError.
                Heartbeat heartBeat = new Heartbeat { OnError = OnError };

                // connKey selects the configured endpoint; the channel, the wait event and the
                // security manager are recreated on every call, replacing any left from an earlier
                // connect.
                _commChannel = new NetComm(DAPService.AppConfigManager.GetConfig(connKey), new DefragmentManager(), heartBeat);

                _waitForSecureConnection = new System.Threading.ManualResetEventSlim(false);

                // Must exist before SendRSARequest runs, because the request reads its certificate
                // details from it.
                _SecurityManager = new GALVILORSecurityManager(DAPService.DAPLogger.writeToGeneralLog);

                //Send RSA Request To Server
                byte[] rsaRequest = SendRSARequest();

                // The request bytes are built before the network starts, so a failure while
                // building them leaves by an exception before any connection is opened.
                _commChannel.StartNetwork();

                _commChannel.WriteData(rsaRequest);

                DAPService.DAPLogger.writeToGeneralLog("ConnectSecure message sent for " + connKey, "ConnectSecure", INFOLOGGINGLEVEL.DetailedCessation);

                // Blocks with no timeout until something calls Set on this event; secureConnError
                // is read right after, so it has to be written before Set.
                _waitForSecureConnection.Wait();

                if (secureConnError != ErrorCodes.SUCCESS)
                {
                    // The stored error code is cast to short for the fault, and the message names
                    // the config key.
                    DAPException dapException = new DAPException
                    {
                        ErrorCode = (short)secureConnError,
                        Message = "Error Occured in DAP Secure Connection for "+connKey,
                        StackTrace = Environment.StackTrace
                    };

                    string exceptionMessage = dapException.Message + ", " + dapException.ErrorCode + ", "
                            + dapException.InnerExceptionMessage + ", "
                            + dapException.StackTrace;

                    DAPService.DAPLogger.writeToGeneralLog(exceptionMessage, "ConnectSecure", INFOLOGGINGLEVEL.DetailedCessation);

                    throw new FaultException<DAPException>(dapException, new FaultReason(dapException.Message));
                }
                else
                {
                    blnreturn = true;
                    al = false;
                    // dapLoggedoff is static, so a successful connect on any handler clears it for
                    // all of them.
                    dapLoggedoff = false;
                    DAPService.DAPLogger.writeToGeneralLog("ConnectSecure End for " + connKey, "ConnectSecure", INFOLOGGINGLEVEL.DetailedCessation);
                }
            }
            catch (Exception)
            {
                // Rethrows unchanged, so a normal return always yields true and every failure
                // leaves by an exception.
                throw;
            }
            return blnreturn;
        }

        /// <summary>
        /// Method to construct and send SendRSAV Method Signature and Request Format
        /// </summary>
        public byte[] SendRSARequest()
        {
            byte[] bytSendData;
            try
            {
                // CLIAPPDATA supplies the system indicator, environment plus instance, LUDD number
                // and connection IP used in the header.
                var cfg = (ConfigApplication)DAPService.AppConfigManager.GetConfig("CLIAPPDATA");

                CallMessage callMsg = new CallMessage();

                // The certificate request text is ASCII-encoded, wrapped by the security manager
                // and Base64-encoded before it becomes the message body.
                string strMessage = SendRSARequestForCert();

                callMsg.Message = Convert.ToBase64String(_SecurityManager.GetConnectRequestMessage(Encoding.ASCII.GetBytes(strMessage)));

                // MessageNumber 1 marks the first handshake message; the IP assignment also stores
                // the configured address in HEHandler.DAPIPAddress.
                HeaderCALL hder = new HeaderCALL
                {
                    SystemIndicator = Convert.ToChar(cfg.SYSTEMINDICATOR),
                    EnvironmentIndicator = cfg.ENVIRONMENT + cfg.INSTANCE,
                    MessageLength = callMsg.Message.Length.ToString(), // Length of just the message (without header), excluding LLLL and CRC
                    MessageEncryptionFlag = 'Y',
                    MessageCode = "10",
                    MessageNumber = "1",
                    LuddNumber = cfg.LUDDNUMBER,
                    IP = HEHandler.DAPIPAddress = cfg.CONNECTIONIP,
                    MessageType = "RESP",
                    GroupCode = "0",
                    MemberNumber = "0",
                    UserNumber = "0",
                    CorrelationId = correlationId.getInstance().correlationID(),
                    Timestamp = System.DateTime.Now.ToString("yyyyMMddHHmmss") + System.DateTime.Now.ToString("yyyyMMddHHmmss.fff")
                };

                callMsg.Header = hder.GetHeaderForDAPLogin();
                
                // Total length is header plus message plus 4, left-padded to four digits: a
                // 120-character header and a 344-character message give 468, written as 0468.
                // PadLeft never truncates, so totals of 10000 or more give five digits.
                callMsg.Length = (callMsg.Header.Length + callMsg.Message.Length + 4).ToString().PadLeft(4, '0');

                bytSendData = MessageHelper.ConvertMessagetoTcpMessage(callMsg);

                //Sending to Sequence Log
                DAPService.DAPLogger.writeToInteractiveLog("Sendng RSA Request For Cert...");
                DAPService.DAPLogger.writeToInteractiveLog(bytSendData);
                // The log line reads four ASCII bytes at offset 13 of the framed buffer; a buffer
                // under 17 bytes makes this throw into the catch below.
                DAPService.DAPLogger.writeToGeneralLog(string.Format("Ludd Login/LogOff Request :  {0}  sent from SendRSARequest at  {1}", Encoding.ASCII.GetString(bytSendData, 13, 4), DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss.ffffff")), "SendRSARequest", INFOLOGGINGLEVEL.DetailedCessation);
            }
            catch (Exception ex)
            {
                DAPService.DAPLogger.writeToExceptionLog(ex, "SendRSARequest");
                //Send Exception In order to release the waiter
                _waitForSecureConnection.Set();
                throw ex;
            }
            return bytSendData;
        }
        /// <summary>
        /// SendRSARequest message returns specific elements used for SecurityManager when sent Initially to HOST
        /// </summary>
        public string SendRSARequestForCert()
        {
            var veryfyCertRequest = new VerifyCertificateRequest();
            var messageHeader = new MessageHeader();
            // GetCertDetails is called outside the try, so its exceptions reach the caller
            // directly.
            var securityInfoKeys = _SecurityManager.GetCertDetails();
            var config = DAPService.AppConfigManager.GetConfig("CLIAPPDATA");
            try
            {
                // Entries 0 to 3 fill AESKeyId, AESId, HashKey and SecretMessage in that order; if
                // the array is short or an entry is null, the error is logged and the partly
                // filled request is still serialized.
                veryfyCertRequest.AESKeyId = securityInfoKeys[0].ToString();

                veryfyCertRequest.AESId = securityInfoKeys[1].ToString();

                veryfyCertRequest.HashKey = securityInfoKeys[2].ToString();

                veryfyCertRequest.SecretMessage = securityInfoKeys[3].ToString();

                veryfyCertRequest.Header = messageHeader;
            }
            catch (Exception ex)
            {
                DAPService.DAPLogger.writeToExceptionLog(ex, "SendRSARequestForCert");
            }
            return veryfyCertRequest.GetMessage();
        }

        /// <summary>
        /// Method to construct and send VerifyRSA Method Signature and Request Format
        /// </summary>
        /// <param name="secreteDataServer">Random Data from Server for Verification</param>
        public byte[] VerifyRSARequest(byte[] secreteDataServer)
        {
            byte[] bytSendData;
            try
            {
                var cfg = (ConfigApplication)DAPService.AppConfigManager.GetConfig("CLIAPPDATA");


                CallMessage callMsg = new CallMessage();

                // Unlike the first request, this body is used as returned, without Base64
                // wrapping.
                callMsg.Message = GetVeryfyRSARequestMessageForCert();

                // Same header as in SendRSARequest except that MessageNumber is 2.
                HeaderCALL hder = new HeaderCALL
                {
                    SystemIndicator = Convert.ToChar(cfg.SYSTEMINDICATOR),
                    EnvironmentIndicator = cfg.ENVIRONMENT + cfg.INSTANCE,
                    MessageLength = callMsg.Message.Length.ToString(), // Length of just the message (without header), excluding LLLL and CRC
                    MessageEncryptionFlag = 'Y',
                    MessageCode = "10",
                    MessageNumber = "2",
                    LuddNumber = cfg.LUDDNUMBER,
                    IP = HEHandler.DAPIPAddress = cfg.CONNECTIONIP,
                    MessageType = "RESP",
                    GroupCode = "0",
                    MemberNumber = "0",
                    UserNumber = "0",
                    CorrelationId = correlationId.getInstance().correlationID(),
                    Timestamp = System.DateTime.Now.ToString("yyyyMMddHHmmss") + System.DateTime.Now.ToString("yyyyMMddHHmmss.fff")
                };
                    callMsg.Header = hder.GetHeaderForDAPLogin();
                 
                    // Same length framing as SendRSARequest: header plus message plus 4, padded to
                    // four digits.
                    callMsg.Length = (callMsg.Header.Length + callMsg.Message.Length + 4).ToString().PadLeft(4, '0');

                    bytSendData = MessageHelper.ConvertMessagetoTcpMessage(callMsg);

                    //Sending to Sequence Log
                    DAPService.DAPLogger.writeToInteractiveLog("Sendng Verify RSA Request...");
                    DAPService.DAPLogger.writeToInteractiveLog(bytSendData);
                    DAPService.DAPLogger.writeToGeneralLog(string.Format("Ludd Login/LogOff Request :  {0}  sent from VerifyRSARequest at  {1}", Encoding.ASCII.GetString(bytSendData, 13, 4), DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss.ffffff")), "VerifyRSARequest", INFOLOGGINGLEVEL.DetailedCessation);
                
            }
            catch (Exception ex) 
            {
                // Unlike SendRSARequest, a failure here rethrows without setting the wait event.
                DAPService.DAPLogger.writeToExceptionLog(ex, "VerifyRSARequest");
                throw ex;
            }
            return bytSendData;
        }
        /// <summary>
        /// VerifyRSAMessage returns specific elements which are used for SecurityManager
        /// </summary>
        public string GetVeryfyRSARequestMessageForCert()
        {
            var verifyRsaRequest = new VerifyRSARequest();
            var messageHeader = new MessageHeader();
            // Entries 0 and 1 fill EncryptData and HashEncryptData; an error from a short array or
            // a null entry is logged, and the request is serialized as filled so far.
            var securityInfoKeys = _SecurityManager.GetVerifyCertDetails();
            var config = DAPService.AppConfigManager.GetConfig("CLIAPPDATA");
            try
            {
                verifyRsaRequest.EncryptData = securityInfoKeys[0].ToString();
                verifyRsaRequest.HashEncryptData = securityInfoKeys[1].ToString();
                verifyRsaRequest.Header = messageHeader;
            }
            catch (Exception ex)
            {
                DAPService.DAPLogger.writeToExceptionLog(ex, "GetVeryfyRSARequestMessageForCert");
            }
            // Serialized with GetMessage1, whereas the certificate request uses GetMessage.
            return verifyRsaRequest.GetMessage1();
        }

        protected byte[] getReconnectMessage()
        {
            byte[] reconMsg = null;
            try
            {
                var cfg = DAPService.AppConfigManager.GetConfig("CLIAPPDATA");
            }
            catch (Exception ex)
            {
                DAPService.DAPLogger.writeToExceptionLog(ex, "getReconnectMessage");
            }

            return reconMsg;
        }

        /// <summary>
        /// Re-Connect Method which do the Renewing of DAP Client when Disconnection happens
        /// </summary>
        protected abstract void secureReconnect();

        /// <summary>
        /// Error Handler for Secure Connection (Logon)
        /// </summary>
        protected abstract void OnErrorSecure();

        /// <summary>
        /// Error Handler Method for Any other Connections
        /// </summary>
        protected abstract void OnError();

        /// <summary>
        /// Network Channel Close 
        /// </summary>
        internal void Close()
        {
            try
            {
                // Exceptions from disposing are swallowed, including the one raised when
                // ConnectSecure never created a channel.
                _commChannel.Dispose();
            }
            catch { }
        }

        public static void Wait()
        {
            //Do Nothing... Intentionally Added to break the Main thread from Proceeding further on client Re-Connect or Timeout or Error
        }
    }
}
