/*
 * Builds a typed net.tcp client channel with no transport security, addressed to the contract's
 * interface name without its first letter.
 */
using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string host, string port)
        {
            string address = "net.tcp://" + host + ":" + port + "/" + typeof(T).Name.Substring(1);
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), address);
            KnownTypesBehavior.Apply(factory.Endpoint.Contract);
            this.Channel = factory.CreateChannel();
        }
    }
}
