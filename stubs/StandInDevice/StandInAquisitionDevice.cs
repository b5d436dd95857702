/*
 * Stand-in device, the instrument: answers every command it is given with a success response that
 * carries the command's id, and on BeginAScanAquisition also sends one A-scan (a simulated echo).
 * It describes itself with no DeviceSpecification unless one is set: under Mono a specification
 * cannot be serialized (DeviceParameter implements ICustomTypeProvider, which Mono lacks).
 */
namespace StandInDevice
{
    using Milabex.Devices;
    using Milabex.Devices.DeviceCommands;
    using Milabex.Devices.DeviceMessages;
    using System;

    public class StandInAquisitionDevice : IAquisitionDevice
    {
        private const int ASCAN_SAMPLES = 256;

        public event EventHandler<DeviceMessageEventArgs> OnDeviceMessage;

        public DeviceSpecification DeviceSpecification { get; set; }

        public void ProcessCommand(IDeviceCommand command)
        {
            Send(new DeviceCommandResponseMessage() { CommandId = command.CommandId, Success = true });
            if (command.CommandType == DeviceCommandType.BeginAScanAquisition)
            {
                Send(new AScanAquiredMessage() { CommandId = command.CommandId, Data = AcquireAScan() });
            }
        }

        private byte[] AcquireAScan()
        {
            var samples = new byte[ASCAN_SAMPLES];
            var echoAt = new Random().Next(ASCAN_SAMPLES / 4, ASCAN_SAMPLES * 3 / 4);
            for (int i = 0; i < samples.Length; i++)
            {
                var distance = i - echoAt;
                samples[i] = (byte)(127 + 120 * Math.Exp(-distance * distance / 50.0) * Math.Cos(distance * 0.8));
            }
            return samples;
        }

        private void Send(IDeviceMessage message)
        {
            OnDeviceMessage?.Invoke(this, new DeviceMessageEventArgs(message));
        }
    }
}
