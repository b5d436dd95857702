/*
 * Numbers each kind of command, grouped in hundreds by area: device lifecycle from 1, parameters
 * from 100, A-scan from 200, MFL from 300, status at 400 and positioning from 500.
 * DeviceCommandHeader carries this number, so existing values must stay fixed for both ends to
 * agree.
 */
namespace Milabex.Devices
{
    public enum DeviceCommandType
    {
        //Capability commands
        /// <summary>
        /// Request a heatbeat check to know if the device is alive
        /// </summary>
        RequestHeartbeat = 1,
        /// <summary>
        /// Initialise the device
        /// </summary>
        InitialiseDevice = 2,
        /// <summary>
        /// Reset the device
        /// </summary>
        ResetDevice = 3,
        /// <summary>
        /// Shutdown the device - it sends a disconnected message
        /// </summary>
        ShutdownDevice = 4,
        //Properties commands
        /// <summary>
        /// Set best value and sweep information about a chanel
        /// </summary>
        SetDeviceParameter = 100,
        /// <summary>
        /// Set best value and sweep information about a chanel
        /// </summary>
        SetDeviceParameters = 101,
        //Ascans
        BeginAScanAquisition = 200,
        /// <summary>
        /// Finish Ascan session and initiate s file storage on the host
        /// </summary>
        EndAScanAquisition = 201,
        /// <summary>
        /// Pause sending ascans
        /// </summary>
        PauseAScanAquisition = 202,
        /// <summary>
        /// Resume sending ascans
        /// </summary>
        ResumeAScanAquisition = 203,
        //MFL
        BeginMFLScanAquisition  = 300,
        EndMFLScanAquisition = 301,
        //Status
        RequestControlGroupState = 400,
        //Positioning
        SetDeviceOrientationAbsolute = 500,
        SetDeviceOrientationRelative = 501,
        SetDevicePositionAbsolute = 502,
        SetDevicePositionRelative = 503,
        /// <summary>
        /// Takes 504 implicitly, then SetMotorSpeeds takes 505 and SetJoystickPosition 506; a
        /// member added above them without a value would renumber all three.
        /// </summary>
        ResetDevicePosition,
        SetMotorSpeeds,
        SetJoystickPosition,
        /// <summary>
        /// Set explicitly so it stays 599 whatever is added to the positioning range.
        /// </summary>
        Stop = 599

    }
}
