/*
 * This part holds the writers and the singleton access for LogWriter, and opens each log category.
 * GetInstance builds the shared instance on first use from the APPLOGDATA config section. The
 * constructor then calls the set*Logger methods here. Each creates the category's queue and lock,
 * clears its stop flag, opens its file and starts its worker thread, in that order.
 * dateChangeHandler reopens the files of the static loggerInstance every midnight, so GetInstance
 * and every caller holding the instance keep writing, to the new day's files.
 */
using GALVILOR.COMMON;
using GALVILOR.COMMON.Configuration;
using System;
using System.IO;
using System.Threading;

namespace GALVILOR.LOGGER
{
    public partial class LogWriter
    {
        #region Private Variables

        ConfigLogger LoggerConfig;

        /// <summary>
        /// Broadcast and query each have two writers. BroadcastFile and QueryFile serve the
        /// _General text files, while BroadcastFileStream and QueryFileStream serve the base64
        /// entries.
        /// </summary>
        StreamWriter InteractiveFileStream;
        StreamWriter Exceptionfile;
        StreamWriter GeneralInfoFile;
        StreamWriter PTInfoFile;
        StreamWriter SenderFile;
        StreamWriter ReceiverFile;
        StreamWriter BroadcastFile;
        StreamWriter QueryFile;
        StreamWriter QueryFileStream;
        StreamWriter BroadcastFileStream;

        string AppName = string.Empty;

        /// <summary>
        /// This field is shared by all callers. GetInstance sets it on first use, and
        /// dateChangeHandler reopens its files at each midnight.
        /// </summary>
        static LogWriter loggerInstance = null;
        #endregion Private Variables


        #region public getInstance

        /// <summary>
        /// Only the first call uses config and AppName; later calls return the existing instance
        /// and the static started flag, whatever they pass. A null config on the first call throws
        /// at GetConfig.
        /// </summary>
        public static LogWriter GetInstance(ConfigManager config, string AppName, out bool isStarted)
        {
            if (loggerInstance != null)
            {
                isStarted = isLoggerInstanceStarted;
                return loggerInstance;
            }
            else
            {
                loggerInstance = new LogWriter(AppName, config.GetConfig("APPLOGDATA"), out isStarted);
                return loggerInstance;
            }

        }
        /// <summary>
        /// Returns null until the other overload has constructed the logger.
        /// </summary>
        public static LogWriter GetInstance()
        {
            if (loggerInstance != null)
            {
                return loggerInstance;
            }
            else
            {
                return null;
            }

        }
        /// <summary>
        /// This holds the result of the latest start, including the midnight restart.
        /// </summary>
        public static bool isLoggerInstanceStarted = false;

        #endregion public getInstance

        #region Setting Loggers

        private bool setInteractiveLogger()
        {
            bool isSet = false;

            // The file name is built before the try, so an exception here reaches the
            // constructor's catch instead of this one.
            string logFileName = setLogFileName(LoggerConfig.INTERACTIVELOGFILENAME);

            try
            {
                LoggingQueueInteractive = new iQueueHandler<string>();
                syncLoggingInteractive = new object();
                stopLoggingInteractive = false;

                // The file opens in append mode, so a restart on the same day continues the
                // existing file. AutoFlush pushes each line to disk as it is written.
                InteractiveFileStream = new StreamWriter(logFileName, true);
                InteractiveFileStream.AutoFlush = true;
                thLogInteractive = new Thread(LogInteractive)
                {
                    Priority = ThreadPriority.Normal
                };
                thLogInteractive.Start();
                isSet = true;
            }
            catch (Exception ex)
            {
                CommonMethods.LogToEventViewer(ex, AppName);
            }
            return isSet;

        }

        private bool setExceptionLogger()
        {
            bool isSet = false;

            string logFileName = setLogFileName(LoggerConfig.EXCEPTIONLOGFILENAME);

            try
            {
                LoggingQueueException = new iQueueHandler<Exception>();
                syncLoggingException = new object();
                stopLoggingException = false;

                Exceptionfile = new StreamWriter(logFileName, true);
                Exceptionfile.AutoFlush = true;
                thLogExceptions = new Thread(LogExceptions)
                {
                    Priority = ThreadPriority.Normal
                };
                thLogExceptions.Start();
                // isSet becomes true only after the file has opened and the thread has started;
                // any earlier exception leaves it false.
                isSet = true;
            }
            catch (Exception ex)
            {
                CommonMethods.LogToEventViewer(ex, AppName);
            }

            return isSet;

        }

        private bool setGeneralLogger()
        {
            bool isSet = false;
            string logFileName = setLogFileName(LoggerConfig.GENERALLOGFILENAME);

            try
            {
                LoggingQueueGeneral = new iQueueHandler<string>();
                syncLoggingGeneral = new object();
                stopLoggingGeneral = false;

                GeneralInfoFile = new StreamWriter(logFileName, true);
                GeneralInfoFile.AutoFlush = true;
                thLogInfo = new Thread(LogInfo)
                {
                    Priority = ThreadPriority.Normal
                };
                thLogInfo.Start();
                isSet = true;
            }
            catch (Exception ex)
            {
                CommonMethods.LogToEventViewer(ex, AppName);
            }
            return isSet;

        }

        private bool setSenderLogger()
        {
            bool isSet = false;
            string logFileName = setLogFileName(LoggerConfig.SENDERLOGFILENAME);

            try
            {
                LoggingQueueSender = new iQueueHandler<string>();
                syncLoggingSender = new object();
                stopLoggingSender = false;

                SenderFile = new StreamWriter(logFileName, true);
                SenderFile.AutoFlush = true;
                thLogSender = new Thread(LogSender)
                {
                    Priority = ThreadPriority.Normal
                };
                thLogSender.Start();
                isSet = true;
            }
            catch (Exception ex)
            {
                CommonMethods.LogToEventViewer(ex, AppName);
            }

            return isSet;
        }

        private bool setReceiverLogger()
        {
            bool isSet = false;
            string logFileName = setLogFileName(LoggerConfig.RECEIVERLOGFILENAME);

            try
            {
                LoggingQueueReceiver = new iQueueHandler<string>();
                syncLoggingReceiver = new object();
                stopLoggingReceiver = false;

                ReceiverFile = new StreamWriter(logFileName, true);
                ReceiverFile.AutoFlush = true;
                thLogReceiver = new Thread(LogReceiver)
                {
                    Priority = ThreadPriority.Normal
                };
                thLogReceiver.Start();
                isSet = true;
            }
            catch (Exception ex)
            {
                CommonMethods.LogToEventViewer(ex, AppName);
            }

            return isSet;

        }

        private bool setPTLogger()
        {
            bool isSet = false;

            string logFileName = setLogFileName(LoggerConfig.PTLOGFILENAME);

            try
            {
                LoggingQueuePT = new iQueueHandler<string>();
                syncLoggingPT = new object();
                stopLoggingPT = false;

                // Unlike the other loggers, this file opens with OpenOrCreate and ReadWrite
                // sharing, so other processes may open the file while it is in use. Writing starts
                // at the end of an existing file, so a restart on the same day continues it.
                FileStream fsPT = new FileStream(logFileName, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite);
                fsPT.Seek(0, SeekOrigin.End);

                PTInfoFile = new StreamWriter(fsPT);
                PTInfoFile.AutoFlush = true;
                thLogPT = new Thread(LogPT);
                thLogPT.Priority = ThreadPriority.Normal;
                thLogPT.Start();
                isSet = true;
            }
            catch (Exception ex)
            {
                CommonMethods.LogToEventViewer(ex, AppName);
            }

            return isSet;

        }

        private bool setBroadcastLogger()
        {
            bool isSet = false;
            // There are two files. The configured name plus "_General" holds text entries, and the
            // plain configured name holds base64 entries. Each file has its own worker, but the
            // two share one lock and one stop flag.
            string generalLogFileName = LoggerConfig.BROADCASTLOGFILENAME + "_General";
            string logFileName = setLogFileName(generalLogFileName);

            try
            {
                LoggingQueueBroadcast = new iQueueHandler<byte[]>();
                LoggingQueueBroadcastGeneral = new iQueueHandler<object>();
                syncLoggingBroadcast = new object();
                stopLoggingBroadcast = false;

                BroadcastFile = new StreamWriter(logFileName, true);
                this.BroadcastFileStream = new StreamWriter(setLogFileName(LoggerConfig.BROADCASTLOGFILENAME), true);
                this.BroadcastFile.AutoFlush = true;
                this.BroadcastFileStream.AutoFlush = true;
                this.thLogBroadcast = new System.Threading.Thread(new System.Threading.ThreadStart(LogBroadcast));
                this.thLogBroadcast.Priority = System.Threading.ThreadPriority.Normal;

                this.thLogBroadcast.Start();

                this.thLogBroadcastGeneral = new System.Threading.Thread(new System.Threading.ThreadStart(LogBroadcastGeneral));
                this.thLogBroadcastGeneral.Priority = System.Threading.ThreadPriority.Normal;
                this.thLogBroadcastGeneral.Start();

                isSet = true;
            }
            catch (Exception ex)
            {
                CommonMethods.LogToEventViewer(ex, AppName);
            }

            return isSet;
        }

        private bool setQueryLogger()
        {
            bool isSet = false;
            // This mirrors setBroadcastLogger. QueryFile receives JSON entries and QueryFileStream
            // receives base64 entries, each from its own worker.
            string generalLogFileName = LoggerConfig.QUERYLOGFILENAME + "_General";
            string queryLogFileName = setLogFileName(generalLogFileName);

            try
            {
                LoggingQueueQuery = new iQueueHandler<byte[]>();
                LoggingQueueQueryGeneral = new iQueueHandler<object>();
                syncLoggingQuery = new object();
                stopLoggingQuery = false;

                QueryFile = new StreamWriter(queryLogFileName, true);

                this.QueryFileStream = new StreamWriter(setLogFileName(LoggerConfig.QUERYLOGFILENAME), true);
                this.QueryFile.AutoFlush = true;
                this.QueryFileStream.AutoFlush = true;
                this.thLogQuery = new System.Threading.Thread(new System.Threading.ThreadStart(LogQuery));
                this.thLogQuery.Priority = System.Threading.ThreadPriority.Normal;

                this.thLogQuery.Start();

                this.thLogQueryGeneral = new System.Threading.Thread(new System.Threading.ThreadStart(LogQueryGeneral));
                this.thLogQueryGeneral.Priority = System.Threading.ThreadPriority.Normal;

                this.thLogQueryGeneral.Start();

                isSet = true;
            }
            catch (Exception ex)
            {
                CommonMethods.LogToEventViewer(ex, AppName);
            }

            return isSet;
        }
        #endregion Setting Loggers
    }
}
