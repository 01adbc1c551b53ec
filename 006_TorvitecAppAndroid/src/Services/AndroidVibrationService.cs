using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Torvitec.App.Android.Extensions.Content;
using Torvitec.App.Core.Services;
using Microsoft.Maui.ApplicationModel;

namespace Torvitec.App.Android.Services
{
    /// <summary>
    /// Provides vibrational capabilities on the Android platform.
    /// </summary>
    public class AndroidVibrationService : IVibrationService
    {
        /// <summary>
        /// A repeat index of -1 plays the pattern once.
        /// </summary>
        private const int DontRepeat = -1;
        private readonly global::Android.OS.Vibrator _vibrator;

        /// <summary>
        /// Initializes a new instance of the <see cref="AndroidVibrationService"/> class.
        /// </summary>
        public AndroidVibrationService()
        {
            var context = Microsoft.Maui.ApplicationModel.Platform.AppContext;
            _vibrator = context.GetSystemService<global::Android.OS.Vibrator>(Context.VibratorService);
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="T:Torvitec.App.Core.Services.IVibrationService" /> can vibrate.
        /// </summary>
        /// <value><c>true</c> if this instance can vibrate; otherwise, <c>false</c>.</value>
        public bool CanVibrate => _vibrator?.HasVibrator ?? false;

        /// <summary>
        /// Patterns are in milliseconds and start with a delay, then alternate on and off. {0, 100,
        /// 100, 100} means no delay, buzz 100 ms, pause 100 ms, buzz 100 ms.
        /// </summary>
        private static readonly IDictionary<VibrationIntent, long[]> _vibrationPatterns = new Dictionary<VibrationIntent, long[]>()
        {
            [VibrationIntent.SwitchOff] = new[] {0L, 100L},
            [VibrationIntent.SwitchOn] = new[] {0L, 100L, 100L, 100L},
            [VibrationIntent.Alarm] = new[] {0L, 300L},
            [VibrationIntent.FatalAlarm] = new[] {0L, 100L, 100L, 150L},
            [VibrationIntent.Click] = new[] {0L, 30L},
            [VibrationIntent.Attempt] = new[] {0L, 50L},
            [VibrationIntent.Success] = new[] {0L, 100L, 100L, 100L},
            [VibrationIntent.Error] = new[] {0L, 300L, 100L, 300L},
        };

        /// <summary>
        /// Vibrates with the specified <see cref="VibrationIntent"/>.
        /// </summary>
        /// <param name="intent">The intent.</param>
        public Task VibrateAsync(VibrationIntent intent)
        {
            // Any intent without a pattern throws, including values added to the enum later.
            if (!_vibrationPatterns.TryGetValue(intent, out var vibrationPattern))
            {
                throw new InvalidEnumArgumentException(nameof(intent), (int)intent, typeof(VibrationIntent));
            }

            Vibrate(vibrationPattern);
            // The task completes after the total pattern time, even when there is no vibrator. For
            // SwitchOn that is 0 + 100 + 100 + 100 = 300 ms.
            var millisecondsToWait = (int)vibrationPattern.Sum();
            return Task.Delay(millisecondsToWait);
        }

        /// <summary>
        /// Vibrates using the given <paramref name="pattern"/>.
        /// </summary>
        /// <param name="pattern">The pattern.</param>
        private void Vibrate(long[] pattern)
        {
            if (_vibrator == null)
            {
                return;
            }

            // VibrationEffect exists only from API 26, so older versions use the pattern overload.
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                _vibrator.Vibrate(pattern, DontRepeat);
                return;
            }

            var effect = VibrationEffect.CreateWaveform(pattern, DontRepeat);
            _vibrator?.Vibrate(effect);
        }
    }
}
