using Milabex.Devices.DeviceCommands;
using Milabex.Devices.DeviceMessages;
using Milabex.Devices.Windows;
using System;
using System.IO.Pipes;
using System.Threading;
using Xunit;

namespace Milabex.Devices.Tests
{
    public class NamedPipeSessionTests
    {
        [Fact]
        public void Device_on_a_named_pipe_starts_a_session_that_carries_commands()
        {
            var initiator = new UdpSessionInitiator();
            ISessionHandler session = null;
            var started = new ManualResetEventSlim();
            initiator.SessionStarted += (sender, e) => { session = e.SessionHandler; started.Set(); };
            var pipeName = "ZENRITIX_" + Guid.NewGuid().ToString("N");
            initiator.StartNamedPipeSession(pipeName);

            using (var device = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut))
            {
                device.Connect(3000);
                var serializer = new ProtobufSerializer();
                var sessionId = Guid.NewGuid();
                serializer.SerializeMessageHeader(device, new DeviceMessageHeader() { MessageType = DeviceMessageType.DeviceIntroduction });
                serializer.SerializeMessage(device, new DeviceIntroductionMessage() { SessionId = sessionId });

                Assert.True(started.Wait(3000));
                Assert.Equal(sessionId, session.SessionId);

                var command = new EndAScanAquisitionCommand() { CommandId = Guid.NewGuid() };
                session.SendCommand(command);
                var header = serializer.DeserializeCommandHeader(device);
                Assert.Equal(DeviceCommandType.EndAScanAquisition, header.CommandType);
                Assert.Equal(command.CommandId, serializer.DeserializeCommand(device, header.CommandType).CommandId);
            }
        }
    }
}
