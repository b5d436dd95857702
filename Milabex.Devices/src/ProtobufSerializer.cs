/*
 * Reads and writes device messages, device commands and their two header kinds with protobuf-net,
 * framing each record with a fixed 4-byte length prefix so that records can follow one another on
 * one stream. Writing picks the concrete contract type from the MessageType or CommandType that
 * the object reports. Reading cannot do that, because the framed bytes carry no type, so the
 * caller passes the type, and it must match the one used when writing. SetDeviceParameter commands
 * go through two small private helpers instead of being handled inside the switches. A static
 * constructor touches DeviceSpecification's methods once, before protobuf-net does, and unknown
 * types throw a plain Exception.
 */
namespace Milabex.Devices
{
    using Milabex.Devices.DeviceCommands;
    using Milabex.Devices.DeviceMessages;
    using System;
    using System.IO;
    using System.Reflection;

    /// <summary>
    /// Has no instance fields, and every method hands its work to protobuf-net's static Serializer,
    /// so instances differ in nothing and any one of them can be used for any stream.
    /// </summary>
    public class ProtobufSerializer : IMessageSerializer
    {
        /// <summary>
        /// The runtime runs this once, before the first instance is created or a static member is
        /// used, so the warm-up lookups below are finished before any serialize or deserialize call
        /// reaches protobuf-net.
        /// </summary>
        static ProtobufSerializer()
        {
            // Mono lacks ICustomTypeProvider (DeviceParameter implements it): there the first look at
            // a DeviceSpecification method that names DeviceParameter fails and later looks succeed,
            // so that look is taken here, before protobuf-net takes it.
            foreach (var method in typeof(DeviceSpecification).GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                // Each failing lookup is caught here. An exception escaping a static constructor
                // would leave the type unusable, and every later use would then fail with
                // TypeInitializationException.
                try
                {
                    // The value is thrown away on purpose; only reading the property matters,
                    // because that read is what makes the runtime take its first look at the
                    // method.
                    var declaringType = method.DeclaringType;
                }
                catch (TypeLoadException)
                {
                }
            }
        }

        /// <summary>
        /// Writes a 4-byte length and then the header body, so a 10-byte header takes 14 bytes on
        /// the stream. DeserializeMessageHeader reads it back and must use the same Fixed32 prefix
        /// style.
        /// </summary>
        public void SerializeMessageHeader(Stream destinationStream, DeviceMessageHeader header)
        {
            ProtoBuf.Serializer.SerializeWithLengthPrefix(destinationStream, header, ProtoBuf.PrefixStyle.Fixed32);
        }

        /// <summary>
        /// Uses the same framing as the message header, and is paired with DeserializeCommandHeader
        /// when reading.
        /// </summary>
        public void SerializeCommandHeader(Stream destinationStream, DeviceCommandHeader header)
        {
            ProtoBuf.Serializer.SerializeWithLengthPrefix(destinationStream, header, ProtoBuf.PrefixStyle.Fixed32);
        }

        /// <summary>
        /// The switch only chooses the generic type argument that protobuf-net uses as its
        /// contract, so the object's class must match the MessageType it reports; on a mismatch the
        /// `as` cast yields null instead of the message. A null message throws
        /// NullReferenceException when its MessageType is read, before anything is written. Each
        /// case here must name the same class as the matching case in DeserializeMessage, or a
        /// round trip reads the bytes with the wrong contract.
        /// </summary>
        public void SerializeMessage(Stream destinationStream, IDeviceMessage message)
        {
            switch (message.MessageType)
            {
                case DeviceMessageType.DeviceIntroduction:
                    ProtoBuf.Serializer.SerializeWithLengthPrefix(destinationStream, message as DeviceIntroductionMessage, ProtoBuf.PrefixStyle.Fixed32);
                    break;

                case DeviceMessageType.DeviceLocation:
                    ProtoBuf.Serializer.SerializeWithLengthPrefix(destinationStream, message as DeviceLocationMessage, ProtoBuf.PrefixStyle.Fixed32);
                    break;

                case DeviceMessageType.MFLScanAquired:
                    ProtoBuf.Serializer.SerializeWithLengthPrefix(destinationStream, message as MFLScanAquiredMessage, ProtoBuf.PrefixStyle.Fixed32);
                    break;

                case DeviceMessageType.AScanAquired:
                    ProtoBuf.Serializer.SerializeWithLengthPrefix(destinationStream, message as AScanAquiredMessage, ProtoBuf.PrefixStyle.Fixed32);
                    break;

                case DeviceMessageType.ImageAquired:
                    ProtoBuf.Serializer.SerializeWithLengthPrefix(destinationStream, message as ImageAquiredMessage, ProtoBuf.PrefixStyle.Fixed32);
                    break;

                case DeviceMessageType.DeviceCommandResponse:
                    ProtoBuf.Serializer.SerializeWithLengthPrefix(destinationStream, message as DeviceCommandResponseMessage, ProtoBuf.PrefixStyle.Fixed32);
                    break;

                case DeviceMessageType.DeviceStateChanged:
                    ProtoBuf.Serializer.SerializeWithLengthPrefix(destinationStream, message as DeviceStateChangedMessage, ProtoBuf.PrefixStyle.Fixed32);
                    break;
                case DeviceMessageType.DeviceControlGroupState:
                    ProtoBuf.Serializer.SerializeWithLengthPrefix(destinationStream, message as DeviceControlGroupStateMessage, ProtoBuf.PrefixStyle.Fixed32);
                    break;

                case DeviceMessageType.RobotsConnected:
                    ProtoBuf.Serializer.SerializeWithLengthPrefix(destinationStream, message as RobotsConnectedMessage, ProtoBuf.PrefixStyle.Fixed32);
                    break;

                case DeviceMessageType.DeviceConnected:
                    ProtoBuf.Serializer.SerializeWithLengthPrefix(destinationStream, message as DeviceConnectedMessage, ProtoBuf.PrefixStyle.Fixed32);
                    break;


                // Throws before any byte is written, so the stream is left as it was for a type
                // that has no case.
                default:
                    throw new Exception("Unhandled message");
            }
        }

        /// <summary>
        /// Works like SerializeMessage but keyed on CommandType, with the same requirement that the
        /// command's class matches its reported type and that each case agrees with
        /// DeserializeCommand.
        /// </summary>
        public void SerializeCommand(Stream destinationStream, IDeviceCommand command)
        {
            switch (command.CommandType)
            {
                case DeviceCommandType.BeginAScanAquisition:
                    ProtoBuf.Serializer.SerializeWithLengthPrefix(destinationStream, command as BeginAScanAquisitionCommand, ProtoBuf.PrefixStyle.Fixed32);
                    break;

                case DeviceCommandType.EndAScanAquisition:
                    ProtoBuf.Serializer.SerializeWithLengthPrefix(destinationStream, command as EndAScanAquisitionCommand, ProtoBuf.PrefixStyle.Fixed32);
                    break;

                case DeviceCommandType.BeginMFLScanAquisition:
                    ProtoBuf.Serializer.SerializeWithLengthPrefix(destinationStream, command as BeginMFLScanAquisitionCommand, ProtoBuf.PrefixStyle.Fixed32);
                    break;

                case DeviceCommandType.EndMFLScanAquisition:
                    ProtoBuf.Serializer.SerializeWithLengthPrefix(destinationStream, command as EndMFLScanAquisitionCommand, ProtoBuf.PrefixStyle.Fixed32);
                    break;

                // Passed to a separate method so that this method's body never names
                // SetDeviceParameterCommand, for the reason given above that helper.
                case DeviceCommandType.SetDeviceParameter:
                    SerializeSetDeviceParameterCommand(destinationStream, command);
                    break;

                case DeviceCommandType.RequestHeartbeat:
                    ProtoBuf.Serializer.SerializeWithLengthPrefix(destinationStream, command as RequestHeartbeatCommand, ProtoBuf.PrefixStyle.Fixed32);
                    break;

                case DeviceCommandType.ResetDevice:
                    ProtoBuf.Serializer.SerializeWithLengthPrefix(destinationStream, command as ResetDeviceCommand, ProtoBuf.PrefixStyle.Fixed32);
                    break;

                case DeviceCommandType.RequestControlGroupState:
                    ProtoBuf.Serializer.SerializeWithLengthPrefix(destinationStream, command as RequestControlGroupStateCommand, ProtoBuf.PrefixStyle.Fixed32);
                    break;

                case DeviceCommandType.InitialiseDevice:
                    ProtoBuf.Serializer.SerializeWithLengthPrefix(destinationStream, command as InitialiseDeviceCommand, ProtoBuf.PrefixStyle.Fixed32);
                    break;

                case DeviceCommandType.SetDeviceOrientationAbsolute:
                    ProtoBuf.Serializer.SerializeWithLengthPrefix(destinationStream, command as SetDeviceOrientationAbsoluteCommand, ProtoBuf.PrefixStyle.Fixed32);
                    break;

                case DeviceCommandType.SetDevicePositionAbsolute:
                    ProtoBuf.Serializer.SerializeWithLengthPrefix(destinationStream, command as SetDevicePositionAbsoluteCommand, ProtoBuf.PrefixStyle.Fixed32);
                    break;

                case DeviceCommandType.SetDeviceOrientationRelative:
                    ProtoBuf.Serializer.SerializeWithLengthPrefix(destinationStream, command as SetDeviceOrientationRelativeCommand, ProtoBuf.PrefixStyle.Fixed32);
                    break;

                case DeviceCommandType.SetDevicePositionRelative:
                    ProtoBuf.Serializer.SerializeWithLengthPrefix(destinationStream, command as SetDevicePositionRelativeCommand, ProtoBuf.PrefixStyle.Fixed32);
                    break;

                case DeviceCommandType.SetMotorSpeeds:
                    ProtoBuf.Serializer.SerializeWithLengthPrefix(destinationStream, command as SetMotorSpeedsCommand, ProtoBuf.PrefixStyle.Fixed32);
                    break;
                case DeviceCommandType.SetJoystickPosition:
                    ProtoBuf.Serializer.SerializeWithLengthPrefix(destinationStream, command as SetJoystickPositionCommand, ProtoBuf.PrefixStyle.Fixed32);
                    break;

                case DeviceCommandType.SetDeviceParameters:
                    ProtoBuf.Serializer.SerializeWithLengthPrefix(destinationStream, command as SetDeviceParametersCommand, ProtoBuf.PrefixStyle.Fixed32);
                    break;

                case DeviceCommandType.Stop:
                    ProtoBuf.Serializer.SerializeWithLengthPrefix(destinationStream, command as StopCommand, ProtoBuf.PrefixStyle.Fixed32);
                    break;

                // Like the message default, this throws before writing, so nothing partial is left
                // on the stream.
                default:
                    throw new Exception("Unhandled command");
            }
        }

        /// <summary>
        /// Reads exactly one length-prefixed record as the class that the given type selects and
        /// returns it upcast to IDeviceMessage. The stream then sits just past that record, ready
        /// for the next header.
        /// </summary>
        public IDeviceMessage DeserializeMessage(Stream sourceStream, DeviceMessageType messageType)
        {
            switch (messageType)
            {
                case DeviceMessageType.DeviceCommandResponse:
                    return ProtoBuf.Serializer.DeserializeWithLengthPrefix<DeviceCommandResponseMessage>(sourceStream, ProtoBuf.PrefixStyle.Fixed32);

                case DeviceMessageType.DeviceConnected:
                    return ProtoBuf.Serializer.DeserializeWithLengthPrefix<DeviceConnectedMessage>(sourceStream, ProtoBuf.PrefixStyle.Fixed32);

                case DeviceMessageType.DeviceIntroduction:
                    return ProtoBuf.Serializer.DeserializeWithLengthPrefix<DeviceIntroductionMessage>(sourceStream, ProtoBuf.PrefixStyle.Fixed32);

                case DeviceMessageType.DeviceLocation:
                    return ProtoBuf.Serializer.DeserializeWithLengthPrefix<DeviceLocationMessage>(sourceStream, ProtoBuf.PrefixStyle.Fixed32);

                case DeviceMessageType.ImageAquired:
                    return ProtoBuf.Serializer.DeserializeWithLengthPrefix<ImageAquiredMessage>(sourceStream, ProtoBuf.PrefixStyle.Fixed32);

                case DeviceMessageType.AScanAquired:
                    return ProtoBuf.Serializer.DeserializeWithLengthPrefix<AScanAquiredMessage>(sourceStream, ProtoBuf.PrefixStyle.Fixed32);

                case DeviceMessageType.MFLScanAquired:
                    return ProtoBuf.Serializer.DeserializeWithLengthPrefix<MFLScanAquiredMessage>(sourceStream, ProtoBuf.PrefixStyle.Fixed32);

                case DeviceMessageType.DeviceStateChanged:
                    return ProtoBuf.Serializer.DeserializeWithLengthPrefix<DeviceStateChangedMessage>(sourceStream, ProtoBuf.PrefixStyle.Fixed32);
                case DeviceMessageType.DeviceControlGroupState:
                    return ProtoBuf.Serializer.DeserializeWithLengthPrefix<DeviceControlGroupStateMessage>(sourceStream, ProtoBuf.PrefixStyle.Fixed32);

                case DeviceMessageType.RobotsConnected:
                    return ProtoBuf.Serializer.DeserializeWithLengthPrefix<RobotsConnectedMessage>(sourceStream, ProtoBuf.PrefixStyle.Fixed32);

                // Throws before reading, so the stream position does not move and the unread
                // record is still in place.
                default:
                    throw new Exception("Unhandled message");
            }
        }

        /// <summary>
        /// Mirrors DeserializeMessage for commands: the caller supplies the type, one framed record
        /// is consumed, and the result is returned as IDeviceCommand.
        /// </summary>
        public IDeviceCommand DeserializeCommand(Stream sourceStream, DeviceCommandType commandType)
        {
            switch (commandType)
            {
                case DeviceCommandType.BeginAScanAquisition:
                    return ProtoBuf.Serializer.DeserializeWithLengthPrefix<BeginAScanAquisitionCommand>(sourceStream, ProtoBuf.PrefixStyle.Fixed32);

                case DeviceCommandType.EndAScanAquisition:
                    return ProtoBuf.Serializer.DeserializeWithLengthPrefix<EndAScanAquisitionCommand>(sourceStream, ProtoBuf.PrefixStyle.Fixed32);

                case DeviceCommandType.BeginMFLScanAquisition:
                    return ProtoBuf.Serializer.DeserializeWithLengthPrefix<BeginMFLScanAquisitionCommand>(sourceStream, ProtoBuf.PrefixStyle.Fixed32);

                case DeviceCommandType.EndMFLScanAquisition:
                    return ProtoBuf.Serializer.DeserializeWithLengthPrefix<EndMFLScanAquisitionCommand>(sourceStream, ProtoBuf.PrefixStyle.Fixed32);

                case DeviceCommandType.SetDeviceParameter:
                    // Goes through the helper for the same reason as on the write side, so this
                    // method never names SetDeviceParameterCommand itself.
                    return DeserializeSetDeviceParameterCommand(sourceStream);

                case DeviceCommandType.SetDeviceParameters:
                    return ProtoBuf.Serializer.DeserializeWithLengthPrefix<SetDeviceParametersCommand>(sourceStream, ProtoBuf.PrefixStyle.Fixed32);

                case DeviceCommandType.RequestHeartbeat:
                    return ProtoBuf.Serializer.DeserializeWithLengthPrefix<RequestHeartbeatCommand>(sourceStream, ProtoBuf.PrefixStyle.Fixed32);

                case DeviceCommandType.ResetDevice:
                    return ProtoBuf.Serializer.DeserializeWithLengthPrefix<ResetDeviceCommand>(sourceStream, ProtoBuf.PrefixStyle.Fixed32);

                case DeviceCommandType.RequestControlGroupState:
                    return ProtoBuf.Serializer.DeserializeWithLengthPrefix<RequestControlGroupStateCommand>(sourceStream, ProtoBuf.PrefixStyle.Fixed32);
                case DeviceCommandType.InitialiseDevice:
                    return ProtoBuf.Serializer.DeserializeWithLengthPrefix<InitialiseDeviceCommand>(sourceStream, ProtoBuf.PrefixStyle.Fixed32);

                case DeviceCommandType.SetDevicePositionRelative:
                    return ProtoBuf.Serializer.DeserializeWithLengthPrefix<SetDevicePositionRelativeCommand>(sourceStream, ProtoBuf.PrefixStyle.Fixed32);

                case DeviceCommandType.SetDevicePositionAbsolute:
                    return ProtoBuf.Serializer.DeserializeWithLengthPrefix<SetDevicePositionAbsoluteCommand>(sourceStream, ProtoBuf.PrefixStyle.Fixed32);

                case DeviceCommandType.SetDeviceOrientationRelative:
                    return ProtoBuf.Serializer.DeserializeWithLengthPrefix<SetDeviceOrientationRelativeCommand>(sourceStream, ProtoBuf.PrefixStyle.Fixed32);

                case DeviceCommandType.SetDeviceOrientationAbsolute:
                    return ProtoBuf.Serializer.DeserializeWithLengthPrefix<SetDeviceOrientationAbsoluteCommand>(sourceStream, ProtoBuf.PrefixStyle.Fixed32);

                case DeviceCommandType.SetMotorSpeeds:
                    return ProtoBuf.Serializer.DeserializeWithLengthPrefix<SetMotorSpeedsCommand>(sourceStream, ProtoBuf.PrefixStyle.Fixed32);
                case DeviceCommandType.SetJoystickPosition:
                    return ProtoBuf.Serializer.DeserializeWithLengthPrefix<SetJoystickPositionCommand>(sourceStream, ProtoBuf.PrefixStyle.Fixed32);

                case DeviceCommandType.Stop:
                    return ProtoBuf.Serializer.DeserializeWithLengthPrefix<StopCommand>(sourceStream, ProtoBuf.PrefixStyle.Fixed32);


                // Throws without reading, which leaves the stream position unchanged.
                default:
                    throw new Exception("Unhandled command");
            }
        }

        // Kept out of the switches: DeviceParameter implements ICustomTypeProvider, which Mono lacks,
        // and a method naming it cannot run there; the other commands then still can.
        private void SerializeSetDeviceParameterCommand(Stream destinationStream, IDeviceCommand command)
        {
            // The `as` cast yields null when the command's class is not SetDeviceParameterCommand,
            // even though its CommandType said it was.
            ProtoBuf.Serializer.SerializeWithLengthPrefix(destinationStream, command as SetDeviceParameterCommand, ProtoBuf.PrefixStyle.Fixed32);
        }

        private IDeviceCommand DeserializeSetDeviceParameterCommand(Stream sourceStream)
        {
            // Consumes one framed record and returns it upcast, so the caller sees it the same way
            // as every other command.
            return ProtoBuf.Serializer.DeserializeWithLengthPrefix<SetDeviceParameterCommand>(sourceStream, ProtoBuf.PrefixStyle.Fixed32);
        }

        /// <summary>
        /// Reads back what SerializeMessageHeader wrote: the 4-byte length and then the header
        /// body. It leaves the stream positioned at the following record, which is the point at
        /// which the caller passes the message type to DeserializeMessage.
        /// </summary>
        public DeviceMessageHeader DeserializeMessageHeader(Stream sourceStream)
        {
            return ProtoBuf.Serializer.DeserializeWithLengthPrefix<DeviceMessageHeader>(sourceStream, ProtoBuf.PrefixStyle.Fixed32);
        }

        /// <summary>
        /// The command-side counterpart of DeserializeMessageHeader, paired with
        /// SerializeCommandHeader and followed by DeserializeCommand on the same stream.
        /// </summary>
        public DeviceCommandHeader DeserializeCommandHeader(Stream sourceStream)
        {
            return ProtoBuf.Serializer.DeserializeWithLengthPrefix<DeviceCommandHeader>(sourceStream, ProtoBuf.PrefixStyle.Fixed32);
        }
    }
}
