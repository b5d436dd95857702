/*
 * One device session over a connected stream (TCP here, a named pipe in NamedPipeSessionHandler).
 * The device speaks first with a DeviceIntroductionMessage, which gives the session its id and the
 * device's specification; after it, each message arrives as a DeviceMessageHeader and its body, and
 * each command leaves as a DeviceCommandHeader and its body, all framed by ProtobufSerializer.
 */
namespace Milabex.Devices.Windows
{
    using Milabex.Devices.DeviceCommands;
    using Milabex.Devices.DeviceMessages;
    using System;
    using System.IO;
    using System.Net.Sockets;
    using System.Threading;

    public class TcpIpSessionHandler : StreamSessionHandler
    {
        public TcpIpSessionHandler(TcpClient tcpClient) : base(tcpClient.GetStream())
        {
        }
    }

    public class StreamSessionHandler : ISessionHandler
    {
        private const int INTRODUCTION_TIMEOUT_DURATION = 5000;

        public event EventHandler<MessageReceivedEventArgs> MessageReceived;
        public event EventHandler<DeviceParameterChangedEventArgs> DeviceParameterChanged;

        private Stream stream;
        private ProtobufSerializer serializer = new ProtobufSerializer();
        private object sendLock = new object();

        public Guid SessionId { get; private set; }

        public DeviceSpecification DeviceSpecification { get; private set; }

        public StreamSessionHandler(Stream stream)
        {
            this.stream = stream;

            if (stream.CanTimeout)
            {
                stream.ReadTimeout = INTRODUCTION_TIMEOUT_DURATION;
            }
            var header = serializer.DeserializeMessageHeader(stream);
            if (header == null || header.MessageType != DeviceMessageType.DeviceIntroduction)
            {
                throw new IOException("The device did not introduce itself");
            }
            var introduction = (DeviceIntroductionMessage)serializer.DeserializeMessage(stream, header.MessageType);
            if (stream.CanTimeout)
            {
                stream.ReadTimeout = Timeout.Infinite;
            }

            SessionId = introduction.SessionId;
            DeviceSpecification = introduction.DeviceSpecification;
            if (DeviceSpecification != null)
            {
                DeviceSpecification.HookParameterChangedEvents();
                DeviceSpecification.ParameterChanged += (sender, e) => DeviceParameterChanged?.Invoke(this, e);
            }

            new Thread(ReceiveMessages) { IsBackground = true }.Start();
        }

        public void SendCommand(IDeviceCommand command)
        {
            lock (sendLock)
            {
                serializer.SerializeCommandHeader(stream, new DeviceCommandHeader() { CommandType = command.CommandType });
                serializer.SerializeCommand(stream, command);
            }
        }

        private void ReceiveMessages()
        {
            try
            {
                DeviceMessageHeader header;
                while ((header = serializer.DeserializeMessageHeader(stream)) != null)
                {
                    var message = serializer.DeserializeMessage(stream, header.MessageType);
                    MessageReceived?.Invoke(this, new MessageReceivedEventArgs(SessionId, message));
                }
            }
            catch (Exception)
            {
                // A closed connection or a message this end cannot read ends the session.
            }
            finally
            {
                stream.Close();
            }
        }
    }
}
