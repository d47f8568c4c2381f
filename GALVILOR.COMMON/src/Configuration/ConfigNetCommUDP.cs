using System;

using System.Xml.Linq;

namespace GALVILOR.COMMON.Configuration
{
    public class ConfigNetCommUDP : ConfigNetComm
    {
        private string _MULTICAST_IP = string.Empty;
        public string MULTICAST_IP
        {
            get { return _MULTICAST_IP; }
            set
            {
                if(string.IsNullOrEmpty(value))
                    _MULTICAST_IP = "0.0.0.0";
                else
                    _MULTICAST_IP = value;
            }
        }

        private string _LOCAL_IP = string.Empty;
        public string LOCAL_IP
        {
            get { return _LOCAL_IP; }
            set {
                if (string.IsNullOrEmpty(value))
                    _LOCAL_IP = "0.0.0.0";
                else
                    _LOCAL_IP = value;
            }
        }

        private string _MULTICAST_SOURCE_IP = string.Empty;
        public string MULTICAST_SOURCE_IP {
            get { return _MULTICAST_SOURCE_IP; }
            set
            {
                if (string.IsNullOrEmpty(value))
                    _MULTICAST_SOURCE_IP = "0.0.0.0";
                else
                    _MULTICAST_SOURCE_IP = value;
            }
        }

        private int _MULTICAST_PORT;
        public int MULTICAST_PORT
        {
            get { return _MULTICAST_PORT; }
            set { _MULTICAST_PORT = value; }
        }
        public readonly int MAX_MESSAGE_BYTES;
        public readonly string UDPMODE = string.Empty;
        /// <summary>
        /// This field has the same name as the inherited COMM_TYPE property and hides it. The base
        /// constructor fills the property and this constructor fills the field, so what a caller
        /// sees depends on whether it holds a ConfigNetCommUDP or a ConfigNetComm reference.
        /// </summary>
        public readonly string COMM_TYPE = string.Empty;
        public ConfigNetCommUDP(XElement element)
            : base(element)
        {
            if (CommonValidations.ValidateIPAddress(ConfigConstants.ReadValueAttribute(element.Element("MULTICAST_IP"))))
                this.MULTICAST_IP = ConfigConstants.ReadValueAttribute(element.Element("MULTICAST_IP"));
            else
                throw new Exception("IP Address is required for TCP configuration");

            if (CommonValidations.ValidateIPAddress(ConfigConstants.ReadValueAttribute(element.Element("MULTICAST_SOURCE_IP"))))
                this.MULTICAST_SOURCE_IP = ConfigConstants.ReadValueAttribute(element.Element("MULTICAST_SOURCE_IP"));
            else
                throw new Exception("Multicast Source IP Address is required for TCP configuration");

            // The parse writes straight into the backing field; the setter below stores the same
            // number again once ValidatePort has passed.
            if (!int.TryParse(ConfigConstants.ReadValueAttribute(element.Element("MULTICAST_PORT")), out this._MULTICAST_PORT))
                throw new Exception("Invalid Multicast Port for TCP configuration");

            if (!CommonValidations.ValidatePort(int.Parse(ConfigConstants.ReadValueAttribute(element.Element("MULTICAST_PORT")))))
                throw new Exception("Multicast Port is required for TCP configuration");

            this.MULTICAST_PORT = Convert.ToInt32(ConfigConstants.ReadValueAttribute(element.Element("MULTICAST_PORT")));

            if (CommonValidations.ValidateIPAddress(ConfigConstants.ReadValueAttribute(element.Element("LOCAL_IP"))))
                this.LOCAL_IP = ConfigConstants.ReadValueAttribute(element.Element("LOCAL_IP"));
            else
                throw new Exception("IP Address is required for TCP configuration");

            if (!int.TryParse(ConfigConstants.ReadValueAttribute(element.Element("MAX_MESSAGE_BYTES")), out MAX_MESSAGE_BYTES))
                throw new Exception("Invalid MAX_MESSAGE_BYTES");

            // An out-of-range size throws here rather than falling back to a default as the TCP
            // settings do.
            if (!CommonValidations.ValidateMaxMessageBytes(int.Parse(ConfigConstants.ReadValueAttribute(element.Element("MAX_MESSAGE_BYTES")))))
                throw new Exception("Invalid MAX_MESSAGE_BYTES");

            this.MAX_MESSAGE_BYTES = Convert.ToInt32(ConfigConstants.ReadValueAttribute(element.Element("MAX_MESSAGE_BYTES")));

            if (CommonValidations.ValidateUDPMode(ConfigConstants.ReadValueAttribute(element.Element("UDPMODE"))))
                this.UDPMODE = ConfigConstants.ReadValueAttribute(element.Element("UDPMODE"));
            else
                throw new Exception("Invalid UDP Mode");

            if (CommonValidations.ValidateCOMMTYPE(ConfigConstants.ReadValueAttribute(element.Element("COMM_TYPE"))))
                this.COMM_TYPE = ConfigConstants.ReadValueAttribute(element.Element("COMM_TYPE"));
            else
                throw new Exception("Invalid Comm Type");
        }
    }
}
