/*
 * Wraps one messaging channel, made by CommFactory from the settings passed to the constructor,
 * and forwards every call to it. The constructor builds the channel. The callback properties hand
 * handlers to it. StartNetwork and StopNetwork connect and disconnect it. The WriteData overloads
 * send through it, and Dispose or the finalizer releases it. All members share the single m_Comm
 * instance, so the constructor must succeed before anything else is useful.
 */
using System;
using System.Collections;
using GALVILOR.COMMON;
using GALVILOR.COMMON.Configuration;
using GALVILOR.LOGGER;
namespace GALVILOR.NET
{
    /// <summary>
    ///		Purpose: Code to operate on the GALVILOR.NET comm library
    /// </summary>
    /// <seealso cref="System.IDisposable" />
    public class NetComm : IDisposable
    {
        #region Init
        /// <summary>
        /// The m communication
        /// </summary>
        private Comm m_Comm = null;
        /// <summary>
        /// The m configuration
        /// </summary>
        private ConfigNetComm m_Config = null;
        /// <summary>
        /// The logger
        /// </summary>
        private LogWriter _logger = null;
        /// <summary>
        /// Initializes a new instance of the <see cref="NetComm" /> class.
        /// </summary>
        /// <param name="Config">The communication configuration</param>
        /// <param name="defragmentManager">The defragment manager.</param>
        /// <param name="heartbeatHandler">The heartbeat handler.</param>
        public NetComm(IConfig Config = null, IDefragmentManager defragmentManager = null, IHearbeatManager heartbeatHandler = null)
        {
            try
            {
                // A null Config casts to null without error, but any IConfig that is not a
                // ConfigNetComm throws InvalidCastException, which the catch below rethrows.
                m_Config = (ConfigNetComm)Config;
                _logger = LogWriter.GetInstance();
                // The defragment and heartbeat managers are passed through unchanged, and the
                // factory decides what the null defaults mean.
                m_Comm = CommFactory.GetComm(m_Config, defragmentManager, heartbeatHandler);
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Sets the callback to trigger back to the client for notification when a client connects to the server.
        /// </summary>
        public ClientRegCallback RegClientCallback
        {
            set
            {
                // If no channel exists, the handler is dropped without notice, so a caller gets no
                // callbacks and no error.
                if (m_Comm != null)
                    m_Comm.RegCallback = value;
            }
        }
        /// <summary>
        /// Sets the net data ccallback.
        /// </summary>
        public NetDataCallback DataCallback
        {
            set
            {
                // Like RegClientCallback, this only stores the handler on the channel, and it is
                // ignored when there is no channel.
                if (m_Comm != null)
                    m_Comm.Callback = value;
            }
        }
        #endregion

        #region Network Functions
        /// <summary>
        /// Starts the network connection.
        /// </summary>
        /// <returns>If connection is successful</returns>
        /// <exception cref="Exception">
        /// Dirty Comm Object.
        /// </exception>
        public bool StartNetwork()
        {
            try
            {
                if (m_Comm != null)
                {
                    // A channel flagged IsDirty is refused with an exception rather than
                    // reconnected, so Connect runs only on a channel that is not dirty.
                    if (!m_Comm.IsDirty)
                        return m_Comm.Connect();
                    else
                        throw new Exception("Dirty Comm Object.");
                }
            }
            catch (Exception Ex)
            {
                throw Ex;
            }

            // This point is reached only when there is no channel, so false means "nothing to
            // start" rather than a failed Connect.
            return false;
        }
        /// <summary>
        /// Stops the network.
        /// </summary>
        /// <returns>If disconnect was successful</returns>
        public bool StopNetwork()
        {
            try
            {
                if (m_Comm != null)
                    return m_Comm.Disconnect();
            }
            catch (Exception Ex)
            {
                throw Ex;
            }

            // With no channel there is nothing to disconnect, so this reports success.
            return true;
        }
        #endregion

        #region Comm Functionality
        /// <summary>
        /// Writes the data.
        /// </summary>
        /// <param name="Msg">The message to send</param>
        /// <param name="ClientId">The client id for targeting a narrower audience message</param>
        /// <returns>If send was successful</returns>
        public bool WriteData(byte[] Msg, Int16 ClientId)
        {
            try
            {
                // Sends only to the client with this id, unlike the overloads below, which take no
                // id.
                if (m_Comm != null)
                    return m_Comm.Send(Msg, ClientId);
            }
            catch (Exception Ex)
            {
                // Unlike the other overloads, an exception here goes to the logger instead of
                // reaching the caller, who is told the send failed.
                _logger?.writeToExceptionLog(Ex, "WriteData");
                return false;
            }

            return true;
        }
        /// <summary>
        /// Writes the data.
        /// </summary>
        /// <param name="Msg">The message to send</param>
        /// <returns>If send was successful</returns>
        public bool WriteData(byte[] Msg)
        {
            try
            {
                // Without a client id, the channel's Send decides the audience, which is all
                // connected clients per the overload above.
                if (m_Comm != null)
                    return m_Comm.Send(Msg);
            }
            catch (Exception Ex)
            {
                throw Ex;
            }

            return true;
        }
        /// <summary>
        /// Writes the data.
        /// </summary>
        /// <param name="Msg">The message to send</param>
        /// <returns>If send was successful</returns>
        public bool WriteData(ArrayList Msg)
        {
            try
            {
                // Sends an ArrayList message through the channel's own ArrayList overload, with
                // the same null and exception handling as the byte-array version.
                if (m_Comm != null)
                    return m_Comm.Send(Msg);
            }
            catch (Exception Ex)
            {
                throw Ex;
            }

            return true;
        }
        /// <summary>
        /// Clients the count.
        /// </summary>
        /// <returns>The count of connected clients</returns>
        public int ClientCount()
        {
            // There is no null check here, so this needs a channel made by the constructor.
            return m_Comm.ClientCount();
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            try
            {
                // Dispose also assumes a channel exists, and it rethrows any failure to the
                // caller.
                m_Comm.Dispose();
                // A disposed channel is not disposed again by the finalizer.
                GC.SuppressFinalize(this);
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
        }
        /// <summary>
        /// Releases unmanaged resources and performs other cleanup operations before the
        /// <see cref="NetComm"/> is reclaimed by garbage collection.
        /// </summary>
        ~NetComm()
        {
            try
            {
                // The finalizer tolerates a missing channel and logs errors instead of throwing,
                // because an exception escaping a finalizer ends the process.
                m_Comm?.Dispose();
            }
            catch (Exception Ex)
            {
                _logger?.writeToExceptionLog(Ex, "Finalize");
            }
        }
        #endregion
    }
}
