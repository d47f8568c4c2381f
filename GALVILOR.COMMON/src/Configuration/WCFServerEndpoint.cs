/*
 * Turns one endpoint element of an XML configuration section into a WCF Binding and an endpoint
 * Uri. The constructor stores the certificate flag, passes the BINDING value to setBinding, then
 * parses ENDPOINTADDRESS. setBinding switches on that value to create a NetTcpBinding,
 * BasicHttpBinding, WSDualHttpBinding or NetHttpsBinding and copies optional child values onto it.
 * Child values that are missing or not integers leave the binding's own defaults in place, and
 * timeouts are read as whole seconds. When the metadata flag is set, the TCP, HTTP and dual HTTP
 * cases return a stock metadata-exchange binding and skip every other setting.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Linq;

namespace GALVILOR.COMMON.Configuration
{
    /// <summary>
    /// This class is a wrapper class for WCF Endpoint configuration section extracted from configuration files.
    /// </summary>
    public class WCFServerEndpoint
    {
        /// <summary>
        /// Result of setBinding. It is null when the BINDING value matches no case.
        /// </summary>
        public Binding BINDING;
        public Uri ENDPOINTADDRESS;
        public TimeSpan INACTIVITYTIMEOUT;
        /// <summary>
        /// Set by each non-metadata binding case. Absent or non-numeric input gives 1 for NETTCP
        /// and NETHTTPS and 1000 for HTTP and WSDUALHTTP. It stays 0 when a metadata binding is
        /// built. HTTPS copies it into the reliable session element.
        /// </summary>
        public int MAXPENDINGCHANNELS;
        /// <summary>
        /// Builds the binding first and the address second, so a missing address still throws after
        /// BINDING has been assigned. An unrecognised binding name does not throw; it only leaves
        /// BINDING null.
        /// </summary>
        public WCFServerEndpoint(XElement element, bool certRequired = false, bool IsMEXEP = false)
        {
            // Must be stored before setBinding runs, because the TRANSPORT branches of the TCP and
            // HTTPS cases read this flag.
            _certRequired = certRequired;
            // The same child is read twice, once to validate and once to use. A missing or blank
            // BINDING value stops construction with an exception.
            if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element(
                "BINDING"))))
                setBinding(ConfigConstants.ReadValueAttribute(element.Element(
                    "BINDING")), element, IsMEXEP);
            else
                throw new Exception("Binding field is required for Service configuration");
            // The value goes straight to the Uri constructor, so a non-empty but malformed address
            // throws a UriFormatException rather than this class's own message.
            if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element(
                "ENDPOINTADDRESS"))))
                ENDPOINTADDRESS = new Uri(ConfigConstants.ReadValueAttribute(element.Element(
                    "ENDPOINTADDRESS")));
            else
                throw new Exception("Endpoint Address is required for Service configuration");
        }
        /// <summary>
        /// Matching on the binding name is case-sensitive, unlike the SECURITYMODE values, which
        /// are upper-cased first. Each case first creates a fresh binding and then applies the
        /// child values in order. MAXPENDINGCHANNELS is always read before the reliable session
        /// block, which uses it in the HTTPS case.
        /// </summary>
        private void setBinding(string binding, XElement element, bool IsMEXEP = false)
        {
            // A lowercase value such as "nettcp" matches no case and falls to the default, which
            // sets BINDING to null.
            switch (binding)
            {
                case "NETTCP":
                    {
                        // Metadata endpoints skip every setting below and take the stock TCP
                        // exchange binding at the else.
                        if (!IsMEXEP)
                        {
                            BINDING = new NetTcpBinding();
                            int temp;
                            // Sizes are parsed as int, so a value above int.MaxValue fails
                            // TryParse and the WCF default is kept, even though MaxBufferPoolSize
                            // is a long.
                            if (int.TryParse(ConfigConstants.ReadValueAttribute(element.Element(
                                    "MAXBUFFERPOOLSIZE")), out temp))
                                ((NetTcpBinding)BINDING).MaxBufferPoolSize = temp;
                            if (int.TryParse(ConfigConstants.ReadValueAttribute(element.Element(
                                    "MAXBUFFERSIZE")), out temp))
                                ((NetTcpBinding)BINDING).MaxBufferSize = temp;
                            if (int.TryParse(ConfigConstants.ReadValueAttribute(element.Element(
                                    "MAXRECEIVEDMESSAGESIZE")), out temp))
                                ((NetTcpBinding)BINDING).MaxReceivedMessageSize = temp;
                            // Timeout children hold whole seconds; for example, "30" becomes a
                            // 30-second SendTimeout. A missing or non-numeric value keeps the
                            // binding default.
                            if (int.TryParse(ConfigConstants.ReadValueAttribute(element.Element(
                                    "SENDTIMEOUT")), out temp))
                                ((NetTcpBinding)BINDING).SendTimeout = TimeSpan.FromSeconds(temp);
                            if (int.TryParse(ConfigConstants.ReadValueAttribute(element.Element(
                                    "RECEIVETIMEOUT")), out temp))
                                ((NetTcpBinding)BINDING).ReceiveTimeout = TimeSpan.FromSeconds(temp);
                            if (int.TryParse(ConfigConstants.ReadValueAttribute(element.Element(
                                    "OPENTIMEOUT")), out temp))
                                ((NetTcpBinding)BINDING).OpenTimeout = TimeSpan.FromSeconds(temp);
                            int result;
                            // The parsed value is only kept in the public field; the binding's own
                            // reliable session keeps its pending channel limit.
                            if (int.TryParse(ConfigConstants.ReadValueAttribute(element.Element(
                                    "MAXPENDINGCHANNELS")), out result))
                                MAXPENDINGCHANNELS = result;
                            else
                                MAXPENDINGCHANNELS = 1;
                            // Only the integer 1 enables port sharing. Any other integer, such as
                            // 0 or 2, disables it, and non-numeric text leaves the default.
                            if (int.TryParse(ConfigConstants.ReadValueAttribute(element.Element(
                                    "PORTSHARINGENABLED")), out temp))
                                ((NetTcpBinding)BINDING).PortSharingEnabled = (temp == 1);
                            // When SECURITYMODE is absent or blank, the TCP case sets no security
                            // at all and the binding keeps its constructor defaults.
                            if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element(
                                    "SECURITYMODE"))))
                            {
                                // Upper-casing makes "transport" and "Transport" match the same
                                // case.
                                switch (ConfigConstants.ReadValueAttribute(element.Element(
                                    "SECURITYMODE")).ToUpper())
                                {
                                    // Message mode with user name credentials at the message
                                    // level, and no transport credential or protection.
                                    case "MESSAGE":
                                        ((NetTcpBinding)BINDING).Security.Mode = SecurityMode.Message;
                                        ((NetTcpBinding)BINDING).Security.Message.ClientCredentialType = MessageCredentialType.UserName;
                                        ((NetTcpBinding)BINDING).Security.Transport.ClientCredentialType = TcpClientCredentialType.None;
                                        ((NetTcpBinding)BINDING).Security.Transport.ProtectionLevel = System.Net.Security.ProtectionLevel.None;
                                        break;
                                    case "TRANSPORT":
                                        // Without the certificate flag, this branch changes
                                        // nothing. The binding then keeps its default security
                                        // rather than falling back to None as the default branch
                                        // does.
                                        if (_certRequired)
                                        {
                                            ((NetTcpBinding)BINDING).Security.Mode = SecurityMode.Transport;
                                            ((NetTcpBinding)BINDING).Security.Message.ClientCredentialType = MessageCredentialType.None;
                                            ((NetTcpBinding)BINDING).Security.Transport.ClientCredentialType = TcpClientCredentialType.None; 
                                            ((NetTcpBinding)BINDING).Security.Transport.ProtectionLevel = System.Net.Security.ProtectionLevel.EncryptAndSign;
                                        }
                                        break;
                                    case "NONE":
                                        ((NetTcpBinding)BINDING).Security.Mode = SecurityMode.None;
                                        ((NetTcpBinding)BINDING).Security.Message.ClientCredentialType = MessageCredentialType.None;
                                        ((NetTcpBinding)BINDING).Security.Transport.ClientCredentialType = TcpClientCredentialType.None;
                                        ((NetTcpBinding)BINDING).Security.Transport.ProtectionLevel = System.Net.Security.ProtectionLevel.None;
                                        break;
                                    // Combines transport protection with user name message
                                    // credentials, and asks the transport for a client
                                    // certificate.
                                    case "TRANSPORTWITHMESSAGECREDENTIAL":
                                        ((NetTcpBinding)BINDING).Security.Mode = SecurityMode.TransportWithMessageCredential;
                                        ((NetTcpBinding)BINDING).Security.Message.ClientCredentialType = MessageCredentialType.UserName;
                                        ((NetTcpBinding)BINDING).Security.Transport.ClientCredentialType = TcpClientCredentialType.Certificate;
                                        ((NetTcpBinding)BINDING).Security.Transport.ProtectionLevel = System.Net.Security.ProtectionLevel.EncryptAndSign;
                                        break;
                                    // Any unrecognised mode string turns security off completely.
                                    default:
                                        ((NetTcpBinding)BINDING).Security.Mode = SecurityMode.None;
                                        ((NetTcpBinding)BINDING).Security.Message.ClientCredentialType = MessageCredentialType.None;
                                        ((NetTcpBinding)BINDING).Security.Transport.ClientCredentialType = TcpClientCredentialType.None;
                                        ((NetTcpBinding)BINDING).Security.Transport.ProtectionLevel = System.Net.Security.ProtectionLevel.None;
                                        break;
                                }
                            }
                            ((NetTcpBinding)BINDING).TransferMode = TransferMode.Buffered;
                            ((NetTcpBinding)BINDING).MaxConnections = MAXCONNECTIONS;
                            // A reliable session is added only when INACTIVITYTIMEOUT parses to a
                            // non-zero integer. Zero, absent or non-numeric input leaves reliable
                            // sessions at the binding default.
                            int seconds;
                            if (int.TryParse(ConfigConstants.ReadValueAttribute(element.Element(
                                    "INACTIVITYTIMEOUT")), out seconds) && seconds != 0)
                            {
                                // The binding's own session object is changed in place, since
                                // Mono has no setter for it and leaves it null.
                                if (((NetTcpBinding)BINDING).ReliableSession != null)
                                {
                                    ((NetTcpBinding)BINDING).ReliableSession.Enabled = true;
                                    ((NetTcpBinding)BINDING).ReliableSession.InactivityTimeout = TimeSpan.FromSeconds(seconds);
                                }
                            }
                            // Ends the non-metadata TCP path; the else below is reached only for a
                            // metadata endpoint.
                            break;
                        }
                        else
                            BINDING = System.ServiceModel.Description.MetadataExchangeBindings.CreateMexTcpBinding();
                        break;
                    }
                // Basic HTTP uses the same size and timeout children as TCP. It has no port
                // sharing, connection limit or reliable session handling.
                case "HTTP":
                    {
                        if (!IsMEXEP)
                        {
                            BINDING = new BasicHttpBinding();
                            int temp;
                            if (int.TryParse(ConfigConstants.ReadValueAttribute(element.Element(
                                    "MAXBUFFERPOOLSIZE")), out temp))
                                ((BasicHttpBinding)BINDING).MaxBufferPoolSize = temp;
                            if (int.TryParse(ConfigConstants.ReadValueAttribute(element.Element(
                                    "MAXBUFFERSIZE")), out temp))
                                ((BasicHttpBinding)BINDING).MaxBufferSize = temp;
                            if (int.TryParse(ConfigConstants.ReadValueAttribute(element.Element(
                                    "MAXRECEIVEDMESSAGESIZE")), out temp))
                                ((BasicHttpBinding)BINDING).MaxReceivedMessageSize = temp;
                            if (int.TryParse(ConfigConstants.ReadValueAttribute(element.Element(
                                    "SENDTIMEOUT")), out temp))
                                ((BasicHttpBinding)BINDING).SendTimeout = TimeSpan.FromSeconds(temp);
                            if (int.TryParse(ConfigConstants.ReadValueAttribute(element.Element(
                                    "RECEIVETIMEOUT")), out temp))
                                ((BasicHttpBinding)BINDING).ReceiveTimeout = TimeSpan.FromSeconds(temp);
                            if (int.TryParse(ConfigConstants.ReadValueAttribute(element.Element(
                                    "OPENTIMEOUT")), out temp))
                                ((BasicHttpBinding)BINDING).OpenTimeout = TimeSpan.FromSeconds(temp);
                            // Defaults to 1000 here, but no reliable session is built in this
                            // case, so the value is only kept in the public field.
                            int result;
                            if (int.TryParse(ConfigConstants.ReadValueAttribute(element.Element(
                                    "MAXPENDINGCHANNELS")), out result))
                                MAXPENDINGCHANNELS = result;
                            else
                                MAXPENDINGCHANNELS = 1000;
                            // Unlike the TCP case, a missing SECURITYMODE here explicitly sets
                            // None in the else branch.
                            if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element(
                                    "SECURITYMODE"))))
                            {
                                switch (ConfigConstants.ReadValueAttribute(element.Element(
                                    "SECURITYMODE")).ToUpper())
                                {
                                    case "MESSAGE":
                                        ((BasicHttpBinding)BINDING).Security.Mode = BasicHttpSecurityMode.Message;
                                        break;
                                    case "TRANSPORT":
                                        ((BasicHttpBinding)BINDING).Security.Mode = BasicHttpSecurityMode.Transport;
                                        break;
                                    case "NONE":
                                        ((BasicHttpBinding)BINDING).Security.Mode = BasicHttpSecurityMode.None;
                                        break;
                                    // Authenticates the client at the HTTP transport level without
                                    // encrypting or signing messages.
                                    case "TRANSPORTCREDENTIALONLY":
                                        ((BasicHttpBinding)BINDING).Security.Mode = BasicHttpSecurityMode.TransportCredentialOnly;
                                        break;
                                    case "TRANSPORTWITHMESSAGECREDENTIAL":
                                        ((BasicHttpBinding)BINDING).Security.Mode = BasicHttpSecurityMode.TransportWithMessageCredential;
                                        break;
                                    // Unrecognised mode strings fall back to no security.
                                    default:
                                        ((BasicHttpBinding)BINDING).Security.Mode = BasicHttpSecurityMode.None;
                                        break;
                                }
                            }
                            else
                            {
                                ((BasicHttpBinding)BINDING).Security.Mode = BasicHttpSecurityMode.None;
                            }
                            ((BasicHttpBinding)BINDING).TransferMode = TransferMode.Buffered;
                        }
                        else
                            BINDING = System.ServiceModel.Description.MetadataExchangeBindings.CreateMexHttpBinding();
                        break;
                    }
                // Dual HTTP reads no MAXBUFFERSIZE child; every other size and timeout is handled
                // as in the other cases.
                case "WSDUALHTTP":
                    {
                        if (!IsMEXEP)
                        {
                            BINDING = new WSDualHttpBinding();
                            int temp;
                            if (int.TryParse(ConfigConstants.ReadValueAttribute(element.Element(
                                    "MAXBUFFERPOOLSIZE")), out temp))
                                ((WSDualHttpBinding)BINDING).MaxBufferPoolSize = temp;
                            if (int.TryParse(ConfigConstants.ReadValueAttribute(element.Element(
                                    "MAXRECEIVEDMESSAGESIZE")), out temp))
                                ((WSDualHttpBinding)BINDING).MaxReceivedMessageSize = temp;
                            if (int.TryParse(ConfigConstants.ReadValueAttribute(element.Element(
                                    "SENDTIMEOUT")), out temp))
                                ((WSDualHttpBinding)BINDING).SendTimeout = TimeSpan.FromSeconds(temp);
                            if (int.TryParse(ConfigConstants.ReadValueAttribute(element.Element(
                                    "RECEIVETIMEOUT")), out temp))
                                ((WSDualHttpBinding)BINDING).ReceiveTimeout = TimeSpan.FromSeconds(temp);
                            if (int.TryParse(ConfigConstants.ReadValueAttribute(element.Element(
                                    "OPENTIMEOUT")), out temp))
                                ((WSDualHttpBinding)BINDING).OpenTimeout = TimeSpan.FromSeconds(temp);
                            // Only MESSAGE and NONE are recognised for dual HTTP. Any other value,
                            // or a missing one, results in None.
                            if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element(
                                    "SECURITYMODE"))))
                            {
                                switch (ConfigConstants.ReadValueAttribute(element.Element(
                                    "SECURITYMODE")).ToUpper())
                                {
                                    case "MESSAGE":
                                        ((WSDualHttpBinding)BINDING).Security.Mode = WSDualHttpSecurityMode.Message;
                                        break;
                                    case "NONE":
                                        ((WSDualHttpBinding)BINDING).Security.Mode = WSDualHttpSecurityMode.None;
                                        break;
                                    default:
                                        ((WSDualHttpBinding)BINDING).Security.Mode = WSDualHttpSecurityMode.None;
                                        break;
                                }
                            }
                            else
                                ((WSDualHttpBinding)BINDING).Security.Mode = WSDualHttpSecurityMode.None;
                            // MAXPENDINGCHANNELS is read after security here and, as in the TCP
                            // case, only kept in the public field.
                            int result;
                            if (int.TryParse(ConfigConstants.ReadValueAttribute(element.Element(
                                    "MAXPENDINGCHANNELS")), out result))
                                MAXPENDINGCHANNELS = result;
                            else
                                MAXPENDINGCHANNELS = 1000;
                            // A non-zero inactivity timeout also turns on transaction flow. With
                            // "600", for example, the session times out after 10 minutes of
                            // inactivity.
                            if (int.TryParse(ConfigConstants.ReadValueAttribute(element.Element(
                                    "INACTIVITYTIMEOUT")), out temp) && temp != 0)
                            {
                                ((WSDualHttpBinding)BINDING).TransactionFlow = true;
                                // The inactivity timeout is set on the binding's own session
                                // object, which Mono leaves null.
                                if (((WSDualHttpBinding)BINDING).ReliableSession != null)
                                    ((WSDualHttpBinding)BINDING).ReliableSession.InactivityTimeout = TimeSpan.FromSeconds(temp);
                            }
                        }
                        else
                            BINDING = System.ServiceModel.Description.MetadataExchangeBindings.CreateMexHttpBinding();
                        // For a metadata endpoint, dual HTTP gets the same HTTP exchange binding
                        // as the HTTP case.
                        break;
                    }
                // HTTPS has no metadata alternative. When IsMEXEP is true nothing in this case
                // runs, and BINDING keeps its current value, which is null on a newly built
                // instance.
                case "NETHTTPS":
                    {
                        if (!IsMEXEP)
                        {
                            BINDING = new NetHttpsBinding();
                            int temp;
                            if (int.TryParse(ConfigConstants.ReadValueAttribute(element.Element(
                                    "MAXBUFFERPOOLSIZE")), out temp))
                                ((NetHttpsBinding)BINDING).MaxBufferPoolSize = temp;
                            if (int.TryParse(ConfigConstants.ReadValueAttribute(element.Element(
                                    "MAXBUFFERSIZE")), out temp))
                                ((NetHttpsBinding)BINDING).MaxBufferSize = temp;
                            if (int.TryParse(ConfigConstants.ReadValueAttribute(element.Element(
                                    "MAXRECEIVEDMESSAGESIZE")), out temp))
                                ((NetHttpsBinding)BINDING).MaxReceivedMessageSize = temp;
                            if (int.TryParse(ConfigConstants.ReadValueAttribute(element.Element(
                                    "SENDTIMEOUT")), out temp))
                                ((NetHttpsBinding)BINDING).SendTimeout = TimeSpan.FromSeconds(temp);
                            if (int.TryParse(ConfigConstants.ReadValueAttribute(element.Element(
                                    "RECEIVETIMEOUT")), out temp))
                                ((NetHttpsBinding)BINDING).ReceiveTimeout = TimeSpan.FromSeconds(temp);
                            if (int.TryParse(ConfigConstants.ReadValueAttribute(element.Element(
                                    "OPENTIMEOUT")), out temp))
                                ((NetHttpsBinding)BINDING).OpenTimeout = TimeSpan.FromSeconds(temp);
                            // Defaults to 1, the same as the TCP case, because this value feeds
                            // the reliable session element below.
                            int result;
                            if (int.TryParse(ConfigConstants.ReadValueAttribute(element.Element(
                                    "MAXPENDINGCHANNELS")), out result))
                                MAXPENDINGCHANNELS = result;
                            else
                                MAXPENDINGCHANNELS = 1;
                            // A missing SECURITYMODE leaves the NetHttpsBinding's constructor
                            // defaults in place.
                            if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element(
                                    "SECURITYMODE"))))
                            {
                                switch (ConfigConstants.ReadValueAttribute(element.Element(
                                    "SECURITYMODE")).ToUpper())
                                {
                                    case "TRANSPORT":
                                        // As in the TCP case, TRANSPORT without the certificate
                                        // flag makes no change, while unknown values are
                                        // explicitly set to Transport below.
                                        if (_certRequired)
                                        {
                                            ((NetHttpsBinding)BINDING).Security.Mode = BasicHttpsSecurityMode.Transport;
                                            ((NetHttpsBinding)BINDING).Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
                                        }
                                        break;
                                    // HTTPS transport with a client certificate, plus user name
                                    // credentials in the message.
                                    case "TRANSPORTWITHMESSAGECREDENTIAL":
                                        ((NetHttpsBinding)BINDING).Security.Mode = BasicHttpsSecurityMode.TransportWithMessageCredential;
                                        ((NetHttpsBinding)BINDING).Security.Message.ClientCredentialType = BasicHttpMessageCredentialType.UserName;
                                        ((NetHttpsBinding)BINDING).Security.Transport.ClientCredentialType = HttpClientCredentialType.Certificate;
                                        break;
                                    // Unrecognised values still get transport security, with no
                                    // client credential.
                                    default:
                                        ((NetHttpsBinding)BINDING).Security.Mode = BasicHttpsSecurityMode.Transport;
                                        ((NetHttpsBinding)BINDING).Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
                                        break;
                                }
                            }
                            ((NetHttpsBinding)BINDING).TransferMode = TransferMode.Buffered;
                            // Both the reliable session and the timestamp handling below happen
                            // only when INACTIVITYTIMEOUT is a non-zero integer.
                            if (int.TryParse(ConfigConstants.ReadValueAttribute(element.Element(
                                    "INACTIVITYTIMEOUT")), out temp) && temp != 0)
                            {
                                var reliableBindingElement = new ReliableSessionBindingElement(true);
                                reliableBindingElement.MaxPendingChannels = MAXPENDINGCHANNELS;
                                ((NetHttpsBinding)BINDING).ReliableSession = new OptionalReliableSession(reliableBindingElement);
                                ((NetHttpsBinding)BINDING).ReliableSession.Enabled = true;
                                ((NetHttpsBinding)BINDING).ReliableSession.InactivityTimeout = TimeSpan.FromSeconds(temp);
                                // An absent, empty or "0" USETIMESTAMP selects the timestamp
                                // change below. Any other text, such as "1", leaves the timestamp
                                // setting alone.
                                string stimestamp = ConfigConstants.ReadValueAttribute(element.Element("USETIMESTAMP"));
                                if (string.IsNullOrEmpty(stimestamp) || stimestamp == "0")
                                {
                                    // The binding's element list is created on demand and searched
                                    // for its security element.
                                    var bindingEle = BINDING.CreateBindingElements();
                                    var secBindingElem = bindingEle.Find<SecurityBindingElement>();
                                    // Some security modes put no SecurityBindingElement in the
                                    // element list, for example plain transport mode; the null
                                    // check skips those.
                                    if (secBindingElem != null)
                                    {
                                        secBindingElem.IncludeTimestamp = false;
                                    }
                                }
                            }
                        }
                        // Every path through the HTTPS case ends here, including the metadata
                        // path, which assigns nothing.
                        break;
                    }
                // Unknown binding names give a null binding without an error; the constructor goes
                // on to parse the address.
                default: BINDING = null; break;

            }
        }

        /// <summary>
        /// Set only by the constructor. It decides whether a TRANSPORT security mode takes effect
        /// for TCP and HTTPS.
        /// </summary>
        private bool _certRequired;
        /// <summary>
        /// The field initializer runs before the constructor body, so the TCP case always copies
        /// 100 into MaxConnections.
        /// </summary>
        int MAXCONNECTIONS = 100;
    }
}
