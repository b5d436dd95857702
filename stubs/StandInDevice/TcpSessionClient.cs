/*
 * Stand-in device, its session: connects to a host's "address:port" over TCP, reads each command as
 * a DeviceCommandHeader and its body and raises CommandReceived, and writes each message as a
 * DeviceMessageHeader and its body (ProtobufSerializer). IgnoreCommands makes the device deaf, as
 * a hung device is.
 */
namespace StandInDevice
{
    using Milabex.Devices;
    using Milabex.Devices.DeviceCommands;
    using Milabex.Devices.DeviceMessages;
    using System;
    using System.Net.Sockets;
    using System.Threading;

    public class TcpSessionClient : ISessionClient, IDisposable
    {
        public event EventHandler<DeviceCommandReceivedEventArgs> CommandReceived;

        private TcpClient tcpClient;
        private NetworkStream stream;
        private ProtobufSerializer serializer = new ProtobufSerializer();
        private object sendLock = new object();

        public Guid SessionId { get; } = Guid.NewGuid();

        public bool IgnoreCommands { get; set; }

        public void Connect(string address)
        {
            var hostAndPort = address.Split(':');
            tcpClient = new TcpClient();
            tcpClient.Connect(hostAndPort[0], int.Parse(hostAndPort[1]));
            stream = tcpClient.GetStream();
            new Thread(ReceiveCommands) { IsBackground = true }.Start();
        }

        public void SendMessage(IDeviceMessage deviceMessage)
        {
            lock (sendLock)
            {
                serializer.SerializeMessageHeader(stream, new DeviceMessageHeader() { MessageType = deviceMessage.MessageType });
                serializer.SerializeMessage(stream, deviceMessage);
            }
        }

        private void ReceiveCommands()
        {
            try
            {
                DeviceCommandHeader header;
                while ((header = serializer.DeserializeCommandHeader(stream)) != null)
                {
                    var command = serializer.DeserializeCommand(stream, header.CommandType);
                    if (!IgnoreCommands)
                    {
                        CommandReceived?.Invoke(this, new DeviceCommandReceivedEventArgs(SessionId, command));
                    }
                }
            }
            catch (Exception)
            {
                // The host closed the session.
            }
        }

        public void Dispose()
        {
            tcpClient?.Close();
        }
    }
}
