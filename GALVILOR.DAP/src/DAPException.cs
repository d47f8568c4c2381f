/*
 * Holds an error code, message, inner message and stack text as a WCF data contract, so it can
 * travel as the detail of FaultException<DAPException>.
 */
using System.ServiceModel;
using System.Runtime.Serialization;

namespace GALVILOR.DAP {
    /// <summary>
    /// Provide Services to DAP Exception Class
    /// </summary>
    [DataContract]
    public class DAPException
    {
        [DataMember]
        public short ErrorCode;

        [DataMember]
        public string Message;

        [DataMember]
        public string InnerExceptionMessage;

        [DataMember]
        public string StackTrace;
    }

}
