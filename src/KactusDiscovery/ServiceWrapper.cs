using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            string address = "net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name.Substring(1);
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), address);
            KnownTypesBehavior.Apply(factory.Endpoint.Contract);
            this.Channel = factory.CreateChannel();
        }
    }
}
