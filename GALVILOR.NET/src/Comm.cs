/*
 * Provides the shared receive path for network channels. Subclasses deliver incoming bytes through
 * m_DataCallback. Without QUEUE_DATA, that callback is the client callback itself. With
 * QUEUE_DATA, it enqueues the bytes in m_IncomingData, and a background thread passes them to the
 * defragment manager, which then calls the client callback. The constructor starts that thread,
 * Disconnect wakes it, and Dispose cancels the token, wakes the thread and aborts it if it is
 * still running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using GALVILOR.COMMON;
using GALVILOR.COMMON.Configuration;
using static GALVILOR.COMMON.Constants;

namespace GALVILOR.NET
{
    internal abstract class Comm : IDisposable
    {
        // CONFIGURATION
        protected ConfigNetComm m_Config;
        // LOGGER
        private LOGGER.LogWriter _logger;
        #region Callback for client

        private static string queueIsEnabled = string.Empty;
        // Callback is initialized when in Connect State
        private NetDataCallback m_ClientCallback;

        // Callback Register with NET
        protected ClientRegCallback m_RegCallback;

        // Callback registered with NET. In case of Queue Manager, it may be different from Client callback
        protected NetDataCallback m_DataCallback;

        #endregion

        #region Queue Manager

        /// <summary>
        /// Assigned only when QUEUE_DATA is set and null otherwise, so every use in this class sits
        /// behind that check.
        /// </summary>
        private IDefragmentManager m_DefragmentManager;

        #endregion

        #region Byte reception thread

        /* Socket has separate receiver thread. That thread receives data from network. 
         * Received data is then sent back to Connection Layer. Time consumed by callback
         * can lead to last packet loss and therefore data is queued before sent to the
         * Connection Layer. Next call to Connection Layer (executed by separate thread) 
         * takes a segment of data (or complete data if possible) from Queue. 
         */
        private iQueueHandler<byte[]> m_IncomingData;
        /// <summary>
        /// Created only in queued mode, so Dispose reads its state under the same QUEUE_DATA guard.
        /// </summary>
        private Thread m_ThIncomingData;
        #endregion

        #region Cancellation Token Source
        /// <summary>
        /// The processor loop checks this token each time it wakes, and Dispose cancels it.
        /// </summary>
        protected CancellationTokenSource m_ExitTokenSrc;
        #endregion

        public bool IsDirty
        {
            get { return m_IsDirty; }
        }

        /// <summary>
        /// Starts true and becomes false only when the constructor finishes. Disconnect and Dispose
        /// set it back to true.
        /// </summary>
        private bool m_IsDirty = true;

        public Comm(IConfig Config, IDefragmentManager defragmentManager)
        {
            _logger = LOGGER.LogWriter.GetInstance();
            // Validation of Configuration is left to the corresponding Layer
            m_Config = Config as ConfigNetComm;

            // Callback should be sent from the client
            // If it is not sent, a dummy callback is used
            m_ClientCallback = new NetDataCallback(DummyCallback);

            // Create a cancellation token
            m_ExitTokenSrc = new CancellationTokenSource();

            m_IncomingData = new iQueueHandler<byte[]>();

            // Config must be a ConfigNetComm. Otherwise the as cast leaves m_Config null and this
            // line throws.
            if (m_Config.QUEUE_DATA)
            {
                // Set our queue manager and register our queue manager callback.
                m_DefragmentManager = defragmentManager;
                // At this point the receiver is still the dummy callback, until a client assigns
                // Callback.
                m_DefragmentManager.DefragmentedDataReceiver = m_ClientCallback;

                // Set our Data callback.
                m_DataCallback = new NetDataCallback(QueueData);

                // Initialize and start incoming data processor thread.

                m_ThIncomingData = new Thread(new ThreadStart(IncomingDataProcessor));
                // The thread starts here, before any subclass constructor body has run.
                m_ThIncomingData.Start();
            }
            else
            {
                // Our Data callback is client callback.
                m_DataCallback = m_ClientCallback;
            }
            m_IsDirty = false;
        }

        #region Public method
        // Register a callback from client.
        public NetDataCallback Callback
        {
            get { return m_ClientCallback; }

            set
            {
                m_ClientCallback = value;

                // In queued mode, m_DataCallback stays QueueData and only the defragmenter's
                // receiver is replaced. In direct mode, incoming data goes straight to the new
                // callback.
                if (m_Config.QUEUE_DATA)
                {
                    m_DefragmentManager.DefragmentedDataReceiver = m_ClientCallback;
                }
                else
                {
                    m_DataCallback = m_ClientCallback;
                }
            }
        }

        public ClientRegCallback RegCallback
        {
            get { return m_RegCallback; }
            set
            {
                // Allowed only while ClientCount is zero. The base version always returns zero, so
                // only subclasses that count clients can refuse.
                if (ClientCount() == 0)
                {
                    m_RegCallback = value;
                }
                else
                {
                    throw new Exception("Can not initialize Register Callback on this Stage");
                }
            }
        }

        public virtual bool Disconnect()
        {
            if (m_Config.QUEUE_DATA)
            {
                // Wakes the processor so it drains the queue. The token is not cancelled, so the
                // thread keeps running.
                m_IncomingData.Set();
            }
            m_IsDirty = true;
            return true;
        }

        #region virtual methods
        internal virtual int ClientCount()
        {
            return 0;

        }

        public abstract bool Connect();

        public abstract bool Send(byte[] Msg, Int16 ClientId);

        public abstract bool Send(byte[] Msg);

        public abstract bool Send(ArrayList Msg);

        public virtual void ClearReceiverQueue() { }

        #endregion
        #endregion

        private void DummyCallback(byte[] Msg)
        {
        }

        // Queue received data in a list. This is called in Socket Reader thread, so it should not consume much time.
        private void QueueData(byte[] Data)
        {
            // Runs on the socket reader thread and only enqueues. Reassembly happens on the
            // processor thread.
            m_IncomingData.Enqueue(Data);
        }

        // Dequeue incoming messages and pass them to the defragment manager
        private void IncomingDataProcessor()
        {
            try
            {
                while (!m_ExitTokenSrc.IsCancellationRequested)
                {
                    // Drains everything queued before waiting again. For example, if three packets
                    // arrive during one pass, all three are handed over in arrival order before
                    // the next Wait.
                    while (m_IncomingData.Count > 0)
                    {
                        try
                        {
                            m_DefragmentManager.GetMessages(m_IncomingData.Dequeue());
                        }
                        catch (Exception ex)
                        {
                            // A packet whose handling throws is logged and dropped, and the loop
                            // goes on with the next one.
                            _logger.writeToExceptionLog(ex, "IncomingDataProcessor");
                        }
                    }
                    // Disconnect and Dispose call Set on the queue to end this wait.
                    m_IncomingData.Wait();
                }
            }
            catch (Exception ex)

            {
                // Any other exception ends the loop, and with it the thread. It is logged here.
                _logger.writeToExceptionLog(ex, "IncomingDataProcessor");
            }
        }
       public virtual  void Dispose()
        {
            try
            {
                // Cancel Cancellation Token Source
                m_ExitTokenSrc.Cancel();
                // Cancellation comes before Set, so the woken loop sees the token and exits.
                if (m_Config.QUEUE_DATA)
                {
                    m_IncomingData.Set();
                    // Gives the thread 10 ms to leave the loop before its state is checked.
                    Thread.Sleep(10);
                    if (m_ThIncomingData.ThreadState == System.Threading.ThreadState.Running)
                        m_ThIncomingData.Abort();
                }

                // After this, Disconnect and the Callback setter dereference a null m_Config.
                m_Config = null;


                m_ClientCallback = null;

                m_IsDirty = true;
            }
            catch (Exception ex)
            {
                // Failures during disposal are logged, not rethrown.
                _logger.writeToExceptionLog(ex, "Dispose");
            }
        }
    }
}
