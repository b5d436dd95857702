/*
 * Connects an acquisition device to a remote session. Messages the device raises are sent out
 * through the session client. Commands that arrive over the session are either answered here, for
 * heartbeat requests, or passed to the device. Connect subscribes to incoming commands only after
 * connecting, then sends an introduction with the session id and the device specification.
 */
using Milabex.Devices.DeviceCommands;
using Milabex.Devices.DeviceMessages;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Milabex.Devices
{
    public class DeviceHost
    {
        private ISessionClient sessionClient;
        private IDiscoveryClient discoveryClient;
        private IAquisitionDevice device;

        public DeviceHost(ISessionClient sessionClient, IDiscoveryClient discoveryClient, IAquisitionDevice device)
        {
            this.sessionClient = sessionClient;
            this.discoveryClient = discoveryClient;
            this.device = device;
            // Subscribing in the constructor means device messages are forwarded from construction
            // on, whether or not Connect has been called yet.
            this.device.OnDeviceMessage += Device_OnDeviceMessage;
        }

        public IAquisitionDevice Device
        {
            get { return device; }
        }

        private void Device_OnDeviceMessage(object sender, DeviceMessageEventArgs e)
        {
            sessionClient.SendMessage(e.DeviceMessage);
        }

        public async Task<IEnumerable<string>> GetAvailableZENRITIXHosts()
        {
            return await discoveryClient.Discover();
        }

        public void Connect(string zenritixHost)
        {
            sessionClient.Connect(zenritixHost);
            sessionClient.CommandReceived += SessionClient_CommandReceived;
            SendIntroduction();
        }

        private void SessionClient_CommandReceived(object sender, DeviceCommandReceivedEventArgs e)
        {
            // Heartbeat requests never reach the device. The reply echoes the request's CommandId
            // so the requester can match it to the request it sent.
            if (e.Command.CommandType == DeviceCommandType.RequestHeartbeat)
            {
                sessionClient.SendMessage(new DeviceCommandResponseMessage() { CommandId = e.Command.CommandId, Success = true });
            }
            else
            {
                device.ProcessCommand(e.Command);
            }
        }

        private void SendIntroduction()
        {
            // Built after Connect, so SessionId is read once the session client has connected.
            var introductionMessage = new DeviceIntroductionMessage()
            {
                SessionId = sessionClient.SessionId,
                DeviceSpecification = device.DeviceSpecification
            };
            sessionClient.SendMessage(introductionMessage);
        }
    }
}
