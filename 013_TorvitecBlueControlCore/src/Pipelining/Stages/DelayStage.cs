/*
 * Pauses the pipeline for 600 ms, and only UWP devices run this stage.
 */
namespace Torvitec.BlueControl.Core.Pipelining.Stages
{
	using System;
	using System.Threading.Tasks;
	using Torvitec.Core;
	using Xamarin.Essentials;
	using Xamarin.Essentials.Interfaces;

	public class DelayStage : Stage
	{
		private static readonly TimeSpan DelayTimeSpan = TimeSpan.FromMilliseconds(600);

		private readonly IDeviceInfo _deviceInfo;

		public DelayStage(IDeviceInfo deviceInfo)
		{
			Guard.NotNull(deviceInfo, nameof(deviceInfo));

			_deviceInfo = deviceInfo;
		}

		public override bool NeedsExecute => _deviceInfo.Platform == DevicePlatform.UWP;

		public override async Task<bool> ExecuteAsync()
		{
			// ConfigureAwait(true) resumes on the captured context, unlike the other stages here,
			// which use false.
			await Task.Delay(DelayTimeSpan).ConfigureAwait(true);
			return true;
		}
	}
}
