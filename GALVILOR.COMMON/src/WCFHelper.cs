/*
 * Hosts a WCF service whose contract and implementation types are loaded by name from assemblies
 * listed in a ConfigWCFServer, and builds WCF client proxies from a ConfigWCFClient. hostService
 * resolves the types and builds either a WebSocketHost or a plain ServiceHost. It then adds
 * endpoints, user-name and certificate credentials, metadata and throttling, and opens the host.
 * The host and a readable list of its addresses stay in instance fields, so ToString and closeHost
 * act on them later. The static getWCFClient overloads do not touch that state and return a
 * channel, which is duplex when an InstanceContext is passed.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using GALVILOR.COMMON.Configuration;
using System.Net;
using System.IdentityModel.Tokens;
using System.Security.Cryptography;
using System.IdentityModel.Selectors;

namespace GALVILOR.COMMON
{
    /// <summary>
    /// One instance owns at most one live host at a time. Calling hostService again replaces _host
    /// without closing the earlier one.
    /// </summary>
    public class WCFHelper
    {
        /// <summary>
        /// Set by hostService and closed by closeHost. It is null until hostService gets far enough
        /// to construct a host.
        /// </summary>
        ServiceHost _host;
        Assembly _serviceAssembly;
        /// <summary>
        /// Optional second assembly. When it loads, the service implementation type is taken from
        /// it instead of the contract assembly.
        /// </summary>
        Assembly _serviceAssembly2;
        Type _service;
        Type _contract;
        /// <summary>
        /// Accumulates one "ready at" line per endpoint. It is never reset, so a second hostService
        /// call appends to the first call's text.
        /// </summary>
        String _hostingDetails;

        /// <summary>
        /// Returns true when the host opens. Any failure is rethrown to the caller, so callers get
        /// either true or an exception. MemberName is appended to endpoint addresses only in the
        /// non-WebSocket branch.
        /// </summary>
        public bool hostService(ConfigWCFServer configServer, string MemberName)
        {
            bool returnValue = true;
            ConfigWCFServer _configServer = configServer;
            try
            {
                _serviceAssembly = Assembly.Load(_configServer.ASSEMBLYNAME);
                try
                {
                    // A missing or unloadable second assembly is not an error: its exception is
                    // swallowed and the field keeps its earlier value, which is null on a first
                    // call.
                    _serviceAssembly2 = Assembly.Load(_configServer.ASSEMBLYNAME2);
                }
                catch (Exception ex)
                {
                }
                // Assembly.GetType returns null for an unknown name. The resulting failure then
                // surfaces later, when the host or endpoint is built, not here.
                _contract = _serviceAssembly.GetType(_configServer.CONTRACTNAME);
                // Picks where the implementation type lives. With no second assembly, contract and
                // service must both be found in ASSEMBLYNAME.
                if (_serviceAssembly2 == null)
                {
                    _service = _serviceAssembly.GetType(_configServer.SERVICE);
                }
                else
                {
                    _service = _serviceAssembly2.GetType(_configServer.SERVICE);
                }
                // The WebSocket branch uses WCFENDPOINT[0] as the WebSocket address and, at most,
                // WCFENDPOINT[1] as an extra typed endpoint. Entries beyond index 1 are ignored
                // here.
                if (_configServer.ISWEBSOCKETSERVICE == true)
                {

                    Uri[] _wsEndPoint = new Uri[] { _configServer.WCFENDPOINT[0].ENDPOINTADDRESS };
                    _host = new Microsoft.ServiceModel.WebSockets.WebSocketHost(_service, _wsEndPoint);

                    System.ServiceModel.Channels.Binding _binding;
                    // The scheme comparison is an exact string match on the Uri scheme, which Uri
                    // normalises to lower case. An https address turns transport security on for
                    // the WebSocket binding.
                    if (_configServer.WCFENDPOINT[0].ENDPOINTADDRESS.GetComponents(UriComponents.Scheme, UriFormat.SafeUnescaped).ToString() == "https")
                    {
                        // The two 8192 values are passed as the binding's buffer sizes. Both
                        // branches use the same sizes and differ only in the security flag.
                        _binding = Microsoft.ServiceModel.WebSockets.WebSocketHost.CreateWebSocketBinding(true, 8192, 8192, null);

                    }
                    else
                    {
                        _binding = Microsoft.ServiceModel.WebSockets.WebSocketHost.CreateWebSocketBinding(false, 8192, 8192, null);
                    }
                    ((Microsoft.ServiceModel.WebSockets.WebSocketHost)_host).AddWebSocketEndpoint(_binding);

                    // Only with a second configured endpoint does the host also expose the named
                    // contract over that endpoint's own binding and address.
                    if (_configServer.WCFENDPOINT.Count > 1)
                    {
                        _host.AddServiceEndpoint(_contract, _configServer.WCFENDPOINT[1].BINDING, _configServer.WCFENDPOINT[1].ENDPOINTADDRESS);
                        _hostingDetails += string.Format("The {0} service is ready at {1}", configServer.ASSEMBLYNAME, _configServer.WCFENDPOINT[1].ENDPOINTADDRESS) + Environment.NewLine;
                    }
                    // Lines are built with trailing newlines, so the TrimEnd below removes the
                    // last one. For two endpoints the text is two lines with no newline at the
                    // end.
                    _hostingDetails += string.Format("The service is ready at {0}", _configServer.WCFENDPOINT[0].ENDPOINTADDRESS) + Environment.NewLine;
                    _hostingDetails = _hostingDetails.TrimEnd(Environment.NewLine.ToCharArray());
                    // HttpGetEnabled comes straight from config. The behavior is only attached to
                    // the host further down, after credentials are set.
                    ServiceMetadataBehavior mb = new ServiceMetadataBehavior();
                    mb.HttpGetEnabled = _configServer.HTTPGETENABLED;
                    // Throttling settings are applied to the host by the config object itself,
                    // before the host is opened.
                    _configServer.configureThrottling(_host);
                    // Credentials are configured only when identity is required. Otherwise the
                    // host keeps WCF's default credential settings.
                    if (_configServer.IsIdentityRequired == true)
                    {
                        _host.Credentials.UserNameAuthentication.UserNamePasswordValidationMode = CommonMethods.GetUserNamePasswordValidationMode(_configServer.USERNAMEPASSWORDVALIDATIONMODE);
                        _host.Credentials.UserNameAuthentication.CustomUserNamePasswordValidator = new ServiceAuthValidation();

                        // The exact string "CUSTOM" loads the service certificate from a file with
                        // its password and the Exportable key flag. Any other value, including
                        // null, finds it in a certificate store instead.
                        if (_configServer.CERTIFICATEEXPORTTYPE == "CUSTOM")
                        {
                            X509Certificate2 cert;
                            cert = new X509Certificate2(_configServer.CERTIFICATEPATH, _configServer.CERTIFICATEKEY, X509KeyStorageFlags.Exportable);
                            _host.Credentials.ServiceCertificate.Certificate = cert;
                        }
                        else
                        {
                            // Store location, store name and find type are mapped from config
                            // strings by CommonMethods. IDENTITY is the value searched for in the
                            // store.
                            _host.Credentials.ServiceCertificate.SetCertificate(CommonMethods.GetCertificateStoreLocation(_configServer.STORELOCATION), CommonMethods.GetCertificateStoreName(_configServer.STORENAME), CommonMethods.GetCertificateFindType(_configServer.X509FINDTYPE), _configServer.IDENTITY);
                        }
                        // The match is case-sensitive, so "chaintrust" or an unset value falls to
                        // the default. Unknown values therefore mean ChainTrust, and "NONE" turns
                        // client certificate validation off.
                        switch (_configServer.CERTIFICATEVALIDATIONMODE)
                        {
                            case "CHAINTRUST":
                                _host.Credentials.ClientCertificate.Authentication.CertificateValidationMode = System.ServiceModel.Security.X509CertificateValidationMode.ChainTrust;
                                break;
                            case "CUSTOM":
                                _host.Credentials.ClientCertificate.Authentication.CertificateValidationMode = System.ServiceModel.Security.X509CertificateValidationMode.Custom;
                                break;
                            case "NONE":
                                _host.Credentials.ClientCertificate.Authentication.CertificateValidationMode = System.ServiceModel.Security.X509CertificateValidationMode.None;
                                break;
                            case "PEERORCHAINTRUST":
                                _host.Credentials.ClientCertificate.Authentication.CertificateValidationMode = System.ServiceModel.Security.X509CertificateValidationMode.PeerOrChainTrust;
                                break;
                            case "PEERTRUST":
                                _host.Credentials.ClientCertificate.Authentication.CertificateValidationMode = System.ServiceModel.Security.X509CertificateValidationMode.PeerTrust;
                                break;
                            default:
                                _host.Credentials.ClientCertificate.Authentication.CertificateValidationMode = System.ServiceModel.Security.X509CertificateValidationMode.ChainTrust;
                                break;
                        }
                        // Unknown or differently cased revocation values fall back to NoCheck, so
                        // revocation is only checked when "OFFLINE" or "ONLINE" is given exactly.
                        switch (_configServer.X509REVOCATIONMODE)
                        {
                            case "NOCHECK":
                                _host.Credentials.ClientCertificate.Authentication.RevocationMode = X509RevocationMode.NoCheck;
                                break;
                            case "OFFLINE":
                                _host.Credentials.ClientCertificate.Authentication.RevocationMode = X509RevocationMode.Offline;
                                break;
                            case "ONLINE":
                                _host.Credentials.ClientCertificate.Authentication.RevocationMode = X509RevocationMode.Online;
                                break;
                            default:
                                _host.Credentials.ClientCertificate.Authentication.RevocationMode = X509RevocationMode.NoCheck;
                                break;
                        }
                    }
                    // Behaviors, endpoints and credentials must all be in place before Open,
                    // because the host's description is fixed once it opens.
                    _host.Description.Behaviors.Add(mb);
                    if (_configServer.IsMexRequired == true)
                    {
                        // The metadata exchange endpoint uses its own binding and address from
                        // MEXENDPOINT, separate from the service endpoints.
                        _host.AddServiceEndpoint(typeof(IMetadataExchange), _configServer.MEXENDPOINT.BINDING, _configServer.MEXENDPOINT.ENDPOINTADDRESS);
                    }
                    _host.Open();
                }
                else
                {
                    // The plain host has no base addresses, so every endpoint address below must
                    // be absolute.
                    _host = new ServiceHost(_service);
                    foreach (WCFServerEndpoint _endPoint in _configServer.WCFENDPOINT)
                    {
                        // Each configured address gets MemberName and a slash appended. For
                        // example, an address ending in "svc/" with MemberName "M01" becomes an
                        // endpoint ending in "svc/M01/".
                        _host.AddServiceEndpoint(_contract, _endPoint.BINDING, _endPoint.ENDPOINTADDRESS + MemberName + "/");
                        _hostingDetails += string.Format("The service is ready at {0}", _endPoint.ENDPOINTADDRESS + MemberName + "/") + Environment.NewLine;
                    }
                    _hostingDetails = _hostingDetails.TrimEnd(Environment.NewLine.ToCharArray());

                    ServiceMetadataBehavior mb = new ServiceMetadataBehavior();
                    mb.HttpGetEnabled = _configServer.HTTPGETENABLED;
                    _configServer.configureThrottling(_host);
                    // The credential, validation-mode and revocation mapping here matches the
                    // WebSocket branch, including the ChainTrust and NoCheck fallbacks for unknown
                    // strings.
                    if (_configServer.IsIdentityRequired == true)
                    {
                        _host.Credentials.UserNameAuthentication.UserNamePasswordValidationMode = CommonMethods.GetUserNamePasswordValidationMode(_configServer.USERNAMEPASSWORDVALIDATIONMODE);
                        _host.Credentials.UserNameAuthentication.CustomUserNamePasswordValidator = new ServiceAuthValidation();

                        if (_configServer.CERTIFICATEEXPORTTYPE == "CUSTOM")
                        {
                            X509Certificate2 cert;
                            cert = new X509Certificate2(_configServer.CERTIFICATEPATH, _configServer.CERTIFICATEKEY, X509KeyStorageFlags.Exportable);
                            _host.Credentials.ServiceCertificate.Certificate = cert;
                        }
                        else
                        {
                            _host.Credentials.ServiceCertificate.SetCertificate(CommonMethods.GetCertificateStoreLocation(_configServer.STORELOCATION), CommonMethods.GetCertificateStoreName(_configServer.STORENAME), CommonMethods.GetCertificateFindType(_configServer.X509FINDTYPE), _configServer.IDENTITY);
                        }
                        switch (_configServer.CERTIFICATEVALIDATIONMODE)
                        {
                            case "CHAINTRUST":
                                _host.Credentials.ClientCertificate.Authentication.CertificateValidationMode = System.ServiceModel.Security.X509CertificateValidationMode.ChainTrust;
                                break;
                            case "CUSTOM":
                                _host.Credentials.ClientCertificate.Authentication.CertificateValidationMode = System.ServiceModel.Security.X509CertificateValidationMode.Custom;
                                break;
                            case "NONE":
                                _host.Credentials.ClientCertificate.Authentication.CertificateValidationMode = System.ServiceModel.Security.X509CertificateValidationMode.None;
                                break;
                            case "PEERORCHAINTRUST":
                                _host.Credentials.ClientCertificate.Authentication.CertificateValidationMode = System.ServiceModel.Security.X509CertificateValidationMode.PeerOrChainTrust;
                                break;
                            case "PEERTRUST":
                                _host.Credentials.ClientCertificate.Authentication.CertificateValidationMode = System.ServiceModel.Security.X509CertificateValidationMode.PeerTrust;
                                break;
                            default:
                                _host.Credentials.ClientCertificate.Authentication.CertificateValidationMode = System.ServiceModel.Security.X509CertificateValidationMode.ChainTrust;
                                break;
                        }
                        switch (_configServer.X509REVOCATIONMODE)
                        {
                            case "NOCHECK":
                                _host.Credentials.ClientCertificate.Authentication.RevocationMode = X509RevocationMode.NoCheck;
                                break;
                            case "OFFLINE":
                                _host.Credentials.ClientCertificate.Authentication.RevocationMode = X509RevocationMode.Offline;
                                break;
                            case "ONLINE":
                                _host.Credentials.ClientCertificate.Authentication.RevocationMode = X509RevocationMode.Online;
                                break;
                            default:
                                _host.Credentials.ClientCertificate.Authentication.RevocationMode = X509RevocationMode.NoCheck;
                                break;
                        }
                    }
                    _host.Description.Behaviors.Add(mb);

                    if (_configServer.IsMexRequired == true)
                    {
                        _host.AddServiceEndpoint(typeof(IMetadataExchange), _configServer.MEXENDPOINT.BINDING, _configServer.MEXENDPOINT.ENDPOINTADDRESS);
                    }
                    // Open throws if any endpoint, certificate lookup or binding is invalid. The
                    // catch below passes that exception on to the caller.
                    _host.Open();
                }
            }
            catch (Exception ex)
            {
                returnValue = false;
                throw ex;
            }
            return returnValue;
        }

        /// <summary>
        /// Returns the accumulated endpoint summary, or null if hostService never appended
        /// anything.
        /// </summary>
        public override string ToString()
        {
            return _hostingDetails;
        }

        /// <summary>
        /// Builds a one-way channel from client config. The config must really be a
        /// ConfigWCFClient: the cast sits outside the try and throws InvalidCastException for any
        /// other IConfig.
        /// </summary>
        public static T getWCFClient<T>(IConfig _configClient)
        {
            T returnValue;
            returnValue = default(T);
            ConfigWCFClient _configWCFClient = (ConfigWCFClient)_configClient;
            try
            {
                ChannelFactory<T> cf = new ChannelFactory<T>(_configWCFClient.BINDING, _configWCFClient.ENDPOINTADDRESS);
                // A non-null IDENTITY is the switch for sending user name and password and for
                // setting how the server's certificate is validated. With it null, the factory
                // keeps its defaults.
                if (_configWCFClient.IDENTITY != null)
                {
                    cf.Credentials.UserName.UserName = _configWCFClient.SERVICEUSER;
                    cf.Credentials.UserName.Password = _configWCFClient.SERVICEKEY;
                    // Same case-sensitive mapping as on the host side: unknown or differently
                    // cased strings give ChainTrust.
                    switch (_configWCFClient.CERTIFICATEVALIDATIONMODE)
                    {
                        case "CHAINTRUST":
                            cf.Credentials.ServiceCertificate.Authentication.CertificateValidationMode = System.ServiceModel.Security.X509CertificateValidationMode.ChainTrust;
                            break;
                        case "CUSTOM":
                            cf.Credentials.ServiceCertificate.Authentication.CertificateValidationMode = System.ServiceModel.Security.X509CertificateValidationMode.Custom;
                            break;
                        case "NONE":
                            cf.Credentials.ServiceCertificate.Authentication.CertificateValidationMode = System.ServiceModel.Security.X509CertificateValidationMode.None;
                            break;
                        case "PEERORCHAINTRUST":
                            cf.Credentials.ServiceCertificate.Authentication.CertificateValidationMode = System.ServiceModel.Security.X509CertificateValidationMode.PeerOrChainTrust;
                            break;
                        case "PEERTRUST":
                            cf.Credentials.ServiceCertificate.Authentication.CertificateValidationMode = System.ServiceModel.Security.X509CertificateValidationMode.PeerTrust;
                            break;
                        default:
                            cf.Credentials.ServiceCertificate.Authentication.CertificateValidationMode = System.ServiceModel.Security.X509CertificateValidationMode.ChainTrust;
                            break;
                    }
                    // ServicePointManager's callback is process-wide, so setting it affects every
                    // later HTTPS connection in the application domain, not just this channel.
                    ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(IgnoreCertificateErrorHandler);
                }
                // The factory is not kept, so the returned channel is the caller's only handle. It
                // is cast to T to close or abort it.
                returnValue = cf.CreateChannel();
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return returnValue;
        }

        /// <summary>
        /// Duplex variant: the InstanceContext carries the object that receives callbacks from the
        /// service. Config handling matches the one-way overload.
        /// </summary>
        public static T getWCFClient<T>(IConfig _configClient, InstanceContext context, string LuddNumber = "")
        {
            T returnValue;
            returnValue = default(T);
            ConfigWCFClient _configWCFClient = (ConfigWCFClient)_configClient;
            try
            {
                // The callback context must be supplied when the duplex factory is constructed,
                // before any channel is created from it.
                DuplexChannelFactory<T> cf = new DuplexChannelFactory<T>(context, _configWCFClient.BINDING, _configWCFClient.ENDPOINTADDRESS);
                if (_configWCFClient.IDENTITY != null)
                {
                    cf.Credentials.UserName.UserName = _configWCFClient.SERVICEUSER;
                    cf.Credentials.UserName.Password = _configWCFClient.SERVICEKEY;
                    switch (_configWCFClient.CERTIFICATEVALIDATIONMODE)
                    {
                        case "CHAINTRUST":
                            cf.Credentials.ServiceCertificate.Authentication.CertificateValidationMode = System.ServiceModel.Security.X509CertificateValidationMode.ChainTrust;
                            break;
                        case "CUSTOM":
                            cf.Credentials.ServiceCertificate.Authentication.CertificateValidationMode = System.ServiceModel.Security.X509CertificateValidationMode.Custom;
                            break;
                        case "NONE":
                            cf.Credentials.ServiceCertificate.Authentication.CertificateValidationMode = System.ServiceModel.Security.X509CertificateValidationMode.None;
                            break;
                        case "PEERORCHAINTRUST":
                            cf.Credentials.ServiceCertificate.Authentication.CertificateValidationMode = System.ServiceModel.Security.X509CertificateValidationMode.PeerOrChainTrust;
                            break;
                        case "PEERTRUST":
                            cf.Credentials.ServiceCertificate.Authentication.CertificateValidationMode = System.ServiceModel.Security.X509CertificateValidationMode.PeerTrust;
                            break;
                        default:
                            cf.Credentials.ServiceCertificate.Authentication.CertificateValidationMode = System.ServiceModel.Security.X509CertificateValidationMode.ChainTrust;
                            break;

                    }
                    ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(IgnoreCertificateErrorHandler);

                }
                returnValue = cf.CreateChannel();

            }
            catch (Exception ex)
            {
                throw ex;
            }

            return returnValue;
        }

        /// <summary>
        /// Accepts a server certificate only when SSL policy reported no errors. For example, a
        /// name mismatch or an untrusted chain makes it return false and the connection fails.
        /// </summary>
        public static bool IgnoreCertificateErrorHandler(Object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }

        /// <summary>
        /// Closes the host if one exists. Every exception is swallowed, including the one from a
        /// call made before hostService created a host, so this call never fails.
        /// </summary>
        public void closeHost()
        {
            try
            {
                _host.Close();
            }
            catch
            {
            }
        }
    }
}
