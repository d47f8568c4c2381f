/*
 * These are the public entry points callers use to log, plus a separate CSV logger for performance
 * timings. Each writeTo* method stamps its entry with the current time on the caller's thread. It
 * then checks that LoggerConfig is present, that the category is enabled and that its queue
 * exists, and only then enqueues; otherwise the entry is dropped silently. The worker threads
 * started in the set*Logger methods drain these queues. PerformanceLogs repeats the same queue,
 * lock and worker pattern on its own fields and writes one CSV file per path and direction.
 */
using GALVILOR.COMMON;
using GALVILOR.COMMON.Configuration;
using System;
using System.IO;
using System.Text;

namespace GALVILOR.LOGGER
{
    public partial class LogWriter
    {
        #region "Delegates"
        /// <summary>
        /// Every exception is first written to the general log as its message at ERROR level, then
        /// queued in full for the exception log. A null ex throws at ex.Message before anything is
        /// queued.
        /// </summary>
        public void writeToExceptionLog(Exception ex, [System.Runtime.CompilerServices.CallerMemberName] string memberName = "")
        {
            writeToGeneralLog(ex.Message, memberName, Constants.INFOLOGGINGLEVEL.ERROR);

            if (LoggerConfig != null && LoggerConfig.ISEXCEPTIONINFOLOGGED)
            {
                if (LoggingQueueException != null)
                {
                    LoggingQueueException.Enqueue(ex);
                }
            }
        }

        public void writeToInteractiveLog(string data)
        {
            // The timestamp is added at enqueue time, so it records when the call was made rather
            // than when the worker wrote the line.
            data = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.ffffff") + " : " + data;

            if (LoggerConfig != null && LoggerConfig.ISINTERACTIVELOGGED)
            {
                if (LoggingQueueInteractive != null)
                {
                    LoggingQueueInteractive.Enqueue(data);
                }
            }
        }

        public void writeToInteractiveLog(byte[] data)
        {
            try
            {
                string strData = "";

                // The bytes are decoded as ASCII, so any byte above 127 shows up as '?'. A null
                // array throws here, and the catch below drops the entry.
                strData = Encoding.ASCII.GetString(data);
                strData = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.ffffff") + " : " + strData;

                if (LoggerConfig != null && LoggerConfig.ISINTERACTIVELOGGED)
                {
                    if (LoggingQueueInteractive != null)
                    {
                        LoggingQueueInteractive.Enqueue(strData);
                    }
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Raw bytes go to their own queue. The worker stores them base64-encoded, after a
        /// timestamp, in the BROADCASTLOGFILENAME file.
        /// </summary>
        public void writeToBroadcastLog(byte[] data)
        {
            if (LoggerConfig != null && LoggerConfig.ISBROADCASTLOGGED)
            {
                if (LoggingQueueBroadcast != null)
                {
                    LoggingQueueBroadcast.Enqueue(data);
                }
            }
        }

        /// <summary>
        /// The overload is chosen by the argument's static type. A byte[] held in an object
        /// variable lands here and is written as its ToString text into the _General file.
        /// </summary>
        public void writeToBroadcastLog(object data)
        {
            if (LoggerConfig != null && LoggerConfig.ISBROADCASTLOGGED)
            {
                if (LoggingQueueBroadcastGeneral != null)
                {
                    LoggingQueueBroadcastGeneral.Enqueue(data);
                }
            }
        }

        /// <summary>
        /// An entry is queued only when the enum value of loggingLevel is at or below the
        /// configured INFOLOGGINGLEVEL. ERROR is both the default and the level writeToExceptionLog
        /// passes. The compiler fills memberName with the name of the calling member.
        /// </summary>
        public void writeToGeneralLog(string str, [System.Runtime.CompilerServices.CallerMemberName] string memberName = "", Constants.INFOLOGGINGLEVEL loggingLevel = Constants.INFOLOGGINGLEVEL.ERROR)
        {
            str = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.ffffff") + Environment.NewLine + str + ", From : " + memberName;

            if (LoggerConfig != null && LoggerConfig.ISGENERALINFOLOGGED && LoggingQueueGeneral != null)
            {
                if (loggingLevel <= LoggerConfig.INFOLOGGINGLEVEL)
                {
                    LoggingQueueGeneral.Enqueue(str);
                }
             }
        }

        /// <summary>
        /// Performance entries use a dd-MMM-yyyy HH.mm.ss.ffffff stamp, and writePT writes them
        /// between separator lines.
        /// </summary>
        public void writeToPTLog(string str, [System.Runtime.CompilerServices.CallerMemberName] string memberName = "")
        {
            str = DateTime.Now.ToString("dd-MMM-yyyy HH.mm.ss.ffffff") + " : " + str + ", From : " + memberName;

            if (LoggerConfig != null && LoggerConfig.ISPERFORMANCELOGGED)
            {
                if (LoggingQueuePT != null)
                {
                    LoggingQueuePT.Enqueue(str);
                }
            }
        }

        /// <summary>
        /// Sender and receiver entries use the general-log layout: timestamp, newline, text, then
        /// the calling member.
        /// </summary>
        public void writeToSenderLog(string str, [System.Runtime.CompilerServices.CallerMemberName] string memberName = "")
        {
            str = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.ffffff") + Environment.NewLine + str + ", From : " + memberName;

            if (LoggerConfig != null && LoggerConfig.ISSENDERLOGGED)
            {
                if (LoggingQueueSender != null)
                {
                    LoggingQueueSender.Enqueue(str);
                }
            }
        }

        public void writeToReceiverLog(string str, [System.Runtime.CompilerServices.CallerMemberName] string memberName = "")
        {
            str = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.ffffff") + Environment.NewLine + str + ", From : " + memberName;

            if (LoggerConfig != null && LoggerConfig.ISRECEIVERLOGGED)
            {
                if (LoggingQueueReceiver != null)
                {
                    LoggingQueueReceiver.Enqueue(str);
                }
            }
        }

        /// <summary>
        /// byte[] query entries end up base64-encoded in the QUERYLOGFILENAME file. The object
        /// overload below serializes its entries to JSON in the _General file.
        /// </summary>
        public void writeToQueryLog(byte[] data)
        {
            if (LoggerConfig != null && LoggerConfig.ISQUERYLOGGED)
            {
                if (LoggingQueueQuery != null)
                {
                    LoggingQueueQuery.Enqueue(data);
                }
            }
        }

        public void writeToQueryLog(object data)
        {
            if (LoggerConfig != null && LoggerConfig.ISQUERYLOGGED)
            {
                if (LoggingQueueQueryGeneral != null)
                {
                    LoggingQueueQueryGeneral.Enqueue(data);
                }
            }
        }
        #endregion

        #region "PerformanceLogger"
        /// <summary>
        /// This logger is kept apart from the LogWriter singleton. Each instance owns one queue,
        /// one lock object, one writer and one worker thread, and writes to a CSV file chosen by
        /// path and direction.
        /// </summary>
        public class PerformanceLogs
        {
            iQueueHandler<string> LoggingQueueGeneral;
            object syncLoggingGeneral;
            StreamWriter GeneralInfoFile;

            /// <summary>
            /// The flag starts true, so LogInfo ends at once unless setGeneralLogger clears it
            /// before starting the thread.
            /// </summary>
            bool stopLoggingGeneral = true;
            ConfigLogger LoggerConfig;
            string AppName = string.Empty;
            System.Threading.Thread thLogInfo;


            /// <summary>
            /// The constructor reads the APPLOGDATA section and opens the CSV writer only when
            /// ISPERFORMANCELOGGED is set. Otherwise the queue stays null and writeToLog drops
            /// every entry.
            /// </summary>
            public PerformanceLogs(string appName,  bool isForwardPath, bool isAppIn , ConfigManager config, out bool isLoggerStarted)
            {
                isLoggerStarted = false;

                try
                {
                    AppName = appName;

                    if (config != null)
                    {
                        LoggerConfig = (ConfigLogger)config.GetConfig("APPLOGDATA");


                        if (LoggerConfig.ISPERFORMANCELOGGED )
                        {
                            CheckForFilePath(LoggerConfig.LOGPATH);
                            isLoggerStarted = setGeneralLogger(appName, isForwardPath, isAppIn);
                        }
                    }
                }
                catch (Exception ex)
                {
                    isLoggerStarted = false;
                    CommonMethods.LogToEventViewer(ex, AppName);
                }
            }
            private void LogInfo()
            {
                while (!stopLoggingGeneral)
                {
                    while (LoggingQueueGeneral.Count > 0)
                    {
                        writeInfo(LoggingQueueGeneral.Dequeue());
                    }

                    LoggingQueueGeneral.Wait();
                }
            }

            /// <summary>
            /// Each CSV row is the long date, the time in HH.mm.ss.ffffff, then the text built by
            /// writeToLog, whose first field is its millisecond count.
            /// </summary>
            private void writeInfo(string str)
            {
                bool lockIsTaken = false;
                // The lock object is copied to a local, so Enter and Exit work on the same
                // reference.
                object lockObject = syncLoggingGeneral;
                try
                {
                    System.Threading.Monitor.Enter(lockObject, ref lockIsTaken);
                    GeneralInfoFile.WriteLine(DateTime.Now.ToLongDateString() + "," + DateTime.Now.ToString("HH.mm.ss.ffffff") + " , " + str);
                }
                catch (Exception ex)
                {
                    CommonMethods.LogToEventViewer(ex, AppName);
                }
                finally
                {
                    if (lockIsTaken)
                    {
                        System.Threading.Monitor.Exit(lockObject);
                    }
                }
            }

            private bool setGeneralLogger(string appName, bool isForwardPath , bool isAppIn)
            {
                bool isSet = false;

                try
                {
                    string pathName = string.Empty;
                    string directionName = string.Empty;

                    // The two flags pick the file suffix. isForwardPath true and isAppIn false
                    // give FORWARDPATH_OUT, so the file becomes LOGPATH + ddMMyyyy + "_" + appName
                    // + "_FORWARDPATH_OUT.csv".
                    if (isForwardPath)
                    {
                        pathName = "FORWARDPATH";
                    }
                    else
                    {
                        pathName = "REVERSEPATH";
                    }
                    if (isAppIn)
                    {
                        directionName = "IN";
                    }
                    else
                    {
                        directionName = "OUT";
                    }


                    LoggingQueueGeneral = new iQueueHandler<string>();
                    syncLoggingGeneral = new object();
                    // The stop flag is cleared before the thread starts, so the worker's loop
                    // condition holds on its first check. The date in the file name is fixed here,
                    // when the writer is opened, and the writer appends to an existing file.
                    stopLoggingGeneral = false;
                    GeneralInfoFile = new StreamWriter(setLogFileName(pathName + "_" + directionName), true);

                    GeneralInfoFile.AutoFlush = true;
                    thLogInfo = new System.Threading.Thread(new System.Threading.ThreadStart(LogInfo));
                    thLogInfo.Priority = System.Threading.ThreadPriority.Normal;
                    // The thread name carries the path but not the direction.
                    thLogInfo.Name = appName + "_"+ pathName+"_Thread";
                    thLogInfo.Start();
                    isSet = true;
                }
                catch (Exception ex)
                {
                    CommonMethods.LogToEventViewer(ex, AppName);
                }

                return isSet;
            }

            private void CheckForFilePath(string path)
            {
                try
                {
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                }
                catch (Exception ex)
                {
                    CommonMethods.LogToEventViewer(ex, AppName);
                }
            }
            private string setLogFileName(string componentName)
            {
                // Unlike the .log names in LogWriter, the date comes first and uses the numeric
                // ddMMyyyy pattern.
                return (LoggerConfig.LOGPATH + DateTime.Now.ToString("ddMMyyyy") + "_" + AppName + "_" + componentName + ".csv");
            }

            public void writeToLog(string str,
                                    [System.Runtime.CompilerServices.CallerMemberName] string memberName = "")
            {
                if (LoggerConfig != null && LoggerConfig.ISPERFORMANCELOGGED)
                {
                    if (LoggingQueueGeneral != null)
                    {
                       // This prefixes the milliseconds between now and 1970-01-01 converted to
                       // local time, giving each row a numeric first column.
                       str = (DateTime.Now - new DateTime(1970, 1, 1).ToLocalTime()).TotalMilliseconds + "," + str +", From : " + memberName;
                       LoggingQueueGeneral.Enqueue(str);
                    }
                }
            }
        }
        #endregion

    }
}
