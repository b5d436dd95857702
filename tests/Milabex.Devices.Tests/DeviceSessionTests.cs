using Milabex.Devices;
using Milabex.Devices.DeviceCommands;
using Milabex.Devices.DeviceMessages;
using Milabex.Devices.Windows;
using StandInDevice;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

// The initiator listens on fixed ports, so the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Milabex.Devices.Tests
{
    /// <summary>
    /// A host (UdpSessionInitiator + DeviceManager) and the stand-in device (DeviceHost over TCP), all on loopback.
    /// </summary>
    public sealed class DeviceSessionTests : IDisposable
    {
        private readonly UdpSessionInitiator initiator = new UdpSessionInitiator();
        private readonly DeviceManager manager;
        private readonly TcpSessionClient sessionClient = new TcpSessionClient();
        private readonly DeviceHost deviceHost;

        public DeviceSessionTests()
        {
            UdpSessionInitiator.RouteProbeAddress = "127.0.0.1";
            manager = new DeviceManager(initiator);
            initiator.Start();
            deviceHost = new DeviceHost(sessionClient, new UdpDiscoveryClient("127.0.0.1", 1000), new StandInAquisitionDevice());
        }

        private Guid ConnectDevice()
        {
            var connected = new ManualResetEventSlim();
            manager.MessageBroker.Subscribe(DeviceMessageType.DeviceConnected, message => connected.Set());
            deviceHost.Connect("127.0.0.1:" + UdpSessionInitiator.SESSION_INITIATION_PORT);
            Assert.True(connected.Wait(3000), "no session started");
            return sessionClient.SessionId;
        }

        [Fact]
        public async Task Device_discovers_host_by_hello_and_is_listed_after_connecting()
        {
            var hosts = (await deviceHost.GetAvailableZENRITIXHosts()).ToList();
            Assert.Equal(new[] { "127.0.0.1:18745" }, hosts);

            DeviceConnectedMessage connected = null;
            var started = new ManualResetEventSlim();
            manager.MessageBroker.Subscribe(DeviceMessageType.DeviceConnected, message => { connected = (DeviceConnectedMessage)message; started.Set(); });
            deviceHost.Connect(hosts[0]);

            Assert.True(started.Wait(3000));
            Assert.Equal(sessionClient.SessionId, connected.SessionId);
            Assert.Equal(sessionClient.SessionId, manager.ListDevices().Single().SessionId);
        }

        [Fact]
        public async Task Command_gets_the_device_response_with_its_id()
        {
            var sessionId = ConnectDevice();
            var command = new StopCommand();

            var response = await manager.SendCommandAndAwaitResponseAsync(sessionId, command, 3000);

            Assert.True(response.Success);
            Assert.NotEqual(Guid.Empty, command.CommandId);
            Assert.Equal(command.CommandId, response.CommandId);
        }

        [Fact]
        public async Task Command_the_device_ignores_times_out()
        {
            var sessionId = ConnectDevice();
            sessionClient.IgnoreCommands = true;

            var response = await manager.SendCommandAndAwaitResponseAsync(sessionId, new ResetDeviceCommand(), 300);

            Assert.False(response.Success);
            Assert.Equal(DeviceErrorType.CommandResponseTimeout, response.DeviceErrorType);
        }

        [Fact]
        public async Task Missed_heartbeat_cancels_the_commands_of_its_session_only()
        {
            // A second device answers its first heartbeat and then goes deaf, so its next heartbeat fails 5 s after the first device's.
            using (var otherClient = new TcpSessionClient())
            {
                var answered = new ManualResetEventSlim();
                otherClient.CommandReceived += (sender, e) => { otherClient.IgnoreCommands = true; answered.Set(); };
                new DeviceHost(otherClient, new UdpDiscoveryClient("127.0.0.1", 1000), new StandInAquisitionDevice()).Connect("127.0.0.1:" + UdpSessionInitiator.SESSION_INITIATION_PORT);
                Assert.True(answered.Wait(3000));
                sessionClient.IgnoreCommands = true;
                var sessionId = ConnectDevice();

                // Waits without a limit of its own: only the failed heartbeat (5 s) can end it.
                var pending = manager.SendCommandAndAwaitResponseAsync(sessionId, new InitialiseDeviceCommand(), 0);
                var otherPending = manager.SendCommandAndAwaitResponseAsync(otherClient.SessionId, new InitialiseDeviceCommand(), 0);
                var finished = await Task.WhenAny(pending, Task.Delay(8000));

                Assert.Same(pending, finished);
                Assert.Equal(DeviceErrorType.CommandCancelled, (await pending).DeviceErrorType);
                Assert.NotSame(otherPending, await Task.WhenAny(otherPending, Task.Delay(500)));
            }
        }

        [Fact]
        public async Task Cancelling_all_commands_while_commands_come_and_go_does_not_throw()
        {
            var stop = DateTime.Now.AddSeconds(1);
            var senders = Enumerable.Range(0, 4).Select(n => Task.Run(async () =>
            {
                while (DateTime.Now < stop)
                    await Assert.ThrowsAsync<System.Collections.Generic.KeyNotFoundException>(() => manager.SendCommandAndAwaitResponseAsync(Guid.NewGuid(), new StopCommand(), 0));
            })).ToArray();

            while (DateTime.Now < stop)
                manager.CancelAllCommands();
            await Task.WhenAll(senders);
        }

        [Fact]
        public async Task Shutdown_stops_the_heartbeats()
        {
            var heartbeats = 0;
            var firstHeartbeat = new ManualResetEventSlim();
            sessionClient.CommandReceived += (sender, e) => { if (e.Command.CommandType == DeviceCommandType.RequestHeartbeat) { Interlocked.Increment(ref heartbeats); firstHeartbeat.Set(); } };
            ConnectDevice();
            Assert.True(firstHeartbeat.Wait(3000));

            manager.Shutdown();

            await Task.Delay(5500); // one heartbeat interval
            Assert.Equal(1, Volatile.Read(ref heartbeats));
        }

        [Fact]
        public async Task Broker_delivers_the_device_data_message_to_a_subscriber()
        {
            var sessionId = ConnectDevice();
            AScanAquiredMessage ascan = null;
            var received = new ManualResetEventSlim();
            manager.MessageBroker.Subscribe(sessionId, DeviceMessageType.AScanAquired, message => { ascan = (AScanAquiredMessage)message; received.Set(); });

            var command = new BeginAScanAquisitionCommand();
            var response = await manager.SendCommandAndAwaitResponseAsync(sessionId, command, 3000);

            Assert.True(response.Success);
            Assert.True(received.Wait(3000));
            Assert.Equal(command.CommandId, ascan.CommandId);
            Assert.Equal(256, ascan.Data.Length);
        }

        public void Dispose()
        {
            sessionClient.Dispose();
            manager.Shutdown();
            initiator.Stop();
        }
    }
}
