/*
 * Vibration contract: CanVibrate reports support, and VibrateAsync vibrates for a given intent,
 * with Click as the default.
 */
using System.Threading.Tasks;

namespace Torvitec.App.Core.Services
{
    public enum VibrationIntent
    {
        TeachDeviceStart,
        TeachDeviceSuccess,
        TeachDeviceFailure,
        ApplianceNotification,
        Click,
        SwitchOn,
        SwitchOff,
        Alarm,
        FatalAlarm,
        /// <summary>
        /// These aliases share the teach-device values, so Attempt equals TeachDeviceStart, and a
        /// switch cannot list both as separate cases.
        /// </summary>
        Attempt = TeachDeviceStart,
        Success = TeachDeviceSuccess,
        Error = TeachDeviceFailure,
    }

    public interface IVibrationService
    {
        bool CanVibrate { get; }
        Task VibrateAsync(VibrationIntent intent = VibrationIntent.Click);
    }
}
