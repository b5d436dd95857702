/*
 * Numbers each kind of message in groups by hundreds: header 1, introduction and error from 100,
 * command response 200, connection from 300, location and state from 400, acquired data from 500,
 * robots 600, battery 700.
 */
namespace Milabex.Devices.DeviceMessages
{
    using ProtoBuf;

    [ProtoContract]
    public enum DeviceMessageType
    {
        MessageHeader = 1,
        DeviceIntroduction = 100,
        DeviceError = 101,
        DeviceCommandResponse = 200,
        DeviceConnected = 300,
        DeviceDisconnected = 301,
        DeviceLocation = 400,
        DeviceStateChanged = 401,
        DeviceControlGroupState = 402,
        ImageAquired = 500,
        AScanAquired = 501,
        CScanAquired = 502,
        MFLScanAquired = 503,
        RobotsConnected = 600, 
        BatteryLevel = 700
    }
}
