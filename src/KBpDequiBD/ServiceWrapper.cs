using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        private readonly ChannelFactory<T> factory;

        public ServiceWrapper(string servidor, string puerto)
        {
            factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport),
                new EndpointAddress("net.tcp://" + servidor + ":" + puerto + "/" + typeof(T).Name));
        }

        public T Channel
        {
            // Each read opens a new channel from the same factory, so read it once and keep it.
            get { return factory.CreateChannel(); }
        }
    }
}
