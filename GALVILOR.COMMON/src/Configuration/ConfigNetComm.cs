/*
 * Base class for the network link settings. Its constructor reads COMM_TYPE, PROTOCOL_IDNT and
 * QUEUE_DATA from the element, and each subclass constructor calls it before reading its own
 * entries.
 */
using System;
using System.Xml.Linq;

namespace GALVILOR.COMMON.Configuration
{
    public abstract class ConfigNetComm : IConfig
    {
        public virtual string PROTOCOL_IDNT
        {
            get;
            set;
        }
        public virtual string COMM_TYPE
        {
            get;
            set;
        }
        public virtual bool QUEUE_DATA {
            get;
            set;
        }

        /// <summary>
        /// COMM_TYPE and PROTOCOL_IDNT are required and throw when their check fails; each entry is
        /// read once for the check and again for the assignment.
        /// </summary>
        public ConfigNetComm(XElement element)
        {
            if (CommonValidations.ValidateCOMMTYPE(ConfigConstants.ReadValueAttribute(element.Element("COMM_TYPE"))))
                this.COMM_TYPE = ConfigConstants.ReadValueAttribute(element.Element("COMM_TYPE"));
            else
                throw new Exception("Invalid Comm Type");

            if (CommonValidations.ValidatePROTOCOL(ConfigConstants.ReadValueAttribute(element.Element("PROTOCOL_IDNT"))))
                this.PROTOCOL_IDNT = ConfigConstants.ReadValueAttribute(element.Element("PROTOCOL_IDNT"));
            else
                throw new Exception("Invalid Protocol");

            // QUEUE_DATA is optional: a value that fails ValidateQueueMode gives false instead of
            // an error, and a passing value goes through Convert.ToBoolean, which accepts "True"
            // or "False" in any letter case.
            if (CommonValidations.ValidateQueueMode(ConfigConstants.ReadValueAttribute(element.Element("QUEUE_DATA")))) 
                this.QUEUE_DATA = Convert.ToBoolean(ConfigConstants.ReadValueAttribute(element.Element("QUEUE_DATA")));
            else
                this.QUEUE_DATA = false;
        }
    }
}
