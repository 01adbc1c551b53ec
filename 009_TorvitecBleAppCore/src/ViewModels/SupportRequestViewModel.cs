/*
 * Gathers diagnostics about the phone, the app, the known appliances, the account state, purchases
 * and shared keys, and sends them to support as an email through the sharing service. Both send
 * commands show a loading indicator and run BuildAndSendEmail; the develop variant also attaches
 * two database files. Each Retrieve method queries its services when called and returns a
 * dictionary or list. The matching Create method turns that result into plain-text lines. The text
 * attachment and the mail body each call the Retrieve methods again, so the data is gathered twice
 * and nothing is cached between them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Torvitec.App.Core.Interfaces;
using Torvitec.App.Core.Navigation;
using Torvitec.App.Core.Services;
using Torvitec.App.Core.ViewModels;
using Torvitec.BleApp.Core.Configurations;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Services;
using Torvitec.BleApp.Core.Services.Common;
using Torvitec.BleApp.Core.Services.Sharing;
using Torvitec.BleApp.Core.Services.Sharing.Exceptions;
using Torvitec.Core;
using Microsoft.Maui.Storage;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using SAL.BlueConnect.API.Keys;
using FileSystem = Microsoft.Maui.Storage.FileSystem;
using Strings = Torvitec.BleApp.Core.Strings;

namespace Torvitec.BleApp.Core.ViewModels;

/// <summary>
/// Page view model for the support request screen; it exposes the branding text and image, two send
/// commands and a cancel command.
/// </summary>
public class SupportRequestViewModel : PageViewModel
{
    private readonly IMvxExtendedNavigationService _navigationService;
    private readonly IUserDialogs _userDialogs;
    private readonly IEssentialsDeviceInfoService _deviceInfo;

    private readonly ISharingService _sharingService;

    private readonly IAppliancesService _appliancesService;
    private readonly IDiagnosticsDataService _diagnosticsDataService;
    private readonly IPrivacyPolicyApprovalService _privacyPolicyApprovalService;
    private readonly IKeyChainService _keyChainService;
    private readonly IKeyStorageService _keyStorageService;
    /// <summary>
    /// The command fields start null and are filled on first access by their properties.
    /// </summary>
    private ICommand? _cancelCommand;
    private IMvxAsyncCommand? _sendRequestCommand;

    private IMvxAsyncCommand? _sendDevelopRequestCommand;
    private readonly IUserAuthenticationService _userAuthenticationService;
    private readonly IPurchaseItemService _purchaseItemService;

    /// <summary>
    /// Every dependency is checked with Guard.NotNull before it is stored, so a missing
    /// registration fails here rather than later when a command runs.
    /// </summary>
    public SupportRequestViewModel(IMvxExtendedNavigationService navigationService,
        IUserDialogs userDialogs,
        IEssentialsDeviceInfoService deviceInfo,
        ISharingService sharingService,
        IAppliancesService appliancesService,
        IDiagnosticsDataService diagnosticsDataService,
        IPrivacyPolicyApprovalService privacyPolicyApprovalService,
        IUserAuthenticationService userAuthenticationService,
        IPurchaseItemService purchaseItemService,
        IKeyChainService keyChainService,
        IKeyStorageService keyStorageService)
    {
        Guard.NotNull(navigationService, nameof(navigationService));
        Guard.NotNull(userDialogs, nameof(userDialogs));
        Guard.NotNull(deviceInfo, nameof(deviceInfo));
        Guard.NotNull(sharingService, nameof(sharingService));
        Guard.NotNull(appliancesService, nameof(appliancesService));
        Guard.NotNull(diagnosticsDataService, nameof(diagnosticsDataService));
        Guard.NotNull(privacyPolicyApprovalService, nameof(privacyPolicyApprovalService));
        Guard.NotNull(userAuthenticationService, nameof(userAuthenticationService));
        Guard.NotNull(purchaseItemService, nameof(purchaseItemService));
        Guard.NotNull(keyChainService, nameof(keyChainService));
        Guard.NotNull(keyStorageService, nameof(keyStorageService));

        _navigationService = navigationService;
        _userDialogs = userDialogs;
        _deviceInfo = deviceInfo;
        _sharingService = sharingService;
        _appliancesService = appliancesService;
        _diagnosticsDataService = diagnosticsDataService;
        _privacyPolicyApprovalService = privacyPolicyApprovalService;
        _userAuthenticationService = userAuthenticationService;
        _purchaseItemService = purchaseItemService;
        _keyChainService = keyChainService;
        _keyStorageService = keyStorageService;

        // The page title is set once at construction and does not depend on the customer app id.
        Title = Strings.SupportRequestTitle;
    }

    /// <summary>
    /// The text is chosen by customer app id, and any id not listed gets the Torvitec description.
    /// </summary>
    public string EmailDescription
    {
        get
        {
            if (OemConfiguration.CustomerAppId == CustomAppId.Midazo)
                return Strings.SupportRequestDescriptionMidazo;
            if (OemConfiguration.CustomerAppId == CustomAppId.Cynetec)
                return Strings.SupportRequestDescriptionCynetec;
            if (OemConfiguration.CustomerAppId == CustomAppId.Cymero)
                return Strings.SupportRequestDescriptionCymero;
            if (OemConfiguration.CustomerAppId == CustomAppId.Velretix)
                return Strings.SupportRequestDescriptionVelretix;

            return Strings.SupportRequestDescriptionTorvitec;
        }
    }

    /// <summary>
    /// Resource name of the support image. The app-id checks run in the same order as in
    /// EmailDescription, and any id not listed falls through to "im_support".
    /// </summary>
    public string ImageName
    {
        get
        {
            if (OemConfiguration.CustomerAppId == CustomAppId.Midazo)
                return "im_support_midazo";
            if (OemConfiguration.CustomerAppId == CustomAppId.Cynetec)
                return "im_support_cynetec";
            if (OemConfiguration.CustomerAppId == CustomAppId.Cymero)
                return "im_support_cymero";
            if (OemConfiguration.CustomerAppId == CustomAppId.Velretix)
                return "im_support_velretix";

            return "im_support";
        }
    }

    /// <summary>
    /// Fixed recipient address; BuildAndSendEmail puts it in the email's To list as the only entry.
    /// </summary>
    public string SupportRequestEmailAddress => "support@appvendor.example";

    /// <summary>
    /// The ??= creates the command once on first read, so each later binding read gets the same
    /// instance.
    /// </summary>
    public IMvxAsyncCommand SendRequest => _sendRequestCommand ??=
        new MvxAsyncCommand(DoSendRequest);

    public IMvxAsyncCommand SendDevelopRequest => _sendDevelopRequestCommand ??=
        new MvxAsyncCommand(DoSendDevelopRequest);

    public ICommand CancelCommand => _cancelCommand ??=
        new MvxCommand(TriggerCancel);

    /// <summary>
    /// Closes this view model through the navigation service; no email is sent and no file is
    /// written.
    /// </summary>
    private void TriggerCancel()
    {
        _navigationService.Close(this);
    }

    private async Task DoSendRequest()
    {
        // The loading dialog is disposed when the using block ends, so it is also dismissed if
        // BuildAndSendEmail throws.
        using (_userDialogs.Loading(Strings.CommonLoading))
        {
            await BuildAndSendEmail().ConfigureAwait(false);
        }
    }

    private async Task DoSendDevelopRequest()
    {
        using (_userDialogs.Loading(Strings.CommonLoading))
        {
            // Passing true makes BuildAndSendEmail attach the two database files as well as the
            // text overview.
            await BuildAndSendEmail(true).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Keys are the labels printed in the report, and insertion order sets the line order. The
    /// manufacturer is upper-cased, so a value like "samsung" prints as "SAMSUNG".
    /// </summary>
    private Dictionary<string, string> RetrieveMobileData()
    {
        return new Dictionary<string, string>
        {
            { "Operating System", _deviceInfo.Platform.ToString() },
            { "Operating System Version", _deviceInfo.VersionString },
            { "Mobile Brand", _deviceInfo.Manufacturer.ToUpper() },
            { "Mobile Model", _deviceInfo.Name },
        };
    }

    /// <summary>
    /// The two service calls run one after the other, in the order of the initializer entries.
    /// </summary>
    private async Task<Dictionary<string, bool>> RetrieveUserConfigurationStatistic()
    {
        var statistic = new Dictionary<string, bool>
        {
            { "User logged in?", await _userAuthenticationService.IsLoggedIn().ConfigureAwait(false) },
            {
                "Dashboard data sharing allowed?",
                await _privacyPolicyApprovalService.IsPrivacyPolicyApproved().ConfigureAwait(false)
            }
        };

        return statistic;
    }

    private async Task<Dictionary<string, int>> RetrieveKeyStatistic()
    {
        // Only validated purchase items are counted, both in the total and in the per-SKU groups.
        var allPurchasedItems = await _purchaseItemService.GetAllValidatedPurchaseItemsAsync();
        var statistic = new Dictionary<string, int>();

        statistic.Add("Key contingents purchased", allPurchasedItems.Count);

        if (allPurchasedItems.Count >= 0)
        {
            // One entry is added per distinct ProductSkuId, with its item count. For example,
            // three items with SKU ids A, A and B produce a total of 3, then "A": 2 and "B": 1.
            var groups = allPurchasedItems.GroupBy(item => item.ProductSkuId);

            foreach (var group in groups) statistic.Add(group.Key, group.Count());
        }

        return statistic;
    }

    private async Task<Dictionary<string, int>> RetrieveKeySharingStatistic()
    {
        var statistic = new Dictionary<string, int>();

        // Shared keys are collected across every known device: the keys for each device come from
        // the key chain, and their share records come from key storage for that device id.
        var devices = _appliancesService.KnownDevices;

        var tempSharedKeysInformation = new List<SharedKeyInformation>();
        var tempUserKeys = new List<AuthenticationKey>();

        foreach (var device in devices)
        {
            var keysForDevice = _keyChainService.KeysForDevice(device).ToList();
            tempUserKeys.AddRange(keysForDevice);
            tempSharedKeysInformation.AddRange(_keyStorageService.LoadSharedKeyInformationForKeys(device.DeviceId,
                keysForDevice));
        }

        // A share record counts as shared only if it has a non-empty token and its state is
        // neither RetrievalTimeout nor InvalidatedByAction.
        var allSharedKeys = tempSharedKeysInformation.Where(item =>
            item.ShareToken != string.Empty && item.State != SharingState.RetrievalTimeout &&
            item.State != SharingState.InvalidatedByAction).ToList();

        // A user key is counted when some remaining share record has the same key id and the same
        // device. For example, three keys where only one has a record with a token and a valid
        // state give "Shared Keys": 1.
        var allSharedkeysForUser = tempUserKeys.Where(item => allSharedKeys.Exists(ski =>
                                                                  ski.KeyId == item.Id && ski.DeviceId ==
                                                                  item.KeyInfo.Device))
            .ToArray();

        if (allSharedkeysForUser.Count() >= 0)
        {
            statistic.Add("Shared Keys", allSharedkeysForUser.Count());
            // The counts are then broken down by key type, and each type is given a readable name
            // by GetNameByKeyType.
            var groups = allSharedkeysForUser.GroupBy(item => item.Type);

            foreach (var group in groups) statistic.Add(GetNameByKeyType(group.Key), group.Count());
        }

        return statistic;
    }

    /// <summary>
    /// Maps the key types that have a readable name; every other KeyType value falls to "Other
    /// Key".
    /// </summary>
    private string GetNameByKeyType(KeyType keyType)
    {
        switch (keyType)
        {
            case KeyType.USER_KEY:
                return "User Key";
            case KeyType.ONE_TIME_KEY:
                return "One Time Key";
            case KeyType.ROOT_ACCESS_KEY:
                return "Administrator Key";
            default:
                return "Other Key";
        }
    }

    /// <summary>
    /// Builds one entry per known device, in the order KnownDevices returns them. Each entry pairs
    /// a display name with a line of version and product details.
    /// </summary>
    private List<(string device, string data)> RetrieveTeachedDevicesStatistic()
    {
        var statistic = new List<(string device, string data)>();

        foreach (var device in _appliancesService.KnownDevices)
        {
            string deviceType = null;
            // The match is on the runtime type's simple name string. A configuration type whose
            // name is not one of these four prints as "Unknown Device".
            switch (device.UserConfiguration.GetType().Name)
            {
                case "SupraMatic4ApplianceUserConfiguration":
                    deviceType = SupraMatic4ApplianceUserConfiguration.GetNameForAppliance();
                    break;
                case "RollMatic2ApplianceUserConfiguration":
                    deviceType = RollMatic2ApplianceUserConfiguration.GetNameForAppliance();
                    break;
                case "HetsbtApplianceUserConfiguration":
                    deviceType = HetsbtApplianceUserConfiguration.GetNameForAppliance();
                    break;
                case "SilentDrive2ApplianceUserConfiguration":
                    deviceType = SilentDrive2ApplianceUserConfiguration.GetNameForAppliance();
                    break;
                default:
                    deviceType = "Unknown Device";
                    break;
            }

            // A null or empty control-unit software version is shown as "???" so the line always
            // has a value there.
            var swcu = string.IsNullOrEmpty(device.SoftwareVersionControlUnit)
                ? "???"
                : device.SoftwareVersionControlUnit;
            // A null EngineType prints as its type's default value through GetValueOrDefault.
            statistic.Add((deviceType,
                $"SoftwareVersion: {swcu}, ProductClass: {device.ProductClass}, ProductID: {device.ProductId}, EngineType: {device.EngineType.GetValueOrDefault()}"));
        }

        return statistic;
    }

    /// <summary>
    /// Writes the text overview file, optionally adds the database paths, builds the mail body and
    /// hands everything to the sharing service using SharingApp.User as the mail client.
    /// </summary>
    private async Task BuildAndSendEmail(bool develop = false)
    {
        var mailClient = SharingApp.User;

        // Build TXT support request file
        var attachmentName = await BuildTxtAttachment("SupportRequestOverview").ConfigureAwait(false);
        // The attachment list holds file paths; the text overview is always the first entry.
        var attachmentList = new List<string> { attachmentName };

        if (develop)
        {
            var pathProvider = Mvx.IoCProvider.Resolve<IPathProvider>();
            // When the resolved provider is null, the method returns before the email
            // configuration is built, so nothing is sent.
            if (pathProvider == null)
                return;
            attachmentList.Add(pathProvider.ApplicationDatabaseStoragePath);
            attachmentList.Add(pathProvider.LibraryDatabaseStoragePath);
        }

        var emailConfig = new EmailConfiguration
        {
            Subject = Strings.SupportRequestMailSubject,
            Body = await PrepareEmailBody().ConfigureAwait(false),
            To = new List<string> { SupportRequestEmailAddress },
            Attachments = attachmentList
        };

        // Only MailClientNotFoundException is turned into an alert for the user; any other
        // exception from SendEmailAsync passes on to the command.
        try
        {
            await _sharingService.SendEmailAsync(emailConfig, mailClient).ConfigureAwait(false);
        }
        catch (MailClientNotFoundException)
        {
            await _userDialogs.AlertAsync(Strings.SupportRequestMailClientMissing).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Both separators are 50 characters long: the header line uses '=' and the subheader line uses
    /// '-'.
    /// </summary>
    private static string HeaderLine => new('=', 50);
    private static string SubheaderLine => new('-', 50);

    /// <summary>
    /// The sections follow a fixed order: device and app info, appliances, user state, purchased
    /// keys and shared keys.
    /// </summary>
    private async Task<string> BuildTxtAttachment(string fileName)
    {
        var _documentStringBuilder = new System.Text.StringBuilder();

        _documentStringBuilder.AppendLine(CreateGeneralMobilAndAppOverview(RetrieveMobileData()));
        _documentStringBuilder.AppendLine(CreateStatisticOverview(RetrieveTeachedDevicesStatistic()));
        _documentStringBuilder.AppendLine(
            CreateUserConfigurationOverview(await RetrieveUserConfigurationStatistic().ConfigureAwait(false)));
        _documentStringBuilder.AppendLine(
            CreateKeyOverview(await RetrieveKeyStatistic().ConfigureAwait(false)));
        _documentStringBuilder.AppendLine(
            CreateKeySharingOverview(await RetrieveKeySharingStatistic().ConfigureAwait(false)));

        string createdFileName = fileName + ".txt";

        // The file goes into the MAUI cache directory under a fixed name, so each request
        // overwrites the previous overview file. The full path is returned for use as an
        // attachment.
        string docFile = Path.Combine(FileSystem.CacheDirectory, createdFileName);
        File.WriteAllText(docFile, _documentStringBuilder.ToString());
        return docFile;
    }

    /// <summary>
    /// The body repeats the attachment's sections after a message template.
    /// </summary>
    private async Task<string> PrepareEmailBody()
    {
        var _documentStringBuilder = new System.Text.StringBuilder();

        _documentStringBuilder.AppendLine(CreateSupportRequestMessageTemplate());
        _documentStringBuilder.AppendLine(CreateGeneralMobilAndAppOverview(RetrieveMobileData()));
        _documentStringBuilder.AppendLine(CreateStatisticOverview(RetrieveTeachedDevicesStatistic()));
        _documentStringBuilder.AppendLine(
            CreateUserConfigurationOverview(await RetrieveUserConfigurationStatistic().ConfigureAwait(false)));
        _documentStringBuilder.AppendLine(
            CreateKeyOverview(await RetrieveKeyStatistic().ConfigureAwait(false)));
        _documentStringBuilder.AppendLine(
            CreateKeySharingOverview(await RetrieveKeySharingStatistic().ConfigureAwait(false)));

        return _documentStringBuilder.ToString();
    }

    /// <summary>
    /// Lays out the message text, blank lines, the greeting and more blank lines, then a header
    /// rule that separates it from the diagnostic sections.
    /// </summary>
    private string CreateSupportRequestMessageTemplate()
    {
        var sb = new System.Text.StringBuilder();
        sb.AppendFormat(CultureInfo.InvariantCulture, "{0}", Strings.SupportRequestMailMessage);
        sb.Append(Environment.NewLine);
        sb.Append(Environment.NewLine);
        sb.Append(Environment.NewLine);
        sb.Append(Environment.NewLine);
        sb.Append(Environment.NewLine);
        sb.Append(Environment.NewLine);

        sb.AppendFormat(CultureInfo.InvariantCulture, "{0}", Strings.SupportRequestEmailGreeting);
        sb.Append(Environment.NewLine);
        sb.Append(Environment.NewLine);
        sb.Append(Environment.NewLine);
        sb.Append(Environment.NewLine);
        sb.AppendLine(HeaderLine);

        return sb.ToString();
    }

    private string CreateGeneralMobilAndAppOverview(Dictionary<string, string> mobileInfos)
    {
        var sb = new System.Text.StringBuilder();
        // The time is read once, so the printed date and time come from the same instant.
        // ToLongDateString and ToShortTimeString format with the current culture, not the
        // invariant one.
        var timeSnapshot = DateTime.Now;

        sb.AppendFormat(CultureInfo.InvariantCulture, "{0}: {1} {2}: {3}",
            Strings.MenuDate,
            timeSnapshot.ToLongDateString(),
            Strings.Time,
            timeSnapshot.ToShortTimeString());
        sb.AppendLine();

        // The localized text receives the app name, app version and build as arguments.
        sb.Append($"{Strings.LanguageBinder.GetText("support_request_generated_by_app", Strings.AppName, _deviceInfo.AppVersionString, _deviceInfo.AppBuildString)}");
        sb.AppendLine();

        // Prints "live" or "dev" depending on the ConfigLiveApi build setting.
        sb.AppendFormat(CultureInfo.InvariantCulture, "{0}: {1}", "API",
            BuildConfigurations.ConfigLiveApi ? "live" : "dev");
        sb.AppendLine();

        sb.AppendLine(SubheaderLine);
        // One "label: value" line is printed per mobile data entry, between two subheader rules.
        foreach (var mobileInfo in mobileInfos)
        {
            sb.AppendFormat(CultureInfo.InvariantCulture, "{0}: {1}",
                mobileInfo.Key,
                mobileInfo.Value);
            sb.AppendLine();
        }

        sb.AppendLine(SubheaderLine);

        return sb.ToString();
    }

    /// <summary>
    /// Prints a heading and then one "name: details" line per appliance. With no known devices,
    /// only the heading is printed.
    /// </summary>
    private string CreateStatisticOverview(List<(string device, string data)> statistic)
    {
        var sb = new System.Text.StringBuilder();

        sb.AppendFormat(CultureInfo.InvariantCulture, "{0}", "Teached Devices:");
        sb.AppendLine();

        foreach (var item in statistic)
        {
            sb.AppendFormat(CultureInfo.InvariantCulture, "{0}: {1}",
                item.device,
                item.data);
            sb.AppendLine();
        }

        return sb.ToString();
    }

    private string CreateUserConfigurationOverview(Dictionary<string, bool> statistic)
    {
        var sb = new System.Text.StringBuilder();

        sb.AppendFormat(CultureInfo.InvariantCulture, "{0}", "User App State:");
        sb.AppendLine();

        foreach (var item in statistic)
        {
            // The labels already end in a question mark, so no colon is added. A bool prints as
            // True or False, giving lines like "User logged in? True".
            sb.AppendFormat(CultureInfo.InvariantCulture, "{0} {1}",
                item.Key,
                item.Value);
            sb.AppendLine();
        }

        return sb.ToString();
    }

    /// <summary>
    /// Prints each entry as "key: count", starting with the total, which
    /// RetrieveKeySharingStatistic adds before the per-type counts.
    /// </summary>
    private string CreateKeySharingOverview(Dictionary<string, int> statistic)
    {
        var sb = new System.Text.StringBuilder();
        foreach (var item in statistic)
        {
            sb.AppendFormat(CultureInfo.InvariantCulture, "{0}: {1}",
                item.Key,
                item.Value);
            sb.AppendLine();
        }

        return sb.ToString();
    }

    private string CreateKeyOverview(Dictionary<string, int> statistic)
    {
        var sb = new System.Text.StringBuilder();
        foreach (var item in statistic)
        {
            var name = item.Key;
            // SKU keys are matched case-insensitively, and "skk" is checked first. A key
            // containing "skk" prints as "Small Contingent", one containing "skm" but not "skk"
            // prints as "Big Contingent", and any other key, including the total line, keeps its
            // own name.
            if (item.Key.ToLower().Contains("skk"))
                name = "Small Contingent";
            else if (item.Key.ToLower().Contains("skm")) name = "Big Contingent";

            sb.AppendFormat(CultureInfo.InvariantCulture, "{0}: {1}",
                name,
                item.Value);
            sb.AppendLine();
        }

        return sb.ToString();
    }
}
