/*
 * Builds TCP link settings from one configuration element, on top of the checks in the base class.
 * Only the server address, the server port and a numeric MAX_MESSAGE_BYTES are required. Every
 * other entry is optional and leaves a default in place when it is missing or invalid, so this
 * class accepts far more than the UDP and queue variants. Defaults sit in field initializers,
 * which run before the constructor body, so the body only overwrites them. Keep-alive times are
 * read only when the element switches keep-alive on.
 */
using System;

using System.Xml.Linq;

namespace GALVILOR.COMMON.Configuration
{
    public class ConfigNetCommTCP : ConfigNetComm
    {
        public bool IsKeepAliveOn
        {
            get { return _IsKeepAliveOn; }
            set { _IsKeepAliveOn = value; }
        }
        private bool _IsKeepAliveOn = true;

        private string _SERVER_IP = string.Empty;
        public string SERVER_IP
        {
            get { return _SERVER_IP; }
            set
            {
                if(string.IsNullOrEmpty(value))
                    _SERVER_IP = "0.0.0.0";
                else
                    _SERVER_IP = value;
            }
        }

        public string LOCAL_IP
        {
            get { return _LOCAL_IP; }
            set { _LOCAL_IP = value; }
        }
        private int _SERVER_PORT;
        public int SERVER_PORT
        {
            get { return _SERVER_PORT; }
            set { _SERVER_PORT = value; }
        }

        /// <summary>
        /// KeepAliveTime and KeepAliveInterval keep these values unless the element sets
        /// IsKeepAliveOn to "1" and supplies a digits-only value.
        /// </summary>
        private uint _KeepAliveTime = 86400000;
        public uint KeepAliveTime
        {
            get { return _KeepAliveTime; }
            set { _KeepAliveTime = value; }
        }
        private uint _KeepAliveInterval = 30000;
        public uint KeepAliveInterval
        {
            get { return _KeepAliveInterval; }
            set { _KeepAliveInterval = value; }
        }
        public readonly int MAX_MESSAGE_BYTES;
        private string _LOCAL_IP = string.Empty;

        /// <summary>
        /// These public fields hold defaults; the constructor passes several of them directly as
        /// out arguments to int.TryParse.
        /// </summary>
        public int HOST_HEARTBEAT_INTERVAL= 300000;
        public int MAX_RECONNECTION_COUNT = 5;
        public int MAX_RECONNECTION_TIME = 1000;

        public int BYTES_PER_SECOND = 0;

        public bool IsHeartbeat = true;
        public int HeartbeatInterval = 15000;
        public ConfigNetCommTCP(XElement element) : base(element)
        {
            if (CommonValidations.ValidateIPAddress(ConfigConstants.ReadValueAttribute(element.Element("SERVER_IP"))))
                this.SERVER_IP = ConfigConstants.ReadValueAttribute(element.Element("SERVER_IP"));
            else
                throw new Exception("IP Address is required for TCP configuration");

            // LOCAL_IP is optional: a value that fails ValidateIPAddress is ignored and the field
            // stays empty, with no exception.
            if (CommonValidations.ValidateIPAddress(ConfigConstants.ReadValueAttribute(element.Element("LOCAL_IP"))))
                this.LOCAL_IP = ConfigConstants.ReadValueAttribute(element.Element("LOCAL_IP"));

            if (!int.TryParse(ConfigConstants.ReadValueAttribute(element.Element("SERVER_PORT")), out _SERVER_PORT))
                throw new Exception("Port is required for TCP configuration");

            if (!CommonValidations.ValidatePort(int.Parse(ConfigConstants.ReadValueAttribute(element.Element("SERVER_PORT")))))
                throw new Exception("Invalid Port");

            this.SERVER_PORT = Convert.ToInt32(ConfigConstants.ReadValueAttribute(element.Element("SERVER_PORT")));

            if (!int.TryParse(ConfigConstants.ReadValueAttribute(element.Element("MAX_MESSAGE_BYTES")), out MAX_MESSAGE_BYTES))
                throw new Exception("Invalid MAX_MESSAGE_BYTES");

            // A MAX_MESSAGE_BYTES that parses but fails ValidateMaxMessageBytes falls back to
            // 2048, while a non-numeric value has already thrown above.
            if (!CommonValidations.ValidateMaxMessageBytes(int.Parse(ConfigConstants.ReadValueAttribute(element.Element("MAX_MESSAGE_BYTES")))))
                this.MAX_MESSAGE_BYTES = 2048;
            else
                this.MAX_MESSAGE_BYTES = Convert.ToInt32(ConfigConstants.ReadValueAttribute(element.Element("MAX_MESSAGE_BYTES")));

            // TryParse writes 0 into its out field on failure, so the default 5 must be restored
            // explicitly, or a missing entry would leave 0 reconnection attempts; the same holds
            // for MAX_RECONNECTION_TIME and 1000 below.
            if (!int.TryParse(ConfigConstants.ReadValueAttribute(element.Element("MAX_RECONNECTION_COUNT")), out MAX_RECONNECTION_COUNT))
                MAX_RECONNECTION_COUNT = 5;

            if (!int.TryParse(ConfigConstants.ReadValueAttribute(element.Element("MAX_RECONNECTION_TIME")), out MAX_RECONNECTION_TIME))
                MAX_RECONNECTION_TIME = 1000;
            
            // Only "1" and "0" change keep-alive; any other value keeps the default true and the
            // default times.
            if (ConfigConstants.ReadValueAttribute(element.Element("IsKeepAliveOn")) == "1")
            {
                this.IsKeepAliveOn = true;
                if(CommonValidations.IsNumberOnly(ConfigConstants.ReadValueAttribute(element.Element("KeepAliveTime"))))
                    this.KeepAliveTime = Convert.ToUInt32(ConfigConstants.ReadValueAttribute(element.Element("KeepAliveTime")));
                if(CommonValidations.IsNumberOnly(ConfigConstants.ReadValueAttribute(element.Element("KeepAliveInterval"))))
                    this.KeepAliveInterval = Convert.ToUInt32(ConfigConstants.ReadValueAttribute(element.Element("KeepAliveInterval")));
            }
            else if (ConfigConstants.ReadValueAttribute(element.Element("IsKeepAliveOn")) == "0")            
                this.IsKeepAliveOn = false;

            // A failed parse writes 0, which equals the initializer, so no fallback is needed.
            int.TryParse(ConfigConstants.ReadValueAttribute(element.Element("BYTES_PER_SECOND")), out BYTES_PER_SECOND);

            // A blank entry, or one that does not parse, keeps the 15000 and 300000 defaults.
            int interval;
            if (ConfigConstants.ReadValueAttribute(element.Element("HEARTBEAT_INTERVAL")) != ""
                && int.TryParse(ConfigConstants.ReadValueAttribute(element.Element("HEARTBEAT_INTERVAL")), out interval))
                this.HeartbeatInterval = interval;

            if (ConfigConstants.ReadValueAttribute(element.Element("HOST_HEARTBEAT_INTERVAL")) != ""
                && int.TryParse(ConfigConstants.ReadValueAttribute(element.Element("HOST_HEARTBEAT_INTERVAL")), out interval))
                this.HOST_HEARTBEAT_INTERVAL = interval;
        }
    }
}
