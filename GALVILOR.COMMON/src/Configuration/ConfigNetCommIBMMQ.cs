/*
 * Builds the message-queue link settings from one configuration element, after the base class has
 * checked COMM_TYPE, PROTOCOL_IDNT and QUEUE_DATA. Each entry is read through
 * ConfigConstants.ReadValueAttribute and passed to a CommonValidations check. The first check that
 * fails throws from the constructor, so no partly filled object is ever returned. The server
 * address and port, queue manager name, thread sleep, format type, protocol, three channels, four
 * queues and message size limit are all required. The results are kept in public readonly fields,
 * which only this constructor can set.
 */
using System;
using System.Xml.Linq;

namespace GALVILOR.COMMON.Configuration
{
    public class ConfigNetCommIBMMQ : ConfigNetComm
    {
        /// <summary>
        /// String fields start empty and are overwritten only when their entry passes validation;
        /// because a failed check throws, every validated field of a constructed object holds the
        /// value from the element.
        /// </summary>
        public readonly string SERVER_IP = string.Empty;
        /// <summary>
        /// SERVER_PORT and MAX_MESSAGE_BYTES are readonly, yet they can be passed as out arguments
        /// to int.TryParse because that happens inside the constructor.
        /// </summary>
        public readonly int SERVER_PORT;
        public readonly int MAX_MESSAGE_BYTES;
        public readonly string MQ_MANAGER_NAME = string.Empty;
        public readonly string MQ_FMTType = string.Empty;
        public readonly string MQ_Protocol = string.Empty;
        public readonly string SENDER_CHANNEL = string.Empty;
        public readonly string RECEIVER_CHANNEL = string.Empty;
        public readonly string SERVER_CONNECTION_CHANNEL = string.Empty;
        public readonly string TRANSMISSION_QUEUE = string.Empty;
        public readonly string REMOTE_SENDER_QUEUE = string.Empty;
        public readonly string NMON_REMOTE_SENDER_QUEUE = string.Empty;
        public readonly string LOCAL_RECEIVER_QUEUE = string.Empty;
        public readonly string LOCAL_RECEIVER_QUEUE1 = string.Empty;
        public readonly string LOCAL_RECEIVER_QUEUE2 = string.Empty;
        public readonly string LOCAL_RECEIVER_QUEUE3 = string.Empty;
        public readonly string THREAD_SLEEP = string.Empty;

        /// <summary>
        /// The base constructor runs first, so a bad COMM_TYPE or PROTOCOL_IDNT is reported before
        /// any entry below is looked at.
        /// </summary>
        public ConfigNetCommIBMMQ(XElement element) : base(element)
        {
            if (CommonValidations.ValidateIPAddress(ConfigConstants.ReadValueAttribute(element.Element("SERVER_IP"))))
                this.SERVER_IP = ConfigConstants.ReadValueAttribute(element.Element("SERVER_IP"));
            else
                throw new Exception("IP Address is required for TCP configuration");

            // TryParse runs first so that a missing or non-numeric port raises this configuration
            // message instead of a FormatException from int.Parse on the next check; e.g. "abc"
            // stops here, while "1414" goes on to ValidatePort.
            if (!int.TryParse(ConfigConstants.ReadValueAttribute(element.Element("SERVER_PORT")), out SERVER_PORT))
                throw new Exception("Port is required for TCP configuration");

            if (!CommonValidations.ValidatePort(int.Parse(ConfigConstants.ReadValueAttribute(element.Element("SERVER_PORT")))))
                throw new Exception("Invalid Port");

            // The value assigned is the same number TryParse already stored in the field.
            this.SERVER_PORT = Convert.ToInt32(ConfigConstants.ReadValueAttribute(element.Element("SERVER_PORT")));

            if (CommonValidations.ValidateMQManagerName(ConfigConstants.ReadValueAttribute(element.Element("MQ_MANAGER_NAME"))))
                this.MQ_MANAGER_NAME = ConfigConstants.ReadValueAttribute(element.Element("MQ_MANAGER_NAME"));
            else
                throw new Exception("Invalid Queue Manager Name");

            if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element("THREAD_SLEEP")))
                && CommonValidations.IsNumberOnly(ConfigConstants.ReadValueAttribute(element.Element("THREAD_SLEEP"))))
                this.THREAD_SLEEP = ConfigConstants.ReadValueAttribute(element.Element("THREAD_SLEEP"));
            else
                throw new Exception("Invalid Thread Sleep");

            if (CommonValidations.ValidateMQ_FMTType(ConfigConstants.ReadValueAttribute(element.Element("MQ_FMTType"))))
                this.MQ_FMTType = ConfigConstants.ReadValueAttribute(element.Element("MQ_FMTType"));
            else
                throw new Exception("Invalid MQ Format Type");

            if (CommonValidations.ValidateMQ_Protocol(ConfigConstants.ReadValueAttribute(element.Element("MQ_Protocol"))))
                this.MQ_Protocol = ConfigConstants.ReadValueAttribute(element.Element("MQ_Protocol"));
            else
                throw new Exception("Invalid MQ Protocol");

            // The three channels share ValidateMQ_Channel and the four queues below share
            // ValidateMQ_Queue, so each group obeys one rule; the message thrown names which entry
            // failed.
            if (CommonValidations.ValidateMQ_Channel(ConfigConstants.ReadValueAttribute(element.Element("SENDER_CHANNEL"))))
                this.SENDER_CHANNEL = ConfigConstants.ReadValueAttribute(element.Element("SENDER_CHANNEL"));
            else
                throw new Exception("Invalid MQ SENDER CHANNEL");

            if (CommonValidations.ValidateMQ_Channel(ConfigConstants.ReadValueAttribute(element.Element("RECEIVER_CHANNEL"))))
                this.RECEIVER_CHANNEL = ConfigConstants.ReadValueAttribute(element.Element("RECEIVER_CHANNEL"));
            else
                throw new Exception("Invalid MQ RECEIVER CHANNEL");

            if (CommonValidations.ValidateMQ_Channel(ConfigConstants.ReadValueAttribute(element.Element("SERVER_CONNECTION_CHANNEL"))))
                this.SERVER_CONNECTION_CHANNEL = ConfigConstants.ReadValueAttribute(element.Element("SERVER_CONNECTION_CHANNEL"));
            else
                throw new Exception("Invalid MQ SERVER CONNECTION CHANNEL");

            if (CommonValidations.ValidateMQ_Queue(ConfigConstants.ReadValueAttribute(element.Element("TRANSMISSION_QUEUE"))))
                this.TRANSMISSION_QUEUE = ConfigConstants.ReadValueAttribute(element.Element("TRANSMISSION_QUEUE"));
            else
                throw new Exception("Invalid MQ TRANSMISSION QUEUE");

            if (CommonValidations.ValidateMQ_Queue(ConfigConstants.ReadValueAttribute(element.Element("REMOTE_SENDER_QUEUE"))))
                this.REMOTE_SENDER_QUEUE = ConfigConstants.ReadValueAttribute(element.Element("REMOTE_SENDER_QUEUE"));
            else
                throw new Exception("Invalid MQ REMOTE SENDER QUEUE");

            if (CommonValidations.ValidateMQ_Queue(ConfigConstants.ReadValueAttribute(element.Element("NMON_REMOTE_SENDER_QUEUE"))))
                this.NMON_REMOTE_SENDER_QUEUE = ConfigConstants.ReadValueAttribute(element.Element("NMON_REMOTE_SENDER_QUEUE"));
            else
                throw new Exception("Invalid MQ NMON REMOTE SENDER QUEUE");

            if (CommonValidations.ValidateMQ_Queue(ConfigConstants.ReadValueAttribute(element.Element("LOCAL_RECEIVER_QUEUE"))))
                this.LOCAL_RECEIVER_QUEUE = ConfigConstants.ReadValueAttribute(element.Element("LOCAL_RECEIVER_QUEUE"));
            else
                throw new Exception("Invalid MQ LOCAL RECEIVER QUEUE");

            // The same TryParse-then-validate order as the port applies here, but unlike the TCP
            // settings, which fall back to 2048, a size that fails ValidateMaxMessageBytes is an
            // error.
            if (!int.TryParse(ConfigConstants.ReadValueAttribute(element.Element("MAX_MESSAGE_BYTES")), out MAX_MESSAGE_BYTES))
                throw new Exception("Invalid MAX_MESSAGE_BYTES");

            if (!CommonValidations.ValidateMaxMessageBytes(int.Parse(ConfigConstants.ReadValueAttribute(element.Element("MAX_MESSAGE_BYTES")))))
                throw new Exception("Invalid MAX_MESSAGE_BYTES");

            this.MAX_MESSAGE_BYTES = Convert.ToInt32(ConfigConstants.ReadValueAttribute(element.Element("MAX_MESSAGE_BYTES")));

            if (CommonValidations.ValidateCOMMTYPE(ConfigConstants.ReadValueAttribute(element.Element("COMM_TYPE"))))
                this.COMM_TYPE = ConfigConstants.ReadValueAttribute(element.Element("COMM_TYPE"));
            else
                throw new Exception("Invalid Comm Type");
        }
    }
}
