/*
 * Turns one XML configuration element into the settings a client needs to reach a remote service:
 * the endpoint address with an optional DNS identity, service user and key, a certificate
 * validation mode, retry limits and a ready-built connection binding. The element constructor does
 * all the work in a fixed order: identity first, then credentials, address and retry values, and
 * finally the binding. The binding step runs last because it reads `_certRequired`, which only the
 * identity step sets. Missing text values fall back to defaults, while a missing endpoint address
 * throws.
 */
using System;
using System.Linq;
using System.Net.Security;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.Xml.Linq;
using System.Xml.XPath;


namespace GALVILOR.COMMON.Configuration
{
    /// <summary>
    /// Provides the ability to load configuration info from an xml file
    /// </summary>
    public class ConfigWCFClient : IConfig
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigWCFClient"/> class.
        /// </summary>
        public ConfigWCFClient() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigWCFClient"/> class.
        /// </summary>
        /// <param name="element">The element.</param>
        public ConfigWCFClient(XElement element)
        {
            // Parse Timeout
            int inactivityTimeout;
            // If INACTIVITYTIMEOUT is absent or not a whole number, the ignored TryParse result
            // leaves 0. The binding step reads 0 as "no reliable session settings", so a value
            // such as "600" is needed to turn them on.
            int.TryParse(ConfigConstants.ReadValueAttribute(element.Element("INACTIVITYTIMEOUT")), out inactivityTimeout);

            // Load Identity
            if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element("DNSIDENTITY")))
                && !(ConfigConstants.ReadValueAttribute(element.Element("DNSIDENTITY")).ToUpper().Equals("NONE")))
            {
                // An identity is built only when DNSIDENTITY passes ValidateString and is not
                // "NONE" in any letter case, so "none" or "None" also skip it. It must exist
                // before the address is built below, because the address carries it.
                IDENTITY = EndpointIdentity.CreateDnsIdentity(ConfigConstants.ReadValueAttribute(element.Element("DNSIDENTITY")));
                // This flag is the only thing that lets a NETTCP binding with SECURITYMODE
                // TRANSPORT apply its transport settings; without a DNS identity that case leaves
                // the binding's own security defaults in place.
                _certRequired = true;
            }

            // Load Creds

            if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element("SERVICEUSER"))))
            {
                SERVICEUSER = ConfigConstants.ReadValueAttribute(element.Element("SERVICEUSER"));
            }
            else
            {
                // A missing SERVICEUSER falls back to this fixed user name, so SERVICEUSER is
                // never null after construction.
                SERVICEUSER = "NDSUSER";
            }
            if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element("SERVICEKEY"))))
            {
                SERVICEKEY = ConfigConstants.ReadValueAttribute(element.Element("SERVICEKEY"));
            }
            else
            {
                // SERVICEKEY likewise always gets a value, taking this fixed string when the
                // element is missing or fails ValidateString.
                SERVICEKEY = "<service-key>";
            }

            if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element("CERTIFICATEVALIDATIONMODE"))))
            {
                // The mode is kept as raw text exactly as written, with no upper-casing or parsing
                // into an enum.
                CERTIFICATEVALIDATIONMODE = ConfigConstants.ReadValueAttribute(element.Element("CERTIFICATEVALIDATIONMODE"));
            }
            else
            {
                // "CHAINTRUST" is stored when no mode is configured, so readers of this field always
                // get a string.
                CERTIFICATEVALIDATIONMODE = "CHAINTRUST";
            }

            // Load Endpoint Address
            if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element("ENDPOINTADDRESS"))))
            {
                // With an identity the text goes through the Uri constructor, and without one
                // through the string overload; in both cases malformed address text throws during
                // construction.
                if (IDENTITY != null)
                    ENDPOINTADDRESS = new EndpointAddress(new Uri(ConfigConstants.ReadValueAttribute(element.Element("ENDPOINTADDRESS"))),
                    IDENTITY);
                else
                    ENDPOINTADDRESS = new EndpointAddress(ConfigConstants.ReadValueAttribute(element.Element("ENDPOINTADDRESS")));
            }
            else
            {
                // The endpoint address is the only required value. Without it construction stops
                // here, before any retry value or binding is set.
                throw new Exception("IP Address is required for TCP configuration");
            }

            // Load Max tries
            if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element("MAX_RECONNECTION_TIME"))))
            {
                // Unlike the retry values below, this uses Convert.ToInt32, so non-numeric text
                // throws FormatException instead of falling back to the default.
                MAX_RECONNECTION_TIME = Convert.ToInt32(ConfigConstants.ReadValueAttribute(element.Element("MAX_RECONNECTION_TIME")));
            }
            else
            {
                // The default is 1000 when MAX_RECONNECTION_TIME is absent or fails
                // ValidateString.
                MAX_RECONNECTION_TIME = 1000;
            }
            if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element("RETRYCOUNT"))))
            {
                // TryParse writes 0 into RETRY_COUNT when it fails, so the reset below is what
                // turns text like "abc" into 10 rather than 0. A parsable negative such as "-5" is
                // kept as it is.
                if (!Int32.TryParse(ConfigConstants.ReadValueAttribute(element.Element("RETRYCOUNT")), out RETRY_COUNT))
                {
                    // This restores the default after a failed parse has overwritten the field
                    // with 0.
                    RETRY_COUNT = 10;
                }
            }
            else
            {
                // A missing RETRYCOUNT gives the same default of 10 as an unparsable one.
                RETRY_COUNT = 10;
            }
            if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element("RETRYINTERVAL"))))
            {
                // This works the same way as the retry count: a failed parse writes 0 first, and
                // the next lines replace that 0 with 10.
                if (!Int32.TryParse(ConfigConstants.ReadValueAttribute(element.Element("RETRYINTERVAL")), out RETRY_INTERVAL))
                {
                    // This replaces the 0 left by a failed parse with the default interval.
                    RETRY_INTERVAL = 10;
                }
            }
            else
            {
                // A missing RETRYINTERVAL also gives 10.
                RETRY_INTERVAL = 10;
            }


            // Load Binding
            setBinding(ConfigConstants.ReadValueAttribute(element.Element("BINDING")),
                inactivityTimeout, element);


        }

        /// <summary>
        /// Sets the binding.
        /// </summary>
        /// <param name="binding">The binding.</param>
        /// <param name="timeOut">The time out.</param>
        /// <param name="element">The element.</param>
        private void setBinding(String binding, int timeOut, XElement element)
        {
            // `val` is reused by every TryParse below and is only assigned to a property when that
            // parse succeeds.
            int val;
            // The switch uses the raw BINDING text without upper-casing, unlike SECURITYMODE, so
            // "nettcp" falls through to the default case and leaves BINDING null.
            switch (binding)
            {
                case "NETTCP":
                    // BINDING is typed as the base Binding, so every setting below casts back to
                    // the concrete class that was just created.
                    BINDING = new NetTcpBinding();
                    // Each size is parsed as Int32, so a missing element, non-numeric text or a
                    // number above int.MaxValue leaves the binding's built-in default unchanged.
                    if (Int32.TryParse(ConfigConstants.ReadValueAttribute(element.Element("MAXBUFFERPOOLSIZE")), out val))
                    {
                        ((NetTcpBinding)BINDING).MaxBufferPoolSize = val;
                    }
                    // Because transfer mode is set to Buffered further down, WCF expects
                    // MAXBUFFERSIZE and MAXRECEIVEDMESSAGESIZE to hold matching values when both
                    // are configured.
                    if (Int32.TryParse(ConfigConstants.ReadValueAttribute(element.Element("MAXBUFFERSIZE")), out val))
                    {
                        ((NetTcpBinding)BINDING).MaxBufferSize = val;
                    }
                    if (Int32.TryParse(ConfigConstants.ReadValueAttribute(element.Element("MAXRECEIVEDMESSAGESIZE")), out val))
                    {
                        ((NetTcpBinding)BINDING).MaxReceivedMessageSize = val;
                    }
                    // Timeouts are read as whole seconds, so "30" becomes a TimeSpan of 00:00:30.
                    if (Int32.TryParse(ConfigConstants.ReadValueAttribute(element.Element("SENDTIMEOUT")), out val))
                    {
                        ((NetTcpBinding)BINDING).SendTimeout = TimeSpan.FromSeconds(val);
                    }
                    if (Int32.TryParse(ConfigConstants.ReadValueAttribute(element.Element("RECEIVETIMEOUT")), out val))
                    {
                        ((NetTcpBinding)BINDING).ReceiveTimeout = TimeSpan.FromSeconds(val);
                    }
                    if (Int32.TryParse(ConfigConstants.ReadValueAttribute(element.Element("OPENTIMEOUT")), out val))
                    {
                        ((NetTcpBinding)BINDING).OpenTimeout = TimeSpan.FromSeconds(val);
                    }
                    // There is no else branch here, so if SECURITYMODE is absent or fails
                    // ValidateString, NetTcpBinding keeps its own default security settings,
                    // unlike the HTTP cases below.
                    if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element("SECURITYMODE"))))
                    {
                        // Upper-casing makes "message" and "Message" select the same case.
                        switch (ConfigConstants.ReadValueAttribute(element.Element("SECURITYMODE")).ToUpper())
                        {
                            // In message security the client authenticates with a user name inside
                            // the message, and transport-level protection is turned off.
                            case "MESSAGE":
                                ((NetTcpBinding)BINDING).Security.Mode = SecurityMode.Message;
                                ((NetTcpBinding)BINDING).Security.Message.ClientCredentialType = MessageCredentialType.UserName;
                                ((NetTcpBinding)BINDING).Security.Transport.ClientCredentialType = TcpClientCredentialType.None;
                                ((NetTcpBinding)BINDING).Security.Transport.ProtectionLevel = ProtectionLevel.None;
                                break;
                            // TRANSPORT is honoured only when a DNS identity was configured;
                            // otherwise this case changes nothing and the defaults stay.
                            case "TRANSPORT":
                                // When it applies, the transport is encrypted and signed, with no
                                // client credential at either level.
                                if (_certRequired)
                                {
                                    ((NetTcpBinding)BINDING).Security.Mode = SecurityMode.Transport;
                                    ((NetTcpBinding)BINDING).Security.Message.ClientCredentialType = MessageCredentialType.None;
                                    ((NetTcpBinding)BINDING).Security.Transport.ClientCredentialType = TcpClientCredentialType.None;
                                    ((NetTcpBinding)BINDING).Security.Transport.ProtectionLevel = ProtectionLevel.EncryptAndSign;
                                }
                                break;
                            // All security is turned off at both the message and transport level.
                            case "NONE":
                                ((NetTcpBinding)BINDING).Security.Mode = SecurityMode.None;
                                ((NetTcpBinding)BINDING).Security.Message.ClientCredentialType = MessageCredentialType.None;
                                ((NetTcpBinding)BINDING).Security.Transport.ClientCredentialType = TcpClientCredentialType.None;
                                ((NetTcpBinding)BINDING).Security.Transport.ProtectionLevel = ProtectionLevel.None;
                                break;
                            // Message credentials are set to UserName, but the transport
                            // protection level is not touched here, so it keeps whatever value the
                            // binding already had.
                            case "TRANSPORTWITHMESSAGECREDENTIAL":
                                ((NetTcpBinding)BINDING).Security.Mode = SecurityMode.TransportWithMessageCredential;
                                ((NetTcpBinding)BINDING).Security.Message.ClientCredentialType = MessageCredentialType.UserName;
                                ((NetTcpBinding)BINDING).Security.Transport.ClientCredentialType = TcpClientCredentialType.None;
                                break;
                            // Any unrecognised SECURITYMODE text is treated the same as NONE.
                            default:
                                ((NetTcpBinding)BINDING).Security.Mode = SecurityMode.None;
                                ((NetTcpBinding)BINDING).Security.Message.ClientCredentialType = MessageCredentialType.None;
                                ((NetTcpBinding)BINDING).Security.Transport.ClientCredentialType = TcpClientCredentialType.None;
                                ((NetTcpBinding)BINDING).Security.Transport.ProtectionLevel = ProtectionLevel.None;
                                break;
                        }
                    }
                    ((NetTcpBinding)BINDING).TransferMode = TransferMode.Buffered;
                    // A zero inactivity timeout, which is also what an unparsable value produces,
                    // leaves the reliable session as the binding created it. A value of 600
                    // enables it with a 10-minute inactivity timeout.
                    // Mono leaves the binding's reliable session null.
                    if (timeOut != 0 && ((NetTcpBinding)BINDING).ReliableSession != null)
                    {
                        ((NetTcpBinding)BINDING).ReliableSession.Enabled = true;
                        ((NetTcpBinding)BINDING).ReliableSession.InactivityTimeout = TimeSpan.FromSeconds(timeOut);
                    }
                    break;
                case "HTTP":
                    // The HTTP case reads the same size and timeout elements as NETTCP, with the
                    // same parsing rules.
                    BINDING = new BasicHttpBinding();
                    if (Int32.TryParse(ConfigConstants.ReadValueAttribute(element.Element("MAXBUFFERPOOLSIZE")), out val))
                    {
                        ((BasicHttpBinding)BINDING).MaxBufferPoolSize = val;
                    }
                    if (Int32.TryParse(ConfigConstants.ReadValueAttribute(element.Element("MAXBUFFERSIZE")), out val))
                    {
                        ((BasicHttpBinding)BINDING).MaxBufferSize = val;
                    }
                    if (Int32.TryParse(ConfigConstants.ReadValueAttribute(element.Element("MAXRECEIVEDMESSAGESIZE")), out val))
                    {
                        ((BasicHttpBinding)BINDING).MaxReceivedMessageSize = val;
                    }
                    if (Int32.TryParse(ConfigConstants.ReadValueAttribute(element.Element("SENDTIMEOUT")), out val))
                    {
                        ((BasicHttpBinding)BINDING).SendTimeout = TimeSpan.FromSeconds(val);
                    }
                    if (Int32.TryParse(ConfigConstants.ReadValueAttribute(element.Element("RECEIVETIMEOUT")), out val))
                    {
                        ((BasicHttpBinding)BINDING).ReceiveTimeout = TimeSpan.FromSeconds(val);
                    }
                    if (Int32.TryParse(ConfigConstants.ReadValueAttribute(element.Element("OPENTIMEOUT")), out val))
                    {
                        ((BasicHttpBinding)BINDING).OpenTimeout = TimeSpan.FromSeconds(val);
                    }
                    // Unlike NETTCP, every path through this block sets a security mode, so a
                    // missing SECURITYMODE means no security.
                    if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element("SECURITYMODE"))))
                    {
                        switch (ConfigConstants.ReadValueAttribute(element.Element("SECURITYMODE")).ToUpper())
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
                            // TRANSPORTCREDENTIALONLY exists only for this binding; the same text
                            // given for NETTCP would fall through to its default, which is no
                            // security.
                            case "TRANSPORTCREDENTIALONLY":
                                ((BasicHttpBinding)BINDING).Security.Mode = BasicHttpSecurityMode.TransportCredentialOnly;
                                break;
                            case "TRANSPORTWITHMESSAGECREDENTIAL":
                                ((BasicHttpBinding)BINDING).Security.Mode = BasicHttpSecurityMode.TransportWithMessageCredential;
                                break;
                            // Unknown text falls back to no security, the same as the else branch.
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
                    break;
                case "WSDUALHTTP":
                    // This binding class has no MaxBufferSize setting, so MAXBUFFERSIZE is not
                    // read here.
                    BINDING = new WSDualHttpBinding();
                    if (Int32.TryParse(ConfigConstants.ReadValueAttribute(element.Element("MAXBUFFERPOOLSIZE")), out val))
                    {
                        ((WSDualHttpBinding)BINDING).MaxBufferPoolSize = val;
                    }
                    if (Int32.TryParse(ConfigConstants.ReadValueAttribute(element.Element("MAXRECEIVEDMESSAGESIZE")), out val))
                    {
                        ((WSDualHttpBinding)BINDING).MaxReceivedMessageSize = val;
                    }
                    if (Int32.TryParse(ConfigConstants.ReadValueAttribute(element.Element("SENDTIMEOUT")), out val))
                    {
                        ((WSDualHttpBinding)BINDING).SendTimeout = TimeSpan.FromSeconds(val);
                    }
                    if (Int32.TryParse(ConfigConstants.ReadValueAttribute(element.Element("RECEIVETIMEOUT")), out val))
                    {
                        ((WSDualHttpBinding)BINDING).ReceiveTimeout = TimeSpan.FromSeconds(val);
                    }
                    if (Int32.TryParse(ConfigConstants.ReadValueAttribute(element.Element("OPENTIMEOUT")), out val))
                    {
                        ((WSDualHttpBinding)BINDING).OpenTimeout = TimeSpan.FromSeconds(val);
                    }
                    // Only MESSAGE and NONE are recognised; any other text, or a missing value,
                    // gives no security.
                    if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element("SECURITYMODE"))))
                    {
                        switch (ConfigConstants.ReadValueAttribute(element.Element("SECURITYMODE")).ToUpper())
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
                    {
                        ((WSDualHttpBinding)BINDING).Security.Mode = WSDualHttpSecurityMode.None;
                    }
                    // A non-zero inactivity timeout also turns on transaction flow and ordered
                    // delivery. Unlike NETTCP and NETHTTPS, it does not set
                    // ReliableSession.Enabled.
                    if (timeOut != 0)
                    {
                        ((WSDualHttpBinding)BINDING).TransactionFlow = true;
                        // Mono leaves the binding's reliable session null.
                        if (((WSDualHttpBinding)BINDING).ReliableSession != null)
                        {
                            ((WSDualHttpBinding)BINDING).ReliableSession.Ordered = true;
                            ((WSDualHttpBinding)BINDING).ReliableSession.InactivityTimeout = TimeSpan.FromSeconds(timeOut);
                        }
                    }
                    break;
                case "NETHTTPS":
                    // This case reads sizes and timeouts the same way as WSDUALHTTP and likewise
                    // does not read MAXBUFFERSIZE.
                    BINDING = new NetHttpsBinding();
                    if (Int32.TryParse(ConfigConstants.ReadValueAttribute(element.Element("MAXBUFFERPOOLSIZE")), out val))
                    {
                        ((NetHttpsBinding)BINDING).MaxBufferPoolSize = val;
                    }
                    if (Int32.TryParse(ConfigConstants.ReadValueAttribute(element.Element("MAXRECEIVEDMESSAGESIZE")), out val))
                    {
                        ((NetHttpsBinding)BINDING).MaxReceivedMessageSize = val;
                    }
                    if (Int32.TryParse(ConfigConstants.ReadValueAttribute(element.Element("SENDTIMEOUT")), out val))
                    {
                        ((NetHttpsBinding)BINDING).SendTimeout = TimeSpan.FromSeconds(val);
                    }
                    if (Int32.TryParse(ConfigConstants.ReadValueAttribute(element.Element("RECEIVETIMEOUT")), out val))
                    {
                        ((NetHttpsBinding)BINDING).ReceiveTimeout = TimeSpan.FromSeconds(val);
                    }
                    if (Int32.TryParse(ConfigConstants.ReadValueAttribute(element.Element("OPENTIMEOUT")), out val))
                    {
                        ((NetHttpsBinding)BINDING).OpenTimeout = TimeSpan.FromSeconds(val);
                    }
                    // Every path here ends in Transport or TransportWithMessageCredential, so this
                    // binding never runs without security, even when SECURITYMODE is missing or
                    // says NONE.
                    if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element("SECURITYMODE"))))
                    {
                        switch (ConfigConstants.ReadValueAttribute(element.Element("SECURITYMODE")).ToUpper())
                        {
                            case "TRANSPORT":
                                ((NetHttpsBinding)BINDING).Security.Mode = BasicHttpsSecurityMode.Transport;
                                break;
                            case "TRANSPORTWITHMESSAGECREDENTIAL":
                                ((NetHttpsBinding)BINDING).Security.Mode = BasicHttpsSecurityMode.TransportWithMessageCredential;
                                break;
                            default:
                                ((NetHttpsBinding)BINDING).Security.Mode = BasicHttpsSecurityMode.Transport;
                                break;
                        }
                    }
                    else
                    {
                        ((NetHttpsBinding)BINDING).Security.Mode = BasicHttpsSecurityMode.Transport;
                    }
                    // Here the inactivity timeout enables an ordered reliable session, for example
                    // "120" gives a two-minute inactivity timeout.
                    // Mono leaves the binding's reliable session null.
                    if (timeOut != 0 && ((NetHttpsBinding)BINDING).ReliableSession != null)
                    {
                        ((NetHttpsBinding)BINDING).ReliableSession.Enabled = true;
                        ((NetHttpsBinding)BINDING).ReliableSession.Ordered = true;
                        ((NetHttpsBinding)BINDING).ReliableSession.InactivityTimeout = TimeSpan.FromSeconds(timeOut);
                    }
                    break;
                case "MEXHTTP":
                    // MEXHTTP gets a dual HTTP binding with security off and ignores every size,
                    // timeout and inactivity setting in the element.
                    BINDING = new System.ServiceModel.WSDualHttpBinding();
                    ((WSDualHttpBinding)BINDING).Security.Mode = WSDualHttpSecurityMode.None;
                    break;
                default:
                    // Any other BINDING text, or none at all, leaves BINDING null while every
                    // other field is still filled in, so code using this object must check BINDING
                    // before opening a channel.
                    BINDING = null;
                    break;
            }
        }

        /// <summary>
        /// WCF binding instance.
        /// </summary>
        public Binding BINDING;

        /// <summary>
        /// WCF Endpoint DNS Identity.
        /// If this is null, then the certificates will be not verified for equality
        /// </summary>
        public EndpointIdentity IDENTITY;

        /// <summary>
        /// WCF Endpoint Address - IP.
        /// </summary>
        public EndpointAddress ENDPOINTADDRESS;

        /// <summary>
        /// WCF Service User - Used for credentials.
        /// </summary>
        public string SERVICEUSER;

        /// <summary>
        /// WCF Service Key - Used for credentials.
        /// </summary>
        public string SERVICEKEY;

        /// <summary>
        /// WCF Service Certificate validation mode.
        /// </summary>
        public string CERTIFICATEVALIDATIONMODE;

        /// <summary>
        /// Check certificate requirements - Transport Security Only.
        /// </summary>
        private bool _certRequired = false;

        /// <summary>
        /// Timeout Value.
        /// </summary>
        public int MAX_RECONNECTION_TIME;

        /// <summary>
        /// WCF Retry count
        /// </summary>
        public int RETRY_COUNT;

        /// <summary>
        /// Wait Indterval between WCF tries.
        /// </summary>
        public int RETRY_INTERVAL;        
    }
}
