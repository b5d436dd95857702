/*
 * Stand-in device, its discovery: sends "HELLO" by UDP to the given address on port 18746 and
 * collects the "address:port" answers of the hosts that reply within the wait.
 */
namespace StandInDevice
{
    using Milabex.Devices;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading.Tasks;

    public class UdpDiscoveryClient : IDiscoveryClient
    {
        private const int DISCOVERY_PORT = 18746;
        private const int MAXIMUM_HOSTS = 16;

        private string address;
        private int waitDuration;

        public UdpDiscoveryClient(string address, int waitDuration)
        {
            this.address = address;
            this.waitDuration = waitDuration;
        }

        public Task<IEnumerable<string>> Discover()
        {
            return Task.Run<IEnumerable<string>>(() =>
            {
                var hosts = new List<string>();
                using (var udpClient = new UdpClient())
                {
                    udpClient.EnableBroadcast = true;
                    udpClient.Client.ReceiveTimeout = waitDuration;
                    var hello = Encoding.ASCII.GetBytes("HELLO");
                    udpClient.Send(hello, hello.Length, new IPEndPoint(IPAddress.Parse(address), DISCOVERY_PORT));
                    try
                    {
                        while (hosts.Count < MAXIMUM_HOSTS)
                        {
                            var remoteEndpoint = new IPEndPoint(IPAddress.Any, 0);
                            hosts.Add(Encoding.ASCII.GetString(udpClient.Receive(ref remoteEndpoint)));
                        }
                    }
                    catch (SocketException)
                    {
                        // No more answers within the wait.
                    }
                }
                return hosts;
            });
        }
    }
}
