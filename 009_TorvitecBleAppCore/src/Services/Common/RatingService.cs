/*
 * Counts executed channels in the common-data row and, every ShowRatingExecutionCounter
 * executions, sets a flag that permits a rating prompt. TryToSendRatingMessage consumes that flag:
 * it clears the flag at once and publishes a RatingMessage on the bus after a one-second delay.
 * All reads and writes go synchronously through the single row addressed by
 * PersistableCommonData.CommonDataRowId, even though two of the methods return tasks.
 */
using System.Threading.Tasks;
using Torvitec.Core;
using Microsoft.Extensions.Logging;
using Torvitec.BleApp.Core.Configurations;
using Torvitec.BleApp.Core.Messages;
using Torvitec.BleApp.Core.Models.Persistance;
using MvvmCross.Plugin.Messenger;
using SAL.DynamicStorage;

namespace Torvitec.BleApp.Core.Services.Common
{
	/// <inheritdoc />
	public class RatingService : IRatingService
	{
		/// <summary>
		/// Delay in milliseconds before the RatingMessage is published.
		/// </summary>
		private const int WaitingTimeForShowingReview = 1000;

		private readonly ILogger _loggger;
		private readonly IDynamicStorageManager<PersistableCommonData> _dynamicStorageManager;
		private readonly IMvxMessenger _messageBus;
		private readonly IApplicationConfiguration _applicationConfigruation;

		/// <summary>
		/// Initializes a new instance of the <see cref="RatingService"/> class.
		/// </summary>
		/// <param name="logger">Instance of the application logger.</param>
		/// <param name="mvxMessenger">Intsance of an message bus.</param>
		/// <param name="dynamicStorageManager"> Instance of an <see cref="IDynamicStorageManager{TStorageType}"/>.</param>
		/// <param name="applicationConfiguration">Instance of an <see cref="IApplicationConfiguration"/>.</param>
		public RatingService(ILogger logger, IMvxMessenger mvxMessenger, IDynamicStorageManager<PersistableCommonData> dynamicStorageManager, IApplicationConfiguration applicationConfiguration)
		{
			Guard.NotNull(logger, nameof(logger));
			Guard.NotNull(mvxMessenger, nameof(mvxMessenger));
			Guard.NotNull(dynamicStorageManager, nameof(dynamicStorageManager));
			Guard.NotNull(applicationConfiguration, nameof(applicationConfiguration));

			_loggger = logger;
			_dynamicStorageManager = dynamicStorageManager;
			_messageBus = mvxMessenger;
			_applicationConfigruation = applicationConfiguration;
		}

		/// <inheritdoc />
		public bool IsAllowedToRate
		{
			get
			{
				var commonData = _dynamicStorageManager.GetEntryForRowId(PersistableCommonData.CommonDataRowId);
				Guard.NotNull(commonData, nameof(commonData));

				// The flag is stored as an integer, and any positive value counts as allowed.
				return commonData.IsAllowedToShowRating > 0;
			}
		}

		/// <inheritdoc />
		public Task IncrementChannelExecutedCounter()
		{
			var commonData = _dynamicStorageManager.GetEntryForRowId(PersistableCommonData.CommonDataRowId);

			if (commonData is null)
			{
				// A missing row starts from a new object, so the first increment produces a
				// counter of 1.
				commonData = new PersistableCommonData();
			}

			Guard.NotNull(commonData, nameof(commonData));

			commonData.ChannelExecutedCounter += 1;
			_dynamicStorageManager.Set(commonData);

			// Example: with ShowRatingExecutionCounter set to 5, counters 5, 10 and 15 set the
			// flag, while counter 7 leaves it unchanged.
			if (commonData.ChannelExecutedCounter % _applicationConfigruation.ShowRatingExecutionCounter == 0)
			{
				SetAllowedToRate(true);
			}

			return Task.CompletedTask;
		}

		/// <summary>
		/// This method reads the row again instead of reusing the caller's object, so it depends on
		/// the row having been stored just before.
		/// </summary>
		private void SetAllowedToRate(bool isAllowedToRate)
		{
			var commonData = _dynamicStorageManager.GetEntryForRowId(PersistableCommonData.CommonDataRowId);
			Guard.NotNull(commonData, nameof(commonData));

			commonData.IsAllowedToShowRating = isAllowedToRate ? 1 : 0;
			_dynamicStorageManager.Set(commonData);
		}

		/// <inheritdoc />
		public Task TryToSendRatingMessage()
		{
			var commonData = _dynamicStorageManager.GetEntryForRowId(PersistableCommonData.CommonDataRowId);
			if (commonData is null)
				return Task.CompletedTask;

			if (commonData.IsAllowedToShowRating > 0)
			{
				// The continuation is not awaited, so the returned task completes immediately and
				// the message is published about one second later.
				Task.Delay(WaitingTimeForShowingReview).ContinueWith(task =>
				{
					_messageBus.Publish(new RatingMessage(this, true));
				});

				// The flag is cleared right away, so a second call during the delay publishes
				// nothing more.
				SetAllowedToRate(false);
			}

			return Task.CompletedTask;
		}
	}
}
