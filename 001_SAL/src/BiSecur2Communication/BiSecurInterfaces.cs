using SAL.BlueConnect.API.Devices.BluetoothDevice;
using System;
using System.ComponentModel;
using UTIL.StateReportHandling;

namespace SAL.BiSecur2Communication
{
    /// <summary>
    /// This interface describes the basic functionality of a BiSecur2 device, so it's also the main interface for class like BiSecurOperatingDevcie.
    /// Thus, the big feature you have to implemnt if you want to add devices to this library is to return the suitable command as a string.
    /// Further you have to provide a mechanism how to identify (e.g. include or exclude possibilities) a device through the GetPorts() method.
    /// Examples can be founded in the BiSecur2USBComport.cs file.
    /// 
    /// @version 1.0
    /// </summary>
    public interface IBiSecur2Device : IDisposable
    {
        /// <summary>
        /// This event indicates whether the command send operation was successful.
        /// </summary>
        event EventHandler<SuperBiSecur2Command> OnCommandSendSucceeded;

        /// <summary>
        /// This event indicates whether the command send operation failed.
        /// </summary>
        event EventHandler<BiSecurErrorEventArgs> OnCommandSendFailed;

        /// <summary>
        /// This event indicates whether the connection to the device is gone.
        /// </summary>
        event Action OnConnectionLost;

        /// <summary>
        /// This event indicates whether a command from a main device like a GTW 300 has arrived.
        /// </summary>
        event EventHandler<BiSecur2Response> OnCommandReceived;

        /// <summary>
        /// The name used to identify this adapter.
        /// </summary>
        string DeviceName { get; }

        /// <summary>
        /// Every device may provides the connection status
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// Every device need to provide its own Bautrate configuration.
        /// </summary>
        int Baudrate { get; set; }

        /// <summary>
        /// The Mode property shows which role the BiSecur2 adapter plays.
        /// </summary>
        BiSecur2Mode Mode { get; }

        /// <summary>
        /// Sends one or more commands (json strings).
        /// </summary>
        /// <param name="commands">One or more json string.</param>
        /// <returns>The running send operation.</returns>
        System.Threading.Tasks.Task SendCommandsAsync(params SuperBiSecur2Command[] commands);


        /// <summary>
        /// Sends one or more command (json string).
        /// </summary>
        /// <param name="commands">One or more json string.</param>
        /// <returns>true when the sending was successful, so false.</returns>
        bool SendCommandsSync(params SuperBiSecur2Command[] commands);

        /// <summary>
        /// This method creates the attribut type for a device which is in the particular mode.
        /// </summary>
        /// <returns>The type witch the specific attribute info.</returns>
        Type GetAttributeTypeForDeviceMode();

        /// <summary>
        /// This method sends a command to change the device mode. The device can be in the sender or receiver mode.
        /// </summary>
        void ChangeMode(Action<BiSecur2Mode> onModeChanged, Action<ErrorReport> onErrorOccurred);

        /// <summary>
        /// Gets the available BiSecur2 commands for a specific BiSecur2 device.
        /// </summary>
        /// <returns>All available commands</returns>
        System.Reflection.MethodInfo[] GetCommands();
    }

    /// <summary>
    /// This interface expresses a BiSecur2 USB Explorer, which finds and maintains the BiSecur2 devices which are ready for communication.
    /// @version 1.0
    /// </summary>
    public interface IBiSecur2Explorer
    {
        /// <summary>
        /// Raised when a device that was found earlier is no longer available.
        /// </summary>
        event EventHandler<BiSecur2DeviceEventArgs> OnDeviceLost;

        /// <returns>An array with BiSecurOperatingDevice objects.</returns>
        System.Threading.Tasks.Task<BiSecur2Device[]> GetAvailableSerialPorts();
    }

    /// <summary>
    /// This interface describes all BiSecur2 attributes
    /// @version 1.0
    /// </summary>
    public interface IBiSecurAttribute
    {
        /// <summary>
        /// The display text of the attribute.
        /// </summary>
        string Description { get; }
    }

    /// <summary>
    /// This interface describes all BiSecur2 parameter attributes
    /// @version 1.0
    /// </summary>
    public interface IBiSecurParameterAttribute
    {
        /// <summary>
        /// The display text of the parameter attribute.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Tells whether the parameter is plain or HEX, per the ParameterType enum.
        /// </summary>
        ParameterType ParameterType { get; }
    }
}
