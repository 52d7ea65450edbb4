using System.ServiceModel;

namespace ValreviaDiscovery
{
    /// <summary>
    /// Opens a session channel of contract T to the application server valueA (host name) on port
    /// valueB, at net.tcp://valueA:valueB/T.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name));
            Channel = factory.CreateChannel();
        }
    }
}
