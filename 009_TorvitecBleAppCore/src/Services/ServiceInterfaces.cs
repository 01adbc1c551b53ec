using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Torvitec.App.Core.VersionInfo;
using Torvitec.App.Core.ViewModels;

namespace Torvitec.BleApp.Core.Services.HelpDesk
{
    /// <summary>
    /// Help pages (onboarding items) on accounts, key types and resetting a device.
    /// </summary>
    public interface IUserHelpService
    {
        Task<List<OnboardingItemViewModel>> CreateAccountHelpInformationAsync();

        Task<List<OnboardingItemViewModel>> CreateKeyTypeInformationAsync();

        Task<List<OnboardingItemViewModel>> CreateSilentDriveBleResetInformationAsync();

        Task<List<OnboardingItemViewModel>> CreateSupraMaticBleResetInformationAsync();
    }
}

namespace Torvitec.BleApp.Core.Services.Common
{
    /// <summary>
    /// Release notes of the running version, shown once per version.
    /// </summary>
    public interface IVersionInfoService
    {
        Task<bool> ShouldShowVersionInfo();

        Task<bool> SetHasShownVersionInfoForThisVersion();

        Task<VersionInfoModel> GetVersionInfoForCurrentVersion(string appIdentifier);
    }

    /// <summary>
    /// Counts channel executions and asks for a rating now and then.
    /// </summary>
    public interface IRatingService
    {
        Task IncrementChannelExecutedCounter();

        Task TryToSendRatingMessage();
    }
}

namespace Torvitec.BleApp.Core.Services.ExceptionMessageHandling
{
    /// <summary>
    /// Turns HTTP failures into exceptions with a localized message.
    /// </summary>
    public interface IExceptionMessageHandlingService
    {
        void ThrowDetailedHttpRequestException(HttpRequestException httpRequestException);

        Exception GetDetailedHttpRequestException(HttpRequestException httpRequestException);
    }
}

namespace Torvitec.BleApp.Core.Services
{
    /// <summary>
    /// Triggers channels of appliances coming into range; it works from construction on, through
    /// its message subscriptions.
    /// </summary>
    public interface ICloseRangeCommandsService : IDisposable
    {
    }
}
