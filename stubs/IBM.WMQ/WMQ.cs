/*
 * Stand-in for the IBM MQ client library for .NET (namespace IBM.WMQ, assembly amqmdnet), which no
 * package registry serves. It has only the members that GALVILOR.NET's IBMMQ transport calls, and
 * it talks to no server: a queue manager is a folder named after it under the folder given by the
 * GALVILOR_MQ_ROOT environment variable (default: galvilor-mq in the temp folder), a queue is a
 * folder inside that one, and each message is one file in its queue. Any process on this machine
 * that names the same queue manager and queue shares its messages, which Get hands out once each,
 * oldest first. The folders are made beforehand, as a queue manager and its queues are defined
 * on a server: a queue manager or queue whose folder does not exist is refused
 * (MQRC_Q_MGR_NAME_ERROR, MQRC_UNKNOWN_OBJECT_NAME), and a queue manager folder that is gone after
 * connecting reads as a broken connection.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;

namespace IBM.WMQ
{
    public static class MQC
    {
        public const int MQCC_FAILED = 2;
        public const int MQOO_INPUT_AS_Q_DEF = 1;
        public const int MQOO_OUTPUT = 16;
        public const int MQOO_INQUIRE = 32;
        public const int MQOO_SET_IDENTITY_CONTEXT = 1024;
        public const int MQOO_FAIL_IF_QUIESCING = 8192;
        public const int MQPMO_SET_IDENTITY_CONTEXT = 1024;
        public const int MQPMO_FAIL_IF_QUIESCING = 8192;
        public const int MQGMO_FAIL_IF_QUIESCING = 8192;
        public const int MQGMO_CONVERT = 16384;
        public const int MQMO_NONE = 0;
    }

    /// <summary>
    /// Its Message is the name of the reason code, as the callers compare it.
    /// </summary>
    public class MQException : Exception
    {
        internal MQException(string reason) : base(reason)
        {
        }
    }

    public class MQPutMessageOptions
    {
        public int Options;
    }

    public class MQGetMessageOptions
    {
        public int Options;
        public int WaitInterval;
        public int MatchOptions;
    }

    public class MQMessage
    {
        private StringBuilder _data = new StringBuilder();
        private int _readPosition;
        private string _replyToQueueName = "";
        private string _replyToQueueManagerName = "";
        private string _applicationIdData = "";

        public string Format { get; set; }

        /// <summary>
        /// The three descriptor fields below have fixed lengths (48, 48 and 32 characters) and
        /// read back padded with blanks to that length.
        /// </summary>
        public string ReplyToQueueName
        {
            get { return _replyToQueueName.PadRight(48); }
            set { _replyToQueueName = value; }
        }

        public string ReplyToQueueManagerName
        {
            get { return _replyToQueueManagerName.PadRight(48); }
            set { _replyToQueueManagerName = value; }
        }

        public string ApplicationIdData
        {
            get { return _applicationIdData.PadRight(32); }
            set { _applicationIdData = value; }
        }

        public int MessageLength
        {
            get { return _data.Length; }
        }

        public void WriteString(string text)
        {
            _data.Append(text);
        }

        public string ReadString(int length)
        {
            string text = _data.ToString(_readPosition, length);
            _readPosition += length;
            return text;
        }

        internal void Save(string file)
        {
            using (BinaryWriter writer = new BinaryWriter(File.Create(file)))
            {
                writer.Write(Format ?? "");
                writer.Write(_replyToQueueName);
                writer.Write(_replyToQueueManagerName);
                writer.Write(_applicationIdData);
                writer.Write(_data.ToString());
            }
        }

        internal void Load(string file)
        {
            using (BinaryReader reader = new BinaryReader(File.OpenRead(file)))
            {
                Format = reader.ReadString();
                _replyToQueueName = reader.ReadString();
                _replyToQueueManagerName = reader.ReadString();
                _applicationIdData = reader.ReadString();
                _data = new StringBuilder(reader.ReadString());
                _readPosition = 0;
            }
        }
    }

    public class MQQueueManager
    {
        private readonly string _folder;

        public bool IsConnected { get; private set; }

        /// <summary>
        /// The channel and connection name are accepted and not used: there is no server.
        /// </summary>
        public MQQueueManager(string queueManagerName, string channel, string connectionName)
        {
            string root = Environment.GetEnvironmentVariable("GALVILOR_MQ_ROOT");
            _folder = Path.Combine(string.IsNullOrEmpty(root) ? Path.Combine(Path.GetTempPath(), "galvilor-mq") : root, queueManagerName);
            if (!Directory.Exists(_folder))
                throw new MQException("MQRC_Q_MGR_NAME_ERROR");
            IsConnected = true;
        }

        public MQQueue AccessQueue(string queueName, int openOptions)
        {
            if (!Directory.Exists(_folder))
                throw new MQException("MQRC_CONNECTION_BROKEN");
            if (!Directory.Exists(Path.Combine(_folder, queueName)))
                throw new MQException("MQRC_UNKNOWN_OBJECT_NAME");
            return new MQQueue(_folder, queueName);
        }

        public void Disconnect()
        {
            IsConnected = false;
        }
    }

    public class MQQueue
    {
        private static int _putCount;
        private readonly string _managerFolder;
        private readonly string _folder;

        public bool IsOpen { get; private set; }

        /// <summary>
        /// MQCC_FAILED after a call that failed, until ClearErrorCodes.
        /// </summary>
        public int CompletionCode { get; private set; }

        internal MQQueue(string managerFolder, string queueName)
        {
            _managerFolder = managerFolder;
            _folder = Path.Combine(managerFolder, queueName);
            IsOpen = true;
        }

        public int CurrentDepth
        {
            get { return Messages().Length; }
        }

        /// <summary>
        /// The file name starts with the time and a count, so names sort in the order of the puts;
        /// it is written under another name first and renamed, so no reader sees half a message.
        /// </summary>
        public void Put(MQMessage message, MQPutMessageOptions options)
        {
            Messages();
            string name = Path.Combine(_folder, DateTime.UtcNow.Ticks.ToString("D19") + "-" + Interlocked.Increment(ref _putCount).ToString("D10") + "-" + Guid.NewGuid().ToString("N"));
            message.Save(name + ".tmp");
            File.Move(name + ".tmp", name + ".msg");
        }

        /// <summary>
        /// Takes the oldest message by renaming its file, which only one reader can do, then reads
        /// and deletes it.
        /// </summary>
        public void Get(MQMessage message, MQGetMessageOptions options)
        {
            foreach (string file in Messages())
            {
                string taken = file + "." + Guid.NewGuid().ToString("N");
                try
                {
                    File.Move(file, taken);
                }
                catch (IOException)
                {
                    continue;
                }
                message.Load(taken);
                File.Delete(taken);
                return;
            }
            throw Fail("MQRC_NO_MSG_AVAILABLE");
        }

        public void ClearErrorCodes()
        {
            CompletionCode = 0;
        }

        public void Close()
        {
            IsOpen = false;
        }

        private string[] Messages()
        {
            if (!Directory.Exists(_managerFolder))
                throw Fail("MQRC_CONNECTION_BROKEN");
            string[] files = Directory.GetFiles(_folder, "*.msg");
            Array.Sort(files, StringComparer.Ordinal);
            return files;
        }

        private MQException Fail(string reason)
        {
            CompletionCode = MQC.MQCC_FAILED;
            return new MQException(reason);
        }
    }
}
