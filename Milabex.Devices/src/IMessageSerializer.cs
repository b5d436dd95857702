/*
 * Reads and writes commands, messages and their headers on streams. Deserializing a body needs its
 * type as an argument, so a reader decodes the header first: for example,
 * DeserializeCommandHeader, then DeserializeCommand with the header's CommandType.
 */
namespace Milabex.Devices
{
    using Milabex.Devices.DeviceCommands;
    using Milabex.Devices.DeviceMessages;
    using System.IO;

    public interface IMessageSerializer
    {
        void SerializeMessage(Stream destinationStream, IDeviceMessage message);
        void SerializeCommand(Stream destinationStream, IDeviceCommand command);
        void SerializeCommandHeader(Stream destinationStream, DeviceCommandHeader header);
        void SerializeMessageHeader(Stream destinationStream, DeviceMessageHeader header);
        IDeviceMessage DeserializeMessage(Stream sourceStream, DeviceMessageType messageType);
        IDeviceCommand DeserializeCommand(Stream sourceStream, DeviceCommandType commandType);
        DeviceCommandHeader DeserializeCommandHeader(Stream sourceStream);
        DeviceMessageHeader DeserializeMessageHeader(Stream sourceStream);
    }
}
