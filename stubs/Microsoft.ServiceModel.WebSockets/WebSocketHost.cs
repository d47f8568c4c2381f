/*
 * Stand-in for the WebSocket hosting library that WCFHelper names (Microsoft.ServiceModel.WebSockets),
 * which no package registry serves and whose transport Mono lacks. It hosts the service over
 * net.tcp at the host, port and path of the ws:// or wss:// address it is given, so the
 * ISWEBSOCKETSERVICE branch of WCFHelper.hostService runs and clients reach the service there
 * with a net.tcp address.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;

namespace Microsoft.ServiceModel.WebSockets
{
    public class WebSocketHost : ServiceHost
    {
        public WebSocketHost(Type serviceType, params Uri[] baseAddresses)
            : base(serviceType, baseAddresses.Select(a => new UriBuilder(a) { Scheme = "net.tcp" }.Uri).ToArray())
        {
        }

        /// <summary>
        /// A secure address gets transport security, a plain one none; the buffer sizes and the
        /// encoder are left to the binding's defaults.
        /// </summary>
        public static Binding CreateWebSocketBinding(bool https, int sendBufferSize, int receiveBufferSize, MessageEncodingBindingElement encoder)
        {
            return new NetTcpBinding(https ? SecurityMode.Transport : SecurityMode.None);
        }

        /// <summary>
        /// Adds an endpoint at the first base address for the service contract the service
        /// implements.
        /// </summary>
        public ServiceEndpoint AddWebSocketEndpoint(Binding binding)
        {
            Type contract = Description.ServiceType.GetInterfaces()
                .First(i => i.GetCustomAttributes(typeof(ServiceContractAttribute), false).Any());
            return AddServiceEndpoint(contract, binding, BaseAddresses[0]);
        }
    }
}
