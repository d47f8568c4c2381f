/*
 * Maintains the connection to the host's broadcast channel and hands every non-empty received
 * packet to the callback given at construction. Connect builds a fresh NetComm for each attempt,
 * wiring its heartbeat error hook to OnError and its data hook to broadcastDataReceiver, and
 * retries with a sleep between failures. OnError, an empty packet and Disconnect(true) all start
 * Connect on a background task. The shared reconStarted flag, which Connect clears when it
 * finishes, stops these paths from starting a second reconnect loop while one is running. Every
 * outcome is reported to the host handler as a ConnectStatus change.
 */
using static GALVILOR.MESSAGES.MessageHelper;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace GALVILOR.DAP
{
    internal class BIHandler
    {
        /// <summary>
        /// Set to TCP at the start of every attempt, so the connection setting key chosen below is
        /// always HOSTBICONN.
        /// </summary>
        private BcastType _bcastType;
        private GALVILOR.NET.NetComm _commBroadcast;
        private GALVILOR.COMMON.NetDataCallback _broadcastCallback;

        private INotify _hostHandler;

        /// <summary>
        /// True from the moment a reconnect task is queued until Connect's loop ends; OnError,
        /// Disconnect and broadcastDataReceiver read and set it before they start a new Connect.
        /// </summary>
        private bool reconStarted = false;
        /// <summary>
        /// Held by OnError and broadcastDataReceiver while they read and set reconStarted, so two
        /// of them on different threads cannot both start a reconnect.
        /// </summary>
        private object _syncReconnect = new object();

        public enum BcastType
        {
            TCP = 1,
            UDP = 2
        }

        public BIHandler(GALVILOR.COMMON.NetDataCallback broadcastCallback, INotify hostHandler)
        {
            this._broadcastCallback = broadcastCallback;
            this._hostHandler = hostHandler;
        }

        /// <summary>
        /// Tries to open the broadcast channel and returns true once StartNetwork succeeds. The
        /// defaults below are passed by ref, so the settings call may replace them. With the
        /// defaults it makes at most 10 attempts and sleeps 20000 ms after each failure, including
        /// the last, so a full failure takes about 200 seconds. The loop also stops early when
        /// HEHandler.IsDAPConnected turns false, and any exception counts as a failed attempt.
        /// </summary>
        public bool Connect()
        {
            bool result = false;
            int iRetryCount = 1;
            try
            {
                int retryLimit = 10;
                int retryInterval = 20000;
                int openTimeOut = 5000;
                GALVILOR.COMMON.CommonMethods.GetAutoReconnectSettings(ref retryLimit, ref retryInterval, ref openTimeOut);
                do
                {
                    try
                    {
                        bool bResult = false;
                        _bcastType = BcastType.TCP;

                        // Each attempt builds new Heartbeat, DefragmentManager and NetComm objects
                        // and rewires the error and data hooks onto this handler.
                        GALVILOR.MESSAGES.MessageHelper.Heartbeat _hearbeat = new GALVILOR.MESSAGES.MessageHelper.Heartbeat();
                        _hearbeat.OnError = OnError;
                        _commBroadcast = new GALVILOR.NET.NetComm(DAPService.AppConfigManager.GetConfig(_bcastType == BcastType.UDP ? "HOSTBICONN_UDP" : "HOSTBICONN"), new GALVILOR.MESSAGES.MessageHelper.DefragmentManager(), _hearbeat);
                        _commBroadcast.DataCallback = broadcastDataReceiver;
                        try
                        {
                            DAPService.DAPLogger.writeToGeneralLog("Trying to connect to Broadcast channel. Try : " + iRetryCount, "Connect",
                                                GALVILOR.COMMON.Constants.INFOLOGGINGLEVEL.INFOEXTREME);
                            bResult = _commBroadcast.StartNetwork(); 
                            if (bResult == true)
                            {
                                result = true;
                                // Stamps the shared last-broadcast time so the fresh connection
                                // starts with a current value.
                                DAPService.lastBroadcastMessageTime = DateTime.Now;
                                DAPService.DAPLogger.writeToGeneralLog("Broadcast channel connected.", "Connect",
                                                    GALVILOR.COMMON.Constants.INFOLOGGINGLEVEL.INFOEXTREME);
                            }
                            else
                            {
                                DAPService.DAPLogger.writeToGeneralLog("Broadcast channel not able to connect.", "Connect",
                                    GALVILOR.COMMON.Constants.INFOLOGGINGLEVEL.INFOEXTREME);
                            }
                        }
                        catch (Exception ex)
                        {
                            LOGGER.LogWriter.GetInstance().writeToExceptionLog(ex, "Connect");

                            result = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        DAPService.DAPLogger.writeToExceptionLog(ex, "Connect");
                        result = false;
                    }
                    iRetryCount++;
                    if (result == false)
                    {
                        Thread.Sleep(retryInterval);
                    }
                } while (result == false && HEHandler.IsDAPConnected == true && iRetryCount <= retryLimit);
                // The host hears BroadcastReconnect for the first connect as well as for
                // reconnects, and BroadcastFail once the retries are used up; either way
                // reconStarted is cleared so a later error can start a new loop.
                if(result == true)
                {
                    _hostHandler.NotifyConnectStatusChange(ConnectStatus.BroadcastReconnect);
                    DAPService.DAPLogger.writeToGeneralLog("Broadcast reconnection successful ", "Connect", GALVILOR.COMMON.Constants.INFOLOGGINGLEVEL.INFOEXTREME);
                    reconStarted = false;
                }
                else
                {
                    _hostHandler.NotifyConnectStatusChange(ConnectStatus.BroadcastFail);
                    reconStarted = false;
                    DAPService.DAPLogger.writeToGeneralLog("Broadcast reconnection failed" , "Connect", GALVILOR.COMMON.Constants.INFOLOGGINGLEVEL.INFOEXTREME);
                }
            }
            catch (Exception ex)
            {
                DAPService.DAPLogger.writeToExceptionLog(ex, "Connect");
                result = false;
            }
            return result;
        }
            
        /// <summary>
        /// Called through the heartbeat when the link is lost. It starts a reconnect only if none
        /// is in progress and HEHandler reports a logged-in session. The flags are set and the host
        /// is told of the disconnect before the task is queued, so a second error arriving
        /// meanwhile is ignored.
        /// </summary>
        private void OnError()
        {
            try
            {
                DAPService.DAPLogger.writeToGeneralLog("OnError Broadcast called" , "OnError", GALVILOR.COMMON.Constants.INFOLOGGINGLEVEL.INFOEXTREME);
                lock (_syncReconnect)
                {
                    if (!reconStarted && HEHandler.IsDAPLoggedIn)
                    {
                        DAPService.isBroadcastConnected = false;
                        reconStarted = true;
                        _hostHandler.NotifyConnectStatusChange(ConnectStatus.BroadcastDisconnect);
                        DAPService.DAPLogger.writeToGeneralLog("Connecting Broadcast called from Onerror.", "OnError", GALVILOR.COMMON.Constants.INFOLOGGINGLEVEL.INFOEXTREME);
                        Task.Run(() =>
                        {
                            this.Connect();
                        });
                    }
                    else
                    {
                        DAPService.DAPLogger.writeToGeneralLog("Not Connecting Broadcast from OnError as Reconnection is already in progress.", "OnError", GALVILOR.COMMON.Constants.INFOLOGGINGLEVEL.INFOEXTREME);

                    }
                }
            }
            catch (Exception ex)
            {
                DAPService.DAPLogger.writeToExceptionLog(ex, "OnError");
            }
        }

        /// <summary>
        /// Stops the current network; with reconnect true and no reconnect running, it then starts
        /// Connect in the background just as OnError does. If Connect was never called,
        /// _commBroadcast is null and the exception is caught and logged.
        /// </summary>
        public void Disconnect(bool reconnect = false)
        {
            try
            {
                DAPService.isBroadcastConnected = false;
                _commBroadcast.StopNetwork();
                if (reconnect == true && !reconStarted)
                {
                    DAPService.isBroadcastConnected = false;
                    reconStarted = true;
                    _hostHandler.NotifyConnectStatusChange(ConnectStatus.BroadcastDisconnect);
                    DAPService.DAPLogger.writeToGeneralLog("Connecting Broadcast called from Onerror.", "Disconnect", GALVILOR.COMMON.Constants.INFOLOGGINGLEVEL.INFOEXTREME);
                    Task.Run(() =>
                    {
                        this.Connect();
                    });
                }
            }
            catch (Exception ex)
            {
                DAPService.DAPLogger.writeToExceptionLog(ex, "Disconnect");
            }
        }
        /// <summary>
        /// A zero-length packet is treated as the connection closing rather than as data, and it
        /// triggers the same guarded reconnect as OnError. Non-empty packets are logged and passed
        /// synchronously to the constructor's callback.
        /// </summary>
        private void broadcastDataReceiver(byte[] data)
        {
            try
            {
                if (data.Length > 0)
                {
                    DAPService.DAPLogger.writeToBroadcastLog(data);
                    _broadcastCallback(data);
                }
                else
                {
                    lock (_syncReconnect)
                    {
                        if (!reconStarted && HEHandler.IsDAPLoggedIn)
                        {
                            DAPService.DAPLogger.writeToGeneralLog("Broadcast disconnection called from broadcastDataReceiver", "broadcastDataReceiver", GALVILOR.COMMON.Constants.INFOLOGGINGLEVEL.INFOEXTREME);
                            DAPService.isBroadcastConnected = false;
                            reconStarted = true;

                            _hostHandler.NotifyConnectStatusChange(ConnectStatus.BroadcastDisconnect);
                            Task.Run(() =>
                            {
                                this.Connect();
                            });
                        }
                        else
                        {
                            DAPService.DAPLogger.writeToGeneralLog("Broadcast disconnection called from broadcastDataReceiver ignored as Recon is already in progress" , "broadcastDataReceiver", GALVILOR.COMMON.Constants.INFOLOGGINGLEVEL.INFOEXTREME);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DAPService.DAPLogger.writeToExceptionLog(ex, "broadcastDataReceiver");
            }
        }
    }
}
