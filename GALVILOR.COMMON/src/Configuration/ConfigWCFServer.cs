/*
 * Builds a server hosting description from one XML element and later pushes its concurrency limits
 * onto a live WCF host. The constructor reads the policy version, the optional metadata endpoint
 * and the identity block, then the required assembly, contract and service names, the flags and
 * the numeric limits, and finally the endpoint list. Endpoints are read last because each one
 * receives the identity flag decided earlier. Any failure is logged and rethrown, so a half-read
 * object never reaches the caller. After construction, configureThrottling copies the call,
 * session and connection limits into the host's throttling behavior.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel.Channels;

namespace GALVILOR.COMMON.Configuration
{
    public class ConfigWCFServer : IConfig
    {
        /// <summary>
        /// Stays null until readBindings runs at the end of the constructor; afterwards it is a
        /// list, empty when no endpoint elements exist.
        /// </summary>
        public List<WCFServerEndpoint> WCFENDPOINT;
        /// <summary>
        /// Null whenever IsMexRequired is false, so callers should test the flag before using it.
        /// </summary>
        public WCFServerEndpoint MEXENDPOINT;
        public bool IsMexRequired = false;
        public string IDENTITY = string.Empty;
        public bool IsIdentityRequired = false;
        public bool HTTPGETENABLED = false;
        public string ASSEMBLYNAME;
        public string ASSEMBLYNAME2;
        public string CONTRACTNAME;
        public string SERVICE;
        public string USERNAMEPASSWORDVALIDATIONMODE;
        public string STORELOCATION;
        public string STORENAME;
        public string X509FINDTYPE;
        public string X509REVOCATIONMODE;
        public string CERTIFICATEVALIDATIONMODE;
        public string CERTIFICATEPATH;
        public string CERTIFICATEKEY;
        public string CERTIFICATEEXPORTTYPE;
        /// <summary>
        /// Stays Default unless the POLICYVERSION value exactly matches one of the names handled in
        /// setPolicy.
        /// </summary>
        public PolicyVersion POLICYVERSION = PolicyVersion.Default;
        /// <summary>
        /// Used as MaxConcurrentInstances in configureThrottling, not as a session limit.
        /// </summary>
        public int MAXCONNECTIONS = 100;
        /// <summary>
        /// Parsed here but never applied by configureThrottling.
        /// </summary>
        public int HEARTBEATINTERVAL = 30000;
        public int MAXCONCURRENTCALLS = 50;
        public int MAXCONCURRENTSESSIONS = 100;
        public bool ISWEBSOCKETSERVICE = false;

        public ConfigWCFServer(XElement element)
        {
            try
            {
                // A POLICYVERSION value that fails ValidateString leaves the Default set by the
                // field initializer.
                if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element("POLICYVERSION"))))
                {
                    this.setPolicy(ConfigConstants.ReadValueAttribute(element.Element("POLICYVERSION")));
                }

                if (element.Element("MEXENDPOINT") != null)
                {
                    // The flags differ from the ones used in readBindings: the metadata endpoint
                    // gets false for the identity flag and true for the last argument.
                    MEXENDPOINT = new WCFServerEndpoint(element.Element("MEXENDPOINT"),false,true);
                    IsMexRequired = true;
                }
                else
                {
                    IsMexRequired = false;
                }
                
                // The comparison is case-insensitive through ToUpper, so "none", "None" and "NONE"
                // all turn identity off and leave every certificate field below null.
                if (element.Element("IDENTITY") != null && !ConfigConstants.ReadValueAttribute(element.Element("IDENTITY")).ToUpper().Equals("NONE"))
                {
                    // Each setting in this block falls back to a fixed default when its value
                    // fails ValidateString, so an IDENTITY element with nothing else still yields
                    // a full certificate setup.
                    if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element("IDENTITY"))))
                        IDENTITY = ConfigConstants.ReadValueAttribute(element.Element("IDENTITY"));
                    else IDENTITY = "GALVILOR SERVER";

                    if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element("USERNAMEPASSWORDVALIDATIONMODE"))))
                        USERNAMEPASSWORDVALIDATIONMODE = ConfigConstants.ReadValueAttribute(element.Element("USERNAMEPASSWORDVALIDATIONMODE"));
                    else USERNAMEPASSWORDVALIDATIONMODE = "CUSTOM";

                    if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element("STORELOCATION"))))
                        STORELOCATION = ConfigConstants.ReadValueAttribute(element.Element("STORELOCATION"));
                    else STORELOCATION = "CURRENTUSER";

                    if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element("STORENAME"))))
                        STORENAME = ConfigConstants.ReadValueAttribute(element.Element("STORENAME"));
                    else STORENAME = "MY";

                    if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element("X509FINDTYPE"))))
                        X509FINDTYPE = ConfigConstants.ReadValueAttribute(element.Element("X509FINDTYPE"));
                    else X509FINDTYPE = "FINDBYSUBJECTNAME";

                    if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element("X509REVOCATIONMODE"))))
                        X509REVOCATIONMODE = ConfigConstants.ReadValueAttribute(element.Element("X509REVOCATIONMODE"));
                    else X509REVOCATIONMODE = "NOCHECK";

                    if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element("CERTIFICATEVALIDATIONMODE"))))
                        CERTIFICATEVALIDATIONMODE = ConfigConstants.ReadValueAttribute(element.Element("CERTIFICATEVALIDATIONMODE"));
                    else CERTIFICATEVALIDATIONMODE = "CHAINTRUST";

                    if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element("CERTIFICATEEXPORTTYPE"))))
                        CERTIFICATEEXPORTTYPE = ConfigConstants.ReadValueAttribute(element.Element("CERTIFICATEEXPORTTYPE"));
                    else CERTIFICATEEXPORTTYPE = "CUSTOM";

                    if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element("CERTIFICATEPATH"))))
                        CERTIFICATEPATH = ConfigConstants.ReadValueAttribute(element.Element("CERTIFICATEPATH"));
                    else CERTIFICATEPATH = "C:\\NDS\\OM\\Cert\\";
                    
                    if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element("CERTIFICATEKEY"))))
                        CERTIFICATEKEY = ConfigConstants.ReadValueAttribute(element.Element("CERTIFICATEKEY"));
                    else CERTIFICATEKEY = "";

                    // Set only after every certificate field has a value; readBindings later
                    // passes this flag to each endpoint.
                    IsIdentityRequired = true;
                }
                else
                {
                    IDENTITY = string.Empty;
                    IsIdentityRequired = false;
                }

                // These three checks throw, and the exception goes through the catch below, so a
                // missing assembly, contract or service name stops construction.
                if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element("ASSEMBLYNAME"))))
                    ASSEMBLYNAME = ConfigConstants.ReadValueAttribute(element.Element("ASSEMBLYNAME"));
                else throw new Exception("Assembly Name field required for Service configuration");

                // Unlike the first assembly name, this value is taken as read without validation
                // or a default.
                ASSEMBLYNAME2 = ConfigConstants.ReadValueAttribute(element.Element("ASSEMBLYNAME2"));

                if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element("CONTRACT"))))
                    CONTRACTNAME = ConfigConstants.ReadValueAttribute(element.Element("CONTRACT"));
                else throw new Exception("Contract Name field required for Service configuration");

                if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element("SERVICE"))))
                    SERVICE = ConfigConstants.ReadValueAttribute(element.Element("SERVICE"));
                else throw new Exception("Serice field required for Service configuration");

                // Only the exact text "1" enables the flag, so "true" or "yes" give false; a value
                // that fails validation keeps the initializer's false.
                if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element("HTTPGETENABLED"))))
                    HTTPGETENABLED = ConfigConstants.ReadValueAttribute(element.Element("HTTPGETENABLED")) == "1";

                if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element("ISWEBSOCKETSERVICE"))))
                    ISWEBSOCKETSERVICE = ConfigConstants.ReadValueAttribute(element.Element("ISWEBSOCKETSERVICE")) == "1";
                else ISWEBSOCKETSERVICE = false;

                // One variable is reused for every parse; a value that does not parse leaves the
                // field's initializer in place, so "abc" for MAXCONNECTIONS keeps 100, while "-5"
                // is accepted as it is.
                int parsedValue;
                if (int.TryParse(ConfigConstants.ReadValueAttribute(element.Element("MAXCONNECTIONS")), out parsedValue))
                    MAXCONNECTIONS = parsedValue;
                if (int.TryParse(ConfigConstants.ReadValueAttribute(element.Element("MAXCONCURRENTCALLS")), out parsedValue))
                    MAXCONCURRENTCALLS = parsedValue;
                if (int.TryParse(ConfigConstants.ReadValueAttribute(element.Element("MAXCONCURRENTSESSIONS")), out parsedValue))
                    MAXCONCURRENTSESSIONS = parsedValue;
                if (int.TryParse(ConfigConstants.ReadValueAttribute(element.Element("HEARTBEATINTERVAL")), out parsedValue))
                    HEARTBEATINTERVAL = parsedValue;

                // Must stay after the identity block, because each endpoint is built with the
                // IsIdentityRequired value decided above.
                readBindings(element);
            }
            catch(Exception Ex)
            {
                // Logging comes first, so the failure is recorded even if the caller catches the
                // rethrown exception.
                CommonMethods.LogToEventViewer(Ex);
                throw Ex;
            }
        }

        public void configureThrottling(ServiceHost _host)
        {
            // An existing throttling behavior is reused rather than added a second time, since the
            // host's behavior collection holds one instance per behavior type.
            ServiceThrottlingBehavior throttlingBehaviour = _host.Description.Behaviors.Find<ServiceThrottlingBehavior>();
            if (throttlingBehaviour == null)
            {
                throttlingBehaviour = new ServiceThrottlingBehavior();
                throttlingBehaviour.MaxConcurrentCalls = MAXCONCURRENTCALLS;
                throttlingBehaviour.MaxConcurrentSessions = MAXCONCURRENTSESSIONS;
                // Both branches write the same three values, so the result does not depend on
                // whether a throttling behavior already existed.
                throttlingBehaviour.MaxConcurrentInstances = MAXCONNECTIONS;

                _host.Description.Behaviors.Add(throttlingBehaviour);
            }
            else
            {
                throttlingBehaviour.MaxConcurrentCalls = MAXCONCURRENTCALLS;
                throttlingBehaviour.MaxConcurrentSessions = MAXCONCURRENTSESSIONS;
                throttlingBehaviour.MaxConcurrentInstances = MAXCONNECTIONS;
            }
        }

        private void setPolicy(string policyVersion)
        {
            // Matching is exact and case-sensitive, so "policy12" or an unknown name falls through
            // to Default.
            switch (policyVersion)
            {
                case "Policy12":
                    this.POLICYVERSION = PolicyVersion.Policy12;
                    break;
                case "Policy15":
                    this.POLICYVERSION = PolicyVersion.Policy15;
                    break;
                default:
                    this.POLICYVERSION = PolicyVersion.Default;
                    break;
            }
        }

        private void readBindings(XElement element)
        {
            WCFENDPOINT = new List<WCFServerEndpoint>();
            // Descendants matches at any depth, so WCFENDPOINT elements nested anywhere under any
            // WCFENDPOINTS element are all collected, in document order.
            var bindingsElements = element.Descendants("WCFENDPOINTS").Descendants("WCFENDPOINT");
            foreach (var endpoint in bindingsElements)
            {
                // Each regular endpoint gets the identity flag and false for the last argument,
                // the reverse of the metadata endpoint's arguments.
                WCFENDPOINT.Add(new WCFServerEndpoint(endpoint, IsIdentityRequired, false));
            }
        }
    }
}
