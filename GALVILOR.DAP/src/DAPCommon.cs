/*
 * Declares the shared contracts between trading terminals and the gateway service. There are two
 * session-based WCF services. IDAPService is the interactive channel for login, registration,
 * sending data, heartbeats, certificate expiry and challenge-signature checks, and it pushes
 * received data, forced logouts and status changes back through IClientCallback. IDAPBSService
 * registers a member for broadcast and pushes data through IClientBSCallback. Every callback is
 * one-way, so the service does not wait on the client, and every operation reports failures as a
 * DAPException fault. ConnectStatus is used by both the public status callback and the internal
 * INotify interface, so one value set describes both channels.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using GALVILOR.COMMON;

namespace GALVILOR.DAP
{
    /// <summary>
    /// service callback to send arbitrary data
    /// </summary>
    /// <param name="data">the data to send</param>
    public delegate void FuncSend(Byte[] data);
    /// <summary>
    /// service callback to send broadcast data
    /// </summary>
    /// <param name="data">the data to send</param>
    public delegate void BCastSend(Byte[] data);
    /// <summary>
    /// Status of the connection
    /// </summary>
    [DataContract]
    public enum ConnectStatus
    {
        /// <summary>
        /// Status when interactive channel connection is lost
        /// </summary>
        [EnumMember]
        InteractiveDisconnect = 0,
        /// <summary>
        /// Status when interactive channel connection is reestablished.
        /// </summary>
        [EnumMember]
        InteractiveReconnect = 1,
        /// <summary>
        /// Status when interactive channel connection could not be established.
        /// </summary>
        [EnumMember]
        InteractiveFail = 2,
        /// <summary>
        /// Status when Broadcast channel is disconnected.
        /// </summary>
        [EnumMember]
        BroadcastDisconnect = 3,
        /// <summary>
        /// status when Broadcast channel is reconnected
        /// </summary>
        [EnumMember]
        BroadcastReconnect = 4,
        /// <summary>
        /// Status when Broadcast channel could not be reconnected.
        /// </summary>       
        [EnumMember]
        BroadcastFail = 5
    }

    /// <summary> 
    /// Contract for the service interface
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IClientBSCallback))]
    public interface IDAPBSService 
    {
        /// <summary>
        /// Register for broadcast with the DAP.
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="corelationId"></param>
        /// <param name="membernumber"></param>
        /// <returns>ERR_CODE</returns>
       [FaultContract(typeof(DAPException))]
       [OperationContract]
       ErrorCodes Register(string userId, int corelationId, int membernumber);

        /// <summary>
        /// sends a periodic heartbeat from the service to the broadcast client.
        /// </summary>
        [FaultContract(typeof(DAPException))]
        [OperationContract]
        void HeartBeat();
    }
    /// <summary>
    /// Contract for the service interface
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IClientCallback))]
    public interface IDAPService
    {
        /// <summary>
        /// sends arbitrary data.
        /// </summary>
        [FaultContract(typeof(DAPException))]
        [OperationContract]
        ErrorCodes Send(byte[] data);
        /// <summary>
        /// Announces a new session with the DAP by logging in with the DAP.
        /// </summary>
        /// <param name="userName"></param> 
        /// <param name="Data">this parameter can be variable length data</param> 
        /// <param name="membernumber"></param> 
        /// <returns>ErrorCode</returns>
       
        [FaultContract(typeof(DAPException))]
        [OperationContract]
        ErrorCodes Login(string userName, byte[] Data, int membernumber);
        /// <summary>
        /// Register for sessions with the DAP.
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="userNumber"></param>
        /// <param name="corelationId"></param>
        /// <returns>ERR_CODE</returns>
        [FaultContract(typeof(DAPException))]
        [OperationContract]
        ErrorCodes Register(string userName, string userNumber, int corelationId);
        /// <summary>
        /// Deregisters for sessions with the DAP. 
        /// DeRegister will logout user and the dap if the users are logged in.
        /// </summary>
        /// <param name="userNumber"></param>
        /// <returns>ERR_CODE</returns>
        [FaultContract(typeof(DAPException))]
        [OperationContract]
        ErrorCodes DeRegister(string userNumber);
        /// <summary>
        /// Re Registers end-user for existing session with the DAP. 
        /// </summary>
        /// <param name="userNumber"></param>
        /// <param name="corelationId"></param>
        /// <returns>ERR_CODE</returns>
        [FaultContract(typeof(DAPException))]
        [OperationContract]
        ReRegisterErrorCodes ReRegister(string userNumber, int corelationId);
        /// <summary>
        /// sends a heartbeat.
        /// If the dap has timed out a forceLogout notice is sent.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(DAPException))]
        void HeartBeat();
        /// <summary>
        /// get a count of all the users logged in with the DAP
        /// </summary>
        /// <returns>count of the users logged in with the DAP</returns>
        [OperationContract]
        [FaultContract(typeof(DAPException))]
        Int32 NofUsersLoggedIn();
        /// <summary>
        /// Sends request to DAP Service to login.
        /// </summary>
        /// <returns></returns>
        [FaultContract(typeof(DAPException))]
        [OperationContract]
        ErrorCodes DAPLogin();
        /// <summary>
        /// Sends request to DAP Service to Logoff.
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [FaultContract(typeof(DAPException))]
        ErrorCodes DAPLogOff();
        /// <summary>
        /// Validates Certificate and returns the remaining valid date till expiry in hours.
        /// </summary>
        /// <returns>returns the remaining valid date till expiry in hours.</returns>
        [OperationContract]
        [FaultContract(typeof(DAPException))]
        String CertificateExpiryDetails();

        /// <summary>
        /// Nexus logon challenge.
        /// </summary>
        /// <returns>String</returns>
        [FaultContract(typeof(DAPException))]
        [OperationContract]
        string GetChallenge();

        /// <summary>
        /// Validates Login.
        /// </summary>
        /// <param name="challenge">Input challenge</param>
        /// <param name="signature">Signature given by user</param>
        /// <returns>True or False</returns>
        [OperationContract]
        [FaultContract(typeof(DAPException))]
        GALVILOR.COMMON.NexusSigner.VerifyResponse ValidateLogin(String challenge, String signature);
    
    }
    /// <summary>
    /// Contract for the callback
    /// </summary>
    public interface IClientCallback
    {
        /// <summary>
        /// callback from the service to the client with arbitrary data.
        /// </summary>
        /// <param name="Data"></param>
        [OperationContract(IsOneWay = true)]
        void Receive(Byte[] Data);
        /// <summary>
        /// callback from the service to the client when the service has initiated a session
        /// to force the client to logoff.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void ForcelogOut();
        /// <summary>
        /// Callback from the service whenever the connection status changes
        /// </summary>
        /// <param name="status"></param>
        [OperationContract(IsOneWay = true)]
        void ConnectionStatusChange(ConnectStatus status);
    }
    /// <summary>
    /// Contract for the callback
    /// </summary>
    public interface IClientBSCallback
    {
        /// <summary>
        /// callback from the service to the client with arbitrary data.
        /// </summary>
        /// <param name="Data"></param>
        [OperationContract(IsOneWay = true)]
        void Receive(Byte[] Data);

    }


    /// <summary>
    /// Enumeration of all the possible DAP Error codes.
    /// </summary>
    public enum ErrorCodes
    {
        /// <summary>
        /// Zero is the only success value, so a result from Send, Login, Register, DeRegister,
        /// DAPLogin or DAPLogOff means success only when it equals SUCCESS; every other member is a
        /// distinct kind of failure.
        /// </summary>
        [EnumMember]
        SUCCESS = 0,                    // SUCCESS
        /// <summary>
        /// ERROR is the generic failure and is separate from the specific ones, so a caller that
        /// checks only for ERROR will treat codes 2, 3, 4, 25 and 26 as something else.
        /// </summary>
        [EnumMember]
        ERROR = 1,                      // FAILURE 
        /// <summary>
        /// DAPError (2) has the same number as INTERACTIVE_DISC in ReRegisterErrorCodes, so a raw
        /// number can be read correctly only with the enum of the operation that returned it.
        /// </summary>
        [EnumMember]
        DAPError = 2,
        [EnumMember]
        AlreadyLoggedIn = 3,            //DAP logic - [User is already logged in from this client.]
        [EnumMember]
        LoggingInFromOtherTerminal = 4, //DAP logic - [User is already logged in from other terminal.] 
        /// <summary>
        /// The explicit values jump from 4 to 25, so the set is not contiguous, and mapping codes
        /// to messages by array index or by a range check would misread 25 and 26.
        /// </summary>
        [EnumMember]
        DAPSecureConnError = 25,
        [EnumMember]
        DAPSecureHandshakeError = 26
    }

    /// <summary>
    /// Enumeration of all the possible DAP Register Error codes.
    /// </summary>
    public enum ReRegisterErrorCodes
    {
        /// <summary>
        /// ReRegister is the only operation here that returns this enum. Its first two values match
        /// ErrorCodes by number, but from 2 upward the meanings differ.
        /// </summary>
        [EnumMember]
        SUCCESS = 0,                    // SUCCESS
        [EnumMember]
        ERROR = 1,                      // FAILURE 
        [EnumMember]
        INTERACTIVE_DISC = 2,           // INTERACTIVE IS DISCONNECT 
        [EnumMember]
        BROADCAST_DISC = 3,             // BROADCAST IS DISCONNECT 
        /// <summary>
        /// These values are plain numbers, not bit flags: combining 2 and 3 with a bitwise OR gives
        /// 3, which is BROADCAST_DISC. The loss of both channels therefore needs its own value, 4,
        /// and callers must test for it explicitly.
        /// </summary>
        [EnumMember]
        II_BB_DISC = 4                  // INTERACTIVE AND BROADCAST ARE DISCONNECTED.
    }

    /// <summary>
    /// Enum of the error codes used to return to the DAPLogin
    /// </summary>
    internal enum DAPLoginStatus
    {
        /// <summary>
        /// This enum is internal, so it cannot appear in the public service contracts, which report
        /// results to clients as ErrorCodes instead.
        /// </summary>
        LOGIN_IN_PROGRESS = 0,          // DAP login is in progress
        LOGGED_IN = 1,                  // DAP login is completed
        LOGGED_OUT = 2,                 // DAP is Logged out
        LOGIN_INVALID = 3,              // DAP encounterd invalide user.
        LOGIN_CHANGEPW = 4              // Change Password.
    }
    /// <summary>
    /// Contains functions that pertain to notification of connection changes.
    /// This function may be called from either the Interactive or Broadcast channel.
    /// </summary>
    internal interface INotify
    {
        /// <summary>
        /// notify of a connection status change.
        /// </summary>
        /// <param name="connStatus"></param>
        void NotifyConnectStatusChange(ConnectStatus connStatus);

        /// <summary>
        /// notify log off occured
        /// </summary>
        void handleDAPLogoff();
        /// <summary>
        /// The channel argument is a bare int. No type here gives its values, so callers and
        /// implementers must agree on which number stands for the interactive channel and which for
        /// the broadcast channel.
        /// </summary>
        void handleNoUserConnected(int channel);

    }



    /// <summary>
    /// Class for notifying of specific interactive events
    /// </summary>
    internal interface IInteractiveNotify
    {
        /// <summary>
        /// notify of interactive channel disconnect.
        /// </summary>
        void NotifyInteractiveDisconnect();
    }
}
