/*
 * This part holds the per-category state of LogWriter and the methods that turn a dequeued entry
 * into file output. Each category has a queue filled by the writeTo* methods, a lock object, a
 * worker thread and a stop flag. The workers call the write methods here. Each one takes its
 * category's lock, formats the entry, optionally passes it through TripleDES.Encrypt, and writes
 * it with the StreamWriter opened in set*Logger. A failure while writing is reported through
 * CommonMethods.LogToEventViewer and that entry is lost, but the worker loop keeps running.
 */
using GALVILOR.COMMON;
using System;
using System.Linq;
using System.Text;
using System.Threading;

namespace GALVILOR.LOGGER
{
    public partial class LogWriter
    {
        #region Private Variables

        /// <summary>
        /// The queue's element type decides which overload a worker calls: byte[] for the base64
        /// files, object for the _General files.
        /// </summary>
        private iQueueHandler<Exception> LoggingQueueException;
        private iQueueHandler<string> LoggingQueueInteractive;
        private iQueueHandler<string> LoggingQueueGeneral;
        private iQueueHandler<string> LoggingQueuePT;
        private iQueueHandler<string> LoggingQueueSender;
        private iQueueHandler<string> LoggingQueueReceiver;
        private iQueueHandler<byte[]> LoggingQueueQuery;
        private iQueueHandler<byte[]> LoggingQueueBroadcast;
        private iQueueHandler<object> LoggingQueueBroadcastGeneral;
        private iQueueHandler<object> LoggingQueueQueryGeneral;

        /// <summary>
        /// Lock objects are created together with their queues in set*Logger. The broadcast pair
        /// shares one object and the query pair shares another, so each pair's two workers never
        /// write at the same time, even though they write to different files.
        /// </summary>
        private object syncLoggingException;
        private object syncLoggingInteractive;
        private object syncLoggingGeneral;
        private object syncLoggingPT;
        private object syncLoggingSender;
        private object syncLoggingReceiver;
        private object syncLoggingQuery;
        private object syncLoggingBroadcast;

        private Thread thLogInteractive;
        private Thread thLogExceptions;
        private Thread thLogInfo;
        private Thread thLogPT;
        private Thread thLogSender;
        private Thread thLogReceiver;
        private Thread thLogQuery;
        private Thread thLogQueryGeneral;
        private Thread thLogBroadcast;
        private Thread thLogBroadcastGeneral;

        /// <summary>
        /// Every flag except the exception one starts true. Each set*Logger clears its flag before
        /// starting the worker, and dateChangeHandler raises it to end the loop.
        /// stopLoggingBroadcast and stopLoggingQuery each control two workers.
        /// </summary>
        private bool stopLoggingException;
        private bool stopLoggingInteractive = true;
        private bool stopLoggingGeneral = true;
        private bool stopLoggingPT = true;
        private bool stopLoggingSender = true;
        private bool stopLoggingReceiver = true;
        private bool stopLoggingQuery = true;
        private bool stopLoggingBroadcast = true;

        /// <summary>
        /// The field is static, so all LogWriter instances share one midnight timer. The
        /// constructor disposes the old timer before storing a new one.
        /// </summary>
        private static System.Threading.Timer dateChangeTimer;

        /// <summary>
        /// The constructor copies this from ISLOGENCRYPTED. Performance entries and JSON query
        /// entries are written without encryption whatever its value.
        /// </summary>
        private bool isLogEncrypted;
        #endregion Private Variables
        #region methods

        /// <summary>
        /// One exception block holds a blank line, the timestamp, stack trace, source, target
        /// method, message and, when present, the inner exception's full text, then another blank
        /// line. With encryption on, the whole block is encrypted and written with a single
        /// WriteLine.
        /// </summary>
        private void writeException(Exception ex)
        {
            bool lockIsTaken = false;
            try
            {
                // Enter sets lockIsTaken only once the lock is held, so finally exits only a lock
                // that was taken. A null lock object throws here, and the catch reports it.
                System.Threading.Monitor.Enter(this.syncLoggingException, ref lockIsTaken);
                StringBuilder strLog = new StringBuilder();
                strLog.AppendLine();
                strLog.AppendLine(DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToString("HH.mm.ss.ffffff"));
                strLog.AppendLine("StackTrace       : " + ex.StackTrace);
                strLog.AppendLine("Source           : " + ex.Source);
                strLog.AppendLine("In Method        : " + ex.TargetSite);
                strLog.AppendLine("Message          : " + ex.Message);
                if (ex.InnerException != null)
                {
                    strLog.AppendLine("InnerException   : " + ex.InnerException);
                }
                strLog.AppendLine();

                if (this.isLogEncrypted)
                {
                    this.Exceptionfile.WriteLine(TripleDES.Encrypt(strLog.ToString(), true));
                }
                else
                {
                    this.Exceptionfile.WriteLine(strLog.ToString());
                }
            }
            catch (Exception ex1)
            {
                CommonMethods.LogToEventViewer(ex1, AppName);
            }
            finally
            {
                if (lockIsTaken)
                {
                    System.Threading.Monitor.Exit(this.syncLoggingException);
                }
            }
        }

        /// <summary>
        /// The entry arrives already formatted by writeToGeneralLog, with timestamp and caller, and
        /// is only wrapped in blank lines here.
        /// </summary>
        private void writeInfo(string str)

        {
            bool lockIsTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this.syncLoggingGeneral, ref lockIsTaken);

                StringBuilder strInfo = new StringBuilder();
                strInfo.AppendLine();
                strInfo.AppendLine(str);
                strInfo.AppendLine();

                if (this.isLogEncrypted)
                {
                    this.GeneralInfoFile.WriteLine(TripleDES.Encrypt(strInfo.ToString(), true));
                }
                else
                {
                    this.GeneralInfoFile.WriteLine(strInfo.ToString());
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogToEventViewer(ex, AppName);
            }
            finally
            {
                if (lockIsTaken)
                {
                    System.Threading.Monitor.Exit(this.syncLoggingGeneral);
                }
            }
        }

        /// <summary>
        /// This uses the same layout as writeInfo, written to SenderFile under the sender lock.
        /// </summary>
        private void writeSender(string str)
        {
            bool lockIsTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this.syncLoggingSender, ref lockIsTaken);

                StringBuilder strInfo = new StringBuilder();
                strInfo.AppendLine();
                strInfo.AppendLine(str);
                strInfo.AppendLine();

                if (this.isLogEncrypted)
                {
                    this.SenderFile.WriteLine(TripleDES.Encrypt(strInfo.ToString(), true));
                }
                else
                {
                    this.SenderFile.WriteLine(strInfo.ToString());
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogToEventViewer(ex, AppName);
            }
            finally
            {
                if (lockIsTaken)
                {
                    System.Threading.Monitor.Exit(this.syncLoggingSender);
                }
            }
        }

        /// <summary>
        /// This uses the same layout again, for ReceiverFile.
        /// </summary>
        private void writeReceiver(string str)

        {
            bool lockIsTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this.syncLoggingReceiver, ref lockIsTaken);

                StringBuilder strInfo = new StringBuilder();
                strInfo.AppendLine();
                strInfo.AppendLine(str);
                strInfo.AppendLine();

                if (this.isLogEncrypted)
                {
                    this.ReceiverFile.WriteLine(TripleDES.Encrypt(strInfo.ToString(), true));
                }
                else
                {
                    this.ReceiverFile.WriteLine(strInfo.ToString());
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogToEventViewer(ex, AppName);
            }
            finally
            {
                if (lockIsTaken)
                {
                    System.Threading.Monitor.Exit(this.syncLoggingReceiver);
                }
            }
        }

        /// <summary>
        /// The entry is written between separator lines, always as plain text.
        /// </summary>
        private void writePT(string str)

        {
            bool lockIsTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this.syncLoggingPT, ref lockIsTaken);

                this.PTInfoFile.WriteLine("=======================================================================================");
                this.PTInfoFile.WriteLine(str);
                this.PTInfoFile.WriteLine("=======================================================================================");
            }
            catch (Exception ex)
            {
                CommonMethods.LogToEventViewer(ex, AppName);
            }
            finally
            {
                if (lockIsTaken)
                {
                    System.Threading.Monitor.Exit(this.syncLoggingPT);
                }
            }
        }

        /// <summary>
        /// Interactive entries already carry their timestamp from writeToInteractiveLog.
        /// </summary>
        private void writeInteractive(string data)
        {
            bool lockIsTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this.syncLoggingInteractive, ref lockIsTaken);

                StringBuilder strLog = new StringBuilder();
                strLog.AppendLine();
                strLog.AppendLine(data);
                strLog.AppendLine();

                if (this.isLogEncrypted)
                {
                    this.InteractiveFileStream.WriteLine(TripleDES.Encrypt(strLog.ToString(), true));
                }
                else
                {
                    this.InteractiveFileStream.WriteLine(strLog.ToString());
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogToEventViewer(ex, AppName);
            }
            finally
            {
                if (lockIsTaken)
                {
                    System.Threading.Monitor.Exit(this.syncLoggingInteractive);
                }
            }
        }

        /// <summary>
        /// Each text entry becomes one line of long date, time and data.ToString(), and the
        /// encrypted branch encrypts that same line. A null data throws at ToString and is
        /// reported.
        /// </summary>
        private void writeBroadcast(object data)
        {
            bool lockIsTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this.syncLoggingBroadcast, ref lockIsTaken);


                StringBuilder strLog = new StringBuilder();
                strLog.AppendLine();
                strLog.AppendLine(data.ToString());
                strLog.AppendLine();

                if (this.isLogEncrypted)
                {
                    this.BroadcastFile.WriteLine(TripleDES.Encrypt(DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToString("HH.mm.ss.ffffff") + " : " + data.ToString(), true));
                }
                else
                {
                    this.BroadcastFile.WriteLine(DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToString("HH.mm.ss.ffffff") + " : " + data.ToString());
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogToEventViewer(ex, AppName);
            }
            finally
            {
                if (lockIsTaken)
                {
                    System.Threading.Monitor.Exit(this.syncLoggingBroadcast);
                }
            }
        }

        private void writeBroadcast(byte[] data)
        {
            bool lockIsTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this.syncLoggingBroadcast, ref lockIsTaken);

                // The timestamp is always 26 ASCII characters. It is prepended to the bytes, and
                // the whole is written as one base64 line, so a reader decodes the line and splits
                // off the first 26 bytes.
                string strTime = DateTime.Now.ToString("dd-MM-yyyy HH.mm.ss.ffffff");
                byte[] byTime = Encoding.ASCII.GetBytes(strTime);
                string base64Line = returnByteString(byTime, data);

                if (this.isLogEncrypted)
                {
                    this.BroadcastFileStream.WriteLine(TripleDES.Encrypt(base64Line, true));
                }
                else
                {
                    this.BroadcastFileStream.WriteLine(base64Line);
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogToEventViewer(ex, AppName);
            }
            finally
            {
                if (lockIsTaken)
                {
                    System.Threading.Monitor.Exit(this.syncLoggingBroadcast);
                }
            }
        }

        private void writeQuery(object data)
        {
            bool lockIsTaken = false;

            try
            {
                System.Threading.Monitor.Enter(this.syncLoggingQuery, ref lockIsTaken);

                this.QueryFile.WriteLine("=======================================================================================");
                // Objects that do not serialize to a JSON object throw inside toNewtonJson. The
                // catch reports them, and only the first separator line is written.
                this.QueryFile.WriteLine(DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToString("HH.mm.ss.ffffff") + " : " + toNewtonJson(data));
                this.QueryFile.WriteLine("=======================================================================================");
            }
            catch (Exception ex)
            {
                CommonMethods.LogToEventViewer(ex, AppName);
            }
            finally
            {
                if (lockIsTaken)
                {
                    System.Threading.Monitor.Exit(this.syncLoggingQuery);
                }
            }
        }

        /// <summary>
        /// This uses the same base64 layout as writeBroadcast(byte[]), written to QueryFileStream
        /// under the query lock.
        /// </summary>
        private void writeQuery(byte[] data)
        {
            bool lockIsTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this.syncLoggingQuery, ref lockIsTaken);

                string strTime = DateTime.Now.ToString("dd-MM-yyyy HH.mm.ss.ffffff");
                byte[] byTime = Encoding.ASCII.GetBytes(strTime);
                string base64Line = returnByteString(byTime, data);

                if (this.isLogEncrypted)
                {
                    this.QueryFileStream.WriteLine(TripleDES.Encrypt(base64Line, true));
                }
                else
                {
                    this.QueryFileStream.WriteLine(base64Line);
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogToEventViewer(ex, AppName);
            }
            finally
            {
                if (lockIsTaken)
                {
                    System.Threading.Monitor.Exit(this.syncLoggingQuery);
                }
            }
        }

        private string returnByteString(byte[] byTime, byte[] data)
        {
            string strData = string.Empty;

            try
            {
                // For example, 26 timestamp bytes plus 10 data bytes make 36 bytes, which base64
                // turns into 48 characters with no padding.
                strData = Convert.ToBase64String(byTime.Concat(data).ToArray());
                return strData;

            }
            catch (Exception ex)
            {
                // If encoding fails, for instance on a null data array, the returned line is the
                // exception's text instead of base64.
                return strData + ex;
            }
        }
        #endregion methods
    }
}
