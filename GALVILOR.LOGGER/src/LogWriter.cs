/*
 * Builds the logger from its configuration and keeps it running from one day to the next. The
 * constructor reads LOGGERMODE and, for each enabled category, calls a set*Logger method that
 * opens a queue, a file and a worker thread. It then schedules a static timer for the next local
 * midnight. At midnight, dateChangeHandler stops every running worker, closes its file and starts
 * the same LogWriter again, so callers that hold it write on into files named with the new date. Each worker drains its queue through the matching write method, then waits on the queue,
 * and loops only while its stop flag is false.
 */
using System;
using System.IO;
using GALVILOR.COMMON;
using GALVILOR.COMMON.Configuration;
using System.Threading;
using System.Text;
using System.Linq;
using System.Runtime.Serialization.Json;
using Newtonsoft.Json.Linq;
using System.Runtime.CompilerServices;

namespace GALVILOR.LOGGER
{
    public partial class LogWriter
    {
        #region Constructor
        /// <summary>
        ///  Constructor of class where log file and stream is initialized
        /// </summary>
        /// <param name="appName">Name of the application used in log file names</param>
        /// <param name="config">Logger configuration</param>
        /// <param name="isLoggerStarted">output boolean parameter indicating status of log file initialization</param>
        LogWriter(string appName, IConfig config, out bool isLoggerStarted)
        {
            startLoggers(appName, config, out isLoggerStarted);
        }

        /// <summary>
        /// Opens the loggers of the configured mode and schedules the midnight restart.
        /// </summary>
        private void startLoggers(string appName, IConfig config, out bool isLoggerStarted)
        {
            // This flag stays false when config is null, when anything throws, and when the first
            // logger fails in DEBUG mode. Every way out of the constructor copies it into the
            // static isLoggerInstanceStarted.
            isLoggerStarted = false;

            try
            {
                AppName = appName;

                if (config != null)
                {
                    // A config of another type throws InvalidCastException here. The catch below
                    // takes it, so the instance reports not started and no midnight timer is
                    // scheduled.
                    LoggerConfig = (ConfigLogger)config;

                    // setLogFileName joins LOGPATH directly to the file name, so LOGPATH must end
                    // with a path separator.
                    CheckForFilePath(LoggerConfig.LOGPATH);

                    isLogEncrypted = LoggerConfig.ISLOGENCRYPTED;

                    // Only DEBUG checks the result of each set*Logger call, and only DEBUG can
                    // open the interactive, broadcast, query, sender, receiver and performance
                    // loggers. The other modes ignore failures and still report started after the
                    // switch.
                    switch (LoggerConfig.LOGGERMODE)
                    {
                        // NOLOGGER opens no queues, so every writeTo* call finds a null queue and
                        // drops its entry, yet the instance still reports started.
                        case Constants.LOGGERMODE.NOLOGGER:
                            break;

                        case Constants.LOGGERMODE.EXCEPTION:
                            if (LoggerConfig.ISEXCEPTIONINFOLOGGED)
                            {
                                setExceptionLogger();
                            }
                            break;
                        case Constants.LOGGERMODE.ERROR:
                            if (LoggerConfig.ISEXCEPTIONINFOLOGGED)
                            {
                                setExceptionLogger();
                            }
                            if (LoggerConfig.ISGENERALINFOLOGGED)
                            {
                                setGeneralLogger();
                            }
                            break;

                        // Loggers open in a fixed order, and the first one that fails returns at
                        // once. Every logger after it stays unopened, and the instance reports not
                        // started. For example, if the general log file cannot be opened, the
                        // exception worker is already running but interactive through performance
                        // are never set up.
                        case Constants.LOGGERMODE.DEBUG:
                            if (LoggerConfig.ISEXCEPTIONINFOLOGGED)
                            {
                                isLoggerStarted = setExceptionLogger();

                                if (!isLoggerStarted)
                                {
                                    isLoggerInstanceStarted = isLoggerStarted;
                                    return;
                                }
                            }
                            if (LoggerConfig.ISGENERALINFOLOGGED)
                            {
                                isLoggerStarted = setGeneralLogger();

                                if (!isLoggerStarted)
                                {
                                    isLoggerInstanceStarted = isLoggerStarted;
                                    return;
                                }
                            }
                            if (LoggerConfig.ISINTERACTIVELOGGED)
                            {
                                isLoggerStarted = setInteractiveLogger();

                                if (!isLoggerStarted)
                                {
                                    isLoggerInstanceStarted = isLoggerStarted;
                                    return;
                                }
                            }

                            if (LoggerConfig.ISBROADCASTLOGGED)
                            {
                                isLoggerStarted = setBroadcastLogger();

                                if (!isLoggerStarted)
                                {
                                    isLoggerInstanceStarted = isLoggerStarted;
                                    return;
                                }
                            }

                            if (LoggerConfig.ISQUERYLOGGED)
                            {
                                isLoggerStarted = setQueryLogger();

                                if (!isLoggerStarted)
                                {
                                    isLoggerInstanceStarted = isLoggerStarted;
                                    return;
                                }
                            }

                            if (LoggerConfig.ISSENDERLOGGED)
                            {
                                isLoggerStarted = setSenderLogger();

                                if (!isLoggerStarted)
                                {
                                    isLoggerInstanceStarted = isLoggerStarted;
                                    return;
                                }
                            }

                            if (LoggerConfig.ISRECEIVERLOGGED)
                            {
                                isLoggerStarted = setReceiverLogger();

                                if (!isLoggerStarted)
                                {
                                    isLoggerInstanceStarted = isLoggerStarted;
                                    return;
                                }
                            }

                            if (LoggerConfig.ISPERFORMANCELOGGED)
                            {
                                isLoggerStarted = setPTLogger();

                                if (!isLoggerStarted)
                                {
                                    isLoggerInstanceStarted = isLoggerStarted;
                                    return;
                                }
                            }
                            break;

                        case Constants.LOGGERMODE.RELEASE:
                            if (LoggerConfig.ISEXCEPTIONINFOLOGGED)
                            {
                                setExceptionLogger();
                            }
                            if (LoggerConfig.ISGENERALINFOLOGGED)
                            {
                                setGeneralLogger();
                            }
                            break;

                        // Any mode value not listed above opens only the exception log.
                        default:
                            if (LoggerConfig.ISEXCEPTIONINFOLOGGED)
                            {
                                setExceptionLogger();
                            }
                            break;
                    }

                    // Every case ends in break and reaches this line, so the flag ends true
                    // whenever a config was supplied and nothing threw.
                    isLoggerStarted = true;
                }
                else
                {
                    // With no config no logger is opened, but the midnight timer below is still
                    // scheduled with the same null config.
                    CommonMethods.LogToEventViewer("Logger config not provided.", AppName);
                }
                // This is the delay to the next local midnight. At 22:30:00 the next midnight is
                // 1.5 hours away, so dur is 5,400,000 ms; after the first tick the timer repeats
                // every day.
                DateTime nextMidnight = DateTime.Today.AddDays(1);
                double dur = (nextMidnight - DateTime.Now).TotalMilliseconds;

                // The timer field is static, so each start disposes the earlier timer before
                // storing a new one. That includes the restart made from inside
                // dateChangeHandler.
                if (dateChangeTimer != null)
                {
                    try
                    {
                        dateChangeTimer.Dispose();
                    }
                    catch
                    {
                    }
                }

                // The state array carries appName and the IConfig, so that the midnight restart
                // runs with the same inputs.
                dateChangeTimer = new System.Threading.Timer(new TimerCallback(dateChangeHandler), new object[] { appName, config }, TimeSpan.FromMilliseconds(dur), TimeSpan.FromDays(1));
            }
            catch (Exception ex)
            {
                isLoggerStarted = false;
                CommonMethods.LogToEventViewer(ex, AppName);
            }
            // A successful run stores true here, and GetInstance reports this static value to
            // later callers.
            isLoggerInstanceStarted = isLoggerStarted;
        }

        /// <summary>
        /// The timer calls this at midnight, on the instance that scheduled the timer. It shuts
        /// down that instance's workers, then starts them again on files named with the new date.
        /// </summary>
        private void dateChangeHandler(object state)
        {
            // Index 0 of the state array is the application name and index 1 is the logger config,
            // as packed in the constructor.
            object[] args = (object[])state;
            string app = args[0].ToString();
            IConfig config = (IConfig)args[1];

            try
            {
                #region Stop existing threads

                // Each worker is shut down in its own try, so a failure on one does not stop the
                // others. Only threads that are Running or in WaitSleepJoin are touched; unstarted
                // or finished threads are left alone.
                try
                {
                    if (thLogExceptions != null)
                    {
                        if (thLogExceptions.ThreadState == ThreadState.Running || thLogExceptions.ThreadState == ThreadState.WaitSleepJoin)
                        {
                            // The stop flag is raised before Set is called on the queue, so the
                            // worker's loop, which rechecks the flag after its Wait call, exits
                            // instead of draining again. The file is then closed, and after a 10
                            // ms pause the thread is aborted.
                            stopLoggingException = true;
                            LoggingQueueException.Set();
                            Exceptionfile.Close();
                            System.Threading.Thread.Sleep(10);
                            thLogExceptions.Abort();
                        }
                    }
                }
                catch
                { }

                try
                {
                    if (thLogBroadcast != null)
                    {
                        if (thLogBroadcast.ThreadState == ThreadState.Running || thLogBroadcast.ThreadState == ThreadState.WaitSleepJoin)
                        {
                            // Both broadcast workers share stopLoggingBroadcast, so this one flag
                            // ends both loops. The next block still signals the general queue and
                            // closes BroadcastFileStream.
                            stopLoggingBroadcast = true;
                            LoggingQueueBroadcast.Set();
                            BroadcastFile.Close();
                            System.Threading.Thread.Sleep(10);
                            thLogBroadcast.Abort();
                        }
                    }
                }
                catch
                { }

                try
                {
                    if (thLogBroadcastGeneral != null)
                    {
                        if (thLogBroadcastGeneral.ThreadState == ThreadState.Running || thLogBroadcastGeneral.ThreadState == ThreadState.WaitSleepJoin)
                        {
                            stopLoggingBroadcast = true;
                            LoggingQueueBroadcastGeneral.Set();
                            BroadcastFileStream.Close();
                            System.Threading.Thread.Sleep(10);
                            thLogBroadcastGeneral.Abort();
                        }
                    }
                }
                catch
                { }

                try
                {
                    if (thLogInfo != null)
                    {
                        if (thLogInfo.ThreadState == ThreadState.Running || thLogInfo.ThreadState == ThreadState.WaitSleepJoin)
                        {
                            stopLoggingGeneral = true;
                            LoggingQueueGeneral.Set();
                            GeneralInfoFile.Close();
                            System.Threading.Thread.Sleep(10);
                            thLogInfo.Abort();
                        }
                    }
                }
                catch
                { }

                try
                {
                    if (thLogInteractive != null)
                    {
                        if (thLogInteractive.ThreadState == ThreadState.Running || thLogInteractive.ThreadState == ThreadState.WaitSleepJoin)
                        {
                            stopLoggingInteractive = true;
                            LoggingQueueInteractive.Set();
                            InteractiveFileStream.Close();
                            System.Threading.Thread.Sleep(10);
                            thLogInteractive.Abort();
                        }
                    }
                }
                catch
                { }

                try
                {
                    if (thLogQuery != null)
                    {
                        if (thLogQuery.ThreadState == ThreadState.Running || thLogQuery.ThreadState == ThreadState.WaitSleepJoin)
                        {
                            stopLoggingQuery = true;
                            LoggingQueueQuery.Set();
                            QueryFileStream.Close();
                            System.Threading.Thread.Sleep(10);
                            thLogQuery.Abort();
                        }
                    }
                }
                catch
                { }

                // Like the broadcast pair, both query workers share stopLoggingQuery. They are
                // stopped in two steps, one per queue and file.
                try
                {
                    if (thLogQueryGeneral != null)
                    {
                        if (thLogQueryGeneral.ThreadState == ThreadState.Running || thLogQueryGeneral.ThreadState == ThreadState.WaitSleepJoin)
                        {
                            stopLoggingQuery = true;
                            LoggingQueueQueryGeneral.Set();
                            QueryFile.Close();
                            System.Threading.Thread.Sleep(10);
                            thLogQueryGeneral.Abort();
                        }
                    }
                }
                catch
                { }

                try
                {
                    if (thLogSender != null)
                    {
                        if (thLogSender.ThreadState == ThreadState.Running || thLogSender.ThreadState == ThreadState.WaitSleepJoin)
                        {
                            stopLoggingSender = true;
                            LoggingQueueSender.Set();
                            SenderFile.Close();
                            System.Threading.Thread.Sleep(10);
                            thLogSender.Abort();
                        }
                    }
                }
                catch
                { }

                try
                {
                    if (thLogReceiver != null)
                    {
                        if (thLogReceiver.ThreadState == ThreadState.Running || thLogReceiver.ThreadState == ThreadState.WaitSleepJoin)
                        {
                            stopLoggingReceiver = true;
                            LoggingQueueReceiver.Set();
                            ReceiverFile.Close();
                            System.Threading.Thread.Sleep(10);
                            thLogReceiver.Abort();
                        }
                    }
                }
                catch
                { }

                try
                {
                    if (thLogPT != null)
                    {
                        if (thLogPT.ThreadState == ThreadState.Running || thLogPT.ThreadState == ThreadState.WaitSleepJoin)
                        {
                            stopLoggingPT = true;
                            LoggingQueuePT.Set();
                            PTInfoFile.Close();
                            System.Threading.Thread.Sleep(10);
                            thLogPT.Abort();
                        }
                    }
                }
                catch
                { }

                // The restart opens files with today's date, reschedules the static timer and
                // updates isLoggerInstanceStarted; the instance itself stays the same.
                bool isStarted;
                startLoggers(app, config, out isStarted);
                #endregion
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// The name is built as LOGPATH + AppName + "_" + component + "_" + date + ".log". The
        /// ddMMMyyyy date uses the current culture's short month name, so each component gets one
        /// file per day, and reopening on the same day targets the same file.
        /// </summary>
        private string setLogFileName(string componentName)
        {
            return (this.LoggerConfig.LOGPATH + AppName + "_" + componentName + "_" + DateTime.Now.ToString("ddMMMyyyy") + ".log");
        }

        /// <summary>
        /// Serializes an object to a JSON string
        /// </summary>
        /// <param name="_data">Object to be serialized</param>
        /// <returns>JSON string of the object</returns>
        private string toJson(object _data)
        {
            string retVal = string.Empty;

            // The serializer is built for the runtime type of _data, so that type must follow data
            // contract rules, and a null _data throws at GetType. The bytes are decoded as UTF-8.
            DataContractJsonSerializer js = new DataContractJsonSerializer(_data.GetType());
            MemoryStream msObj = new MemoryStream();
            js.WriteObject(msObj, _data);
            retVal = Encoding.UTF8.GetString(msObj.ToArray());

            return retVal;
        }

        private string toNewtonJson(object _data)
        {
            // JObject.FromObject throws for values that serialize to something other than a JSON
            // object, such as arrays or plain strings. writeQuery catches that and reports it
            // instead of writing the entry.
            return JObject.FromObject(_data).ToString();
        }

        /// <summary>
        /// Failures are only reported, so a folder that could not be created shows up later as a
        /// failure to open a log file.
        /// </summary>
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
        #endregion Constructor

        #region Threads

        /// <summary>
        /// The worker empties the queue one entry at a time through writeException, then calls Wait
        /// and checks its stop flag again.
        /// </summary>
        private void LogExceptions()
        {
            while (!stopLoggingException)
            {
                while (LoggingQueueException.Count > 0)
                {
                    writeException(LoggingQueueException.Dequeue());
                }

                LoggingQueueException.Wait();
            }
        }

        private void LogInteractive()
        {
            while (!stopLoggingInteractive)
            {
                while (LoggingQueueInteractive.Count > 0)
                {
                    writeInteractive(LoggingQueueInteractive.Dequeue());
                }

                LoggingQueueInteractive.Wait();
            }
        }

        /// <summary>
        /// Elements of LoggingQueueBroadcast are byte[], so the byte[] overload of writeBroadcast
        /// is chosen. It writes base64 lines to BroadcastFileStream.
        /// </summary>
        private void LogBroadcast()
        {
            while (!stopLoggingBroadcast)
            {
                while (LoggingQueueBroadcast.Count > 0)
                {
                    writeBroadcast(LoggingQueueBroadcast.Dequeue());
                }

                LoggingQueueBroadcast.Wait();
            }
        }

        /// <summary>
        /// Elements here are object, so the object overload is chosen and entries are written as
        /// text to BroadcastFile. This loop ends on the same flag as LogBroadcast.
        /// </summary>
        private void LogBroadcastGeneral()
        {
            while (!stopLoggingBroadcast)
            {
                while (LoggingQueueBroadcastGeneral.Count > 0)
                {
                    writeBroadcast(LoggingQueueBroadcastGeneral.Dequeue());
                }

                LoggingQueueBroadcastGeneral.Wait();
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

        private void LogSender()
        {
            while (!stopLoggingSender)
            {
                while (LoggingQueueSender.Count > 0)
                {
                    writeSender(LoggingQueueSender.Dequeue());
                }

                LoggingQueueSender.Wait();
            }
        }

        private void LogReceiver()
        {
            while (!stopLoggingReceiver)
            {
                while (LoggingQueueReceiver.Count > 0)
                {
                    writeReceiver(LoggingQueueReceiver.Dequeue());
                }

                LoggingQueueReceiver.Wait();
            }
        }

        /// <summary>
        /// stopLoggingPT starts true, so this loop ends at once unless setPTLogger clears the flag
        /// before starting the thread; the same holds for the other loops.
        /// </summary>
        private void LogPT()
        {
            while (!stopLoggingPT)
            {
                while (LoggingQueuePT.Count > 0)
                {
                    writePT(LoggingQueuePT.Dequeue());
                }

                LoggingQueuePT.Wait();
            }
        }

        /// <summary>
        /// Object entries take the writeQuery overload that writes JSON to QueryFile.
        /// </summary>
        private void LogQueryGeneral()
        {
            while (!stopLoggingQuery)
            {
                while (LoggingQueueQueryGeneral.Count > 0)
                {
                    writeQuery(LoggingQueueQueryGeneral.Dequeue());
                }

                LoggingQueueQueryGeneral.Wait();
            }
        }

        /// <summary>
        /// byte[] entries take the overload that writes base64 lines to QueryFileStream. Both query
        /// loops end on stopLoggingQuery.
        /// </summary>
        private void LogQuery()
        {
            while (!stopLoggingQuery)
            {
                while (LoggingQueueQuery.Count > 0)
                {
                    writeQuery(LoggingQueueQuery.Dequeue());
                }

                LoggingQueueQuery.Wait();
            }
        }
        #endregion Threads
    }
}
