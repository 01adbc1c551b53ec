/*
 * Lets the user configure a home-screen app widget by picking one stored appliance and one of its
 * channels. OnCreate sets up the MvvmCross container if it is missing, loads appliances from four
 * storage managers and shows a cancel-only view; CheckViewState then asks for permissions and,
 * only if they are granted and at least one appliance exists, InitializeDataView swaps in the
 * device and channel spinners and a create button. Picking a device loads its channels, and the
 * create button writes the choice into per-widget shared preferences, pushes RemoteViews to the
 * widget and returns Ok with the widget id. Container singletons are cleared in OnDestroy only
 * when this activity created the container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Android.App;
using Android.Appwidget;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Google.Android.Material.AppBar;
using Torvitec.App.Android.Localization;
using Torvitec.App.Android.Permissions;
using Torvitec.App.Android.Services;
using Torvitec.App.Core.Interfaces;
using Torvitec.App.Core.Services;
using Torvitec.App.Core.Services.Permissions;
using Torvitec.BleApp.Core;
using Torvitec.BleApp.Core.Models.Persistance;
using Torvitec.BleApp.Core.Services;
using Torvitec.Core.Collections.ObjectModel;
using Torvitec.Core.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.ApplicationModel;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.IoC;
using MvvmCross.Localization;
using MvvmCross.Platforms.Android.Views;
using NLog.Extensions.Logging;
using SAL.DynamicStorage;
using SQLitePCL;

namespace Torvitec.BleApp.Android.Widget
{
    [Activity(Label = "Configuration", ScreenOrientation = ScreenOrientation.SensorPortrait, Theme = "@style/AppTheme", Exported = true, Name = "eu.torvitec.ast.telnotra.AppWidgetConfigurationActivity")]
    [IntentFilter(new string[] { "android.appwidget.action.APPWIDGET_CONFIGURE" })]
    public class AppWidgetConfigurationActivity : Activity, ActivityCompat.IOnRequestPermissionsResultCallback
    {
        // Read-only view over the appliances loaded in OnCreate; the device spinner's item order
        // and the position lookup in OnDeviceItemSelected are both derived from it.
        private ReadOnlyObservableList<IAppliancePersistable> _appliances;
        // Channels of the currently selected device, in the same order as the channel spinner, so
        // a spinner position indexes straight into it; null until a device is selected.
        private IList<IChannel>? _knownChannelsForSelectedDevice;
        // Collects the appliances from all four storage managers before they are wrapped in
        // _appliances.
        private List<IAppliancePersistable> _knownAppliances;
        // True only when SetupMvvmCross created the IoC container itself, which tells OnDestroy
        // that it owns the singletons and may clear them.
        private bool isRegisterInWidget = false;

        private Spinner? deviceSpinner;
        private Spinner? channelSpinner;

        private View emptyView;
        // Holds the one handler attached to the shared widget_create button, so InitializeDataView
        // can detach the cancel handler before attaching the create handler.
        private EventHandler? _onButtonClick;

        // Set by OnDeviceItemSelected and read by the create handler when it writes the widget's
        // name and id.
        private IAppliance? _selectedDevice;
        // Reset to null on every device change; while it is null the create button does nothing.
        private IChannel? _selectedChannel;

        // Passes permission results to MAUI Essentials, which was initialised in SetupMvvmCross,
        // so that the awaited EnsureHasPermissionsAsync call in CheckViewState can complete.
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
        protected override void OnCreate(Bundle savedInstanceState)
        {
            Log.Error("test", "ConfigActivity");

            base.OnCreate(savedInstanceState);

            // Writes a boolean flag to a separate shared-preferences file; Commit writes it
            // synchronously before setup goes on.
            var sharedPrefs = GetSharedPreferences(AppWidgetSharedPreferencesKeys.PrefsFromWidgetFileName, FileCreationMode.Private);
            var editor = sharedPrefs.Edit();
            editor.PutBoolean(AppWidgetSharedPreferencesKeys.PrefsFromWidgetValue, true);
            editor.Commit();

            Log.Error("test", "base.ConfigActivity");

            // An app widget host removes a widget whose configuration activity finishes with
            // Canceled, so leaving by back or by the cancel button drops the widget; only the
            // create handler replaces this with Ok.
            SetResult(Result.Canceled); // no one listening to this => cancel
            SetContentView(Resource.Layout.widget_configuration);

            Log.Error("test", "ConfigActivity--> Layout");

            _knownAppliances = new List<IAppliancePersistable>();


            // The container and the services it registers must exist before the storage managers
            // are resolved below.
            SetupMvvmCross(this, savedInstanceState);
            // The cancel-only view is shown first, so the user sees something while the permission
            // check runs; CheckViewState may replace it later.
            InitializeEmptyView();
            Log.Error("TelnoTra Widget", "After InitializeEmpty");
            // One try block covers all four loads, so if one throws the list keeps only the
            // appliances added before it; for example a failure on the third manager leaves just
            // the first two kinds.
            try
            {
                GetAppliances(Mvx.IoCProvider!.Resolve<IDynamicStorageManager<PersistableHetsbtAppliance>>(), _knownAppliances);
                GetAppliances(Mvx.IoCProvider!.Resolve<IDynamicStorageManager<PersistableRollmatic2Appliance>>(), _knownAppliances);
                GetAppliances(Mvx.IoCProvider!.Resolve<IDynamicStorageManager<PersistableSupraMatic4Appliance>>(), _knownAppliances);
                GetAppliances(Mvx.IoCProvider!.Resolve<IDynamicStorageManager<PersistableSilentDrive2Appliance>>(), _knownAppliances);
            }
            catch (Exception ex)
            {
                Log.Error("TelnoTra Widget", "OnCreateGetAppliances: " + ex.Message + " \n " + ex.StackTrace);
            }
            

            Log.Error("TelnoTra Widget", $"Known Appliances Count: {_knownAppliances.Count}");
            // Both branches produce an observable collection; the empty case simply wraps a new
            // empty one and leaves the data view unused.
            if (_knownAppliances.Count == 0)
            {
                _appliances = new(new System.Collections.ObjectModel.ObservableCollection<IAppliancePersistable>());
        }
            else
            {
                _appliances = new(new System.Collections.ObjectModel.ObservableCollection<IAppliancePersistable>(_knownAppliances));
            }

            Log.Error("TelnoTra Widget", $"Appliances Count: {_appliances.Count}");
            // Started without awaiting, so OnCreate returns while the permission request is still
            // pending.
            CheckViewState().InterceptFailures();

            Log.Error("test", "ConfigActivity--> initializeService");
        }

        // Shows the spinners only when the widget permission set is granted and at least one
        // appliance is known; in any other case, and when the permission call throws, the empty
        // cancel view from OnCreate stays.
        private async Task CheckViewState()
        {
            Log.Error("TelnoTra Widget", "ViewState");
            IPermissionsService? _permissionsService = Mvx.IoCProvider!.Resolve<Torvitec.App.Core.Services.Permissions.IPermissionsService>();

            Log.Error("TelnoTra Widget", $"Permission service found:{_permissionsService != null}");
            try
            {
                PermissionSetItem permission = PermissionSetTelnoTra.WidgetService;
                // ConfigureAwait(false) lets the code after this await run off the UI thread,
                // which is why InitializeDataView does its work inside RunOnUiThread.
                var grantBtPermission = await _permissionsService!.EnsureHasPermissionsAsync(permission).ConfigureAwait(false);
                Log.Error("TelnoTra Widget", $"Permission granted: {grantBtPermission}");
                Log.Error("TelnoTra Widget", $"Appliance Count: {_appliances.Count}");
                if (grantBtPermission && _appliances.Count > 0)
                {
                    InitializeDataView();
                }
            }
            catch (Exception ex)
            {
                Log.Error("TelnoTra Widget", $"EnsureHasPermissionsAsync: {ex.Message} \n {ex.StackTrace} ");
            }
        }

        // Looks up the same views as InitializeEmptyView, hides the empty panel, fills the device
        // spinner and turns the shared button into the create button, all on the UI thread.
        public void InitializeDataView()
        {
            RunOnUiThread(() =>
            {
                deviceSpinner = FindViewById<Spinner>(Resource.Id.spinnerDevices);
                channelSpinner = FindViewById<Spinner>(Resource.Id.spinnerChannels);
                emptyView = FindViewById<View>(Resource.Id.widget_required_cancel);
                var createWidgetButton = FindViewById<Button>(Resource.Id.widget_create);
                var titleToolbar = FindViewById<MaterialToolbar>(Resource.Id.toolbar)!;
                TextView? textViewDevices = (TextView?)FindViewById(Resource.Id.textViewDevices);
                TextView? textViewChannels = (TextView?)FindViewById(Resource.Id.textViewChannels);

                titleToolbar.Title = Strings.WidgetTitle;

                Log.Error("test", "ConfigActivity--> get Layout");
                emptyView.Visibility = ViewStates.Invisible;
                // Appliances are keyed by DeviceId, so two appliances with the same DeviceId make
                // ToDictionary throw; OnDeviceItemSelected builds the same dictionary so that a
                // spinner position maps to the same appliance.
                var deviceAdapter = new ArrayAdapter(this, Resource.Layout.texview_list_item, _appliances.ToDictionary(a => a.ToInstance().DeviceId).Values.Select(d => d.Name.ToString()).ToList());
                deviceAdapter.SetDropDownViewResource(Resource.Layout.texview_list_item);
                deviceSpinner!.Adapter = deviceAdapter;
                // This handler loads the channels for each device the user picks, including the
                // first one selected below.
                deviceSpinner!.ItemSelected += OnDeviceItemSelected;
                // Selects the first device without animation; the handler attached just above is
                // what fills the channel spinner for it.
                deviceSpinner.SetSelection(0, false);

                deviceSpinner.Visibility = ViewStates.Visible;
                channelSpinner!.Visibility = ViewStates.Visible;
                textViewDevices!.Visibility = ViewStates.Visible;
                textViewChannels!.Visibility = ViewStates.Visible;
                createWidgetButton.Text = Strings.WidgetCreate;

                // A default of 0 matches Android's invalid app widget id, the value read when the
                // launching intent carries no widget id.
                int widgetId = Intent!.GetIntExtra(AppWidgetManager.ExtraAppwidgetId, 0);
                AppWidgetManager widgetManager = AppWidgetManager.GetInstance(this)!;
                AppWidgetProviderInfo widgetProviderInfo = widgetManager.GetAppWidgetInfo(widgetId);
                var configView = new RemoteViews(PackageName, widgetProviderInfo.InitialLayout);
                var receiverClassType = typeof(BaseAppWidget);


                if (widgetId == 0)
                {
                    Finish();
                    return;
                }

                // Detaches the cancel handler set by InitializeEmptyView, so that one tap does not
                // both close the screen and create the widget.
                createWidgetButton.Click -= _onButtonClick;
                _onButtonClick = (s, e) =>
                {
                    if (_selectedChannel == null)
                        return;

                    // The layout the widget was created with picks the receiver class for its
                    // click intent; a layout not listed here gets no click intent.
                    switch (widgetProviderInfo.InitialLayout)
                    {
                        case Resource.Layout.small_app_widget_layout:
                            receiverClassType = typeof(SmallAppWidget);
                            configView.SetOnClickPendingIntent(Resource.Id.smallWidget, AppWidgetHelper.GetPendingSelfIntent(this, AppWidgetHelper.WidgetClickIntentAction, widgetId, receiverClassType));
                            // A known application package name chooses its own brand logo for the
                            // small widget; any other package uses the default logo.
                            switch (ApplicationContext.PackageName)
                            {
                                case "eu.torvitec.midazo.telnotra":
                                    configView.SetImageViewResource(Resource.Id.widget_icon, Resource.Drawable.ic_midazo_logo);
                                    break;
                                case "eu.torvitec.cynetec.telnotra":
                                    configView.SetImageViewResource(Resource.Id.widget_icon, Resource.Drawable.ic_cynetec_logo);
                                    break;
                                case "eu.torvitec.cymero.telnotra":
                                    configView.SetImageViewResource(Resource.Id.widget_icon, Resource.Drawable.ic_cymeromatic_logo);
                                    break;
                                case "eu.torvitec.velretix.telnotra":
                                    configView.SetImageViewResource(Resource.Id.widget_icon, Resource.Drawable.ic_velretix_logo);
                                    break;
                                default:
                                    configView.SetImageViewResource(Resource.Id.widget_icon, Resource.Drawable.ic_torvitec_logo);
                                    break;
                            }
                            break;
                        case Resource.Layout.square_app_widget_layout:
                            receiverClassType = typeof(SquareAppWidget);
                            configView.SetOnClickPendingIntent(Resource.Id.widget_container, AppWidgetHelper.GetPendingSelfIntent(this, AppWidgetHelper.WidgetClickIntentAction, widgetId, receiverClassType));
                            break;
                        default:
                            receiverClassType = typeof(BaseAppWidget);
                            break;
                    }
                    // Switches the widget's RemoteViews from the placeholder panel to the data
                    // panel showing the chosen device and channel.
                    configView.SetViewVisibility(Resource.Id.widget_data_create, ViewStates.Visible);
                    configView.SetViewVisibility(Resource.Id.widget_required_cancel, ViewStates.Invisible);
                    configView.SetTextViewText(Resource.Id.textViewWidgetName, _selectedDevice!.Name.ToString());
                    configView.SetTextViewText(Resource.Id.textViewWidgetChannel, _selectedChannel!.Name.ToString());
                    configView.SetImageViewResource(Resource.Id.widget_channel_icon, AppWidgetHelper.GetChannelImageResource(_selectedChannel.Category, true));

                    // Each value is stored under the widget id, so every widget instance keeps its
                    // own device, channel, action and layout; the has-data flag is written last.
                    AppWidgetHelper.SaveStringInSharedPrefs(this, widgetId, AppWidgetSharedPreferencesKeys.PrefsPrefixDeviceNameString, _selectedDevice.Name.ToString());
                    AppWidgetHelper.SaveStringInSharedPrefs(this, widgetId, AppWidgetSharedPreferencesKeys.PrefsPrefixDeviceIdString, _selectedDevice.DeviceId.ToString());
                    AppWidgetHelper.SaveStringInSharedPrefs(this, widgetId, AppWidgetSharedPreferencesKeys.PrefsPrefixIntentActionString, AppWidgetHelper.WidgetClickIntentAction);
                    AppWidgetHelper.SaveStringInSharedPrefs(this, widgetId, AppWidgetSharedPreferencesKeys.PrefsPrefixChannelNameString, _selectedChannel.Name.ToString());
                    AppWidgetHelper.SaveIntInSharedPrefs(this, widgetId, AppWidgetSharedPreferencesKeys.PrefsPrefixIconResourceInt, AppWidgetHelper.GetChannelImageResource(_selectedChannel.Category, true));
                    AppWidgetHelper.SaveIntInSharedPrefs(this, widgetId, AppWidgetSharedPreferencesKeys.PrefsPrefixChannelActionInt, (int)_selectedChannel.Action);
                    AppWidgetHelper.SaveIntInSharedPrefs(this, widgetId, AppWidgetSharedPreferencesKeys.PrefsPrefixWidgetLayoutInt, widgetProviderInfo.InitialLayout);
                    AppWidgetHelper.SaveIntInSharedPrefs(this, widgetId, AppWidgetSharedPreferencesKeys.PrefsPrefixWidgetId, widgetId);
                    AppWidgetHelper.SaveBoolInSharedPrefs(this, widgetId, AppWidgetSharedPreferencesKeys.PrefsPrefixHasDataBool, true);

                    // Pushes the configured RemoteViews to the host before the activity finishes.
                    widgetManager.UpdateAppWidget(widgetId, configView);

                    // Returning Ok with the same widget id tells the host that configuration
                    // succeeded, replacing the Canceled result set in OnCreate.
                    Intent resultValue = new Intent();
                    resultValue.PutExtra(AppWidgetManager.ExtraAppwidgetId, widgetId);
                    SetResult(Result.Ok, resultValue);

                    Finish();
                };
                createWidgetButton.Click += _onButtonClick;
            });
        }

        // Shows the placeholder panel with a brand image and hides the spinners and their labels;
        // the shared widget_create button is relabelled as cancel and only closes the activity.
        public void InitializeEmptyView()
        {
            RunOnUiThread(() =>
            {
                deviceSpinner = FindViewById<Spinner>(Resource.Id.spinnerDevices);
                channelSpinner = FindViewById<Spinner>(Resource.Id.spinnerChannels);
                emptyView = FindViewById<View>(Resource.Id.widget_required_cancel);
                var cancelWidgetButton = FindViewById<Button>(Resource.Id.widget_create);
                var titleToolbar = FindViewById<MaterialToolbar>(Resource.Id.toolbar)!;
                TextView? textViewDevices = (TextView?)FindViewById(Resource.Id.textViewDevices);
                TextView? textViewChannels = (TextView?)FindViewById(Resource.Id.textViewChannels);

                titleToolbar.Title = Strings.WidgetTitle;

                Log.Error("test", "ConfigActivity--> get Layout");
                emptyView.Visibility = ViewStates.Visible;
                var emptyImage = (ImageView)FindViewById(Resource.Id.widget_required_image)!;
                // Same package-name choice as the small widget logo, here for the larger landscape
                // image.
                switch (ApplicationContext.PackageName)
                {
                    case "eu.torvitec.midazo.telnotra":
                        emptyImage.SetImageResource(Resource.Drawable.midazo_logo_widget_landscape);
                        break;
                    case "eu.torvitec.cynetec.telnotra":
                        emptyImage.SetImageResource(Resource.Drawable.cynetec_logo_widget_landscape);
                        break;
                    case "eu.torvitec.cymero.telnotra":
                        emptyImage.SetImageResource(Resource.Drawable.cymeromatic_logo_widget_landscape);
                        break;
                    case "eu.torvitec.velretix.telnotra":
                        emptyImage.SetImageResource(Resource.Drawable.velretix_logo_widget_landscape);
                        break;
                    default:
                        emptyImage.SetImageResource(Resource.Drawable.torvitec_logo_widget_landscape);
                        break;
                }

                deviceSpinner.Visibility = ViewStates.Invisible;
                channelSpinner!.Visibility = ViewStates.Invisible;
                textViewDevices!.Visibility = ViewStates.Invisible;
                textViewChannels!.Visibility = ViewStates.Invisible;


                cancelWidgetButton.Text = Strings.CommonCancel;
                _onButtonClick = (s, e) => { Finish(); };
                cancelWidgetButton.Click += _onButtonClick;
            });
        }


        // Maps the chosen spinner position to an appliance, then loads every stored channel and
        // keeps those whose DeviceId string equals the selected device's id; for example a device
        // id of 5 keeps channels stored with DeviceId "5".
        private void OnDeviceItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            RunOnUiThread(() =>
            {
                // Rebuilds the DeviceId-keyed dictionary used to fill the spinner, so position
                // e.Position points to the same appliance shown there.
                _selectedDevice = _appliances.ToDictionary(a => a.ToInstance().DeviceId).ElementAt(e.Position).Value.ToInstance();

                var dynamicStorageMgrChannel = Mvx.IoCProvider!.Resolve<IDynamicStorageManager<PersistableChannel>>();

                try
                {
                    var channel = dynamicStorageMgrChannel.Get();
                    var filteredList = channel?.Where(inChannel =>
                    {
                        if (inChannel.DeviceId == _selectedDevice.DeviceId.ToString())
                        {
                            return true;
                        }
                        return false;
                    }).Select(channel => channel.ToInstance());

                    // If no channel matches, _knownChannelsForSelectedDevice becomes an empty list
                    // and no channel stays selected from the previous device.
                    _knownChannelsForSelectedDevice = filteredList?.ToList() ?? new List<IChannel>();
                    _selectedChannel = null;
                }
                catch (Exception ex)
                {
                    Log.Error("TelnoTra Widget", $"TorvitecWidget: DeviceSelected: {ex.Message} \n {ex.StackTrace}");
                }

                var channelAdapter = new ArrayAdapter(this, Resource.Layout.texview_list_item, _knownChannelsForSelectedDevice!.ToList());
                channelAdapter.SetDropDownViewResource(Resource.Layout.texview_list_item);
                channelSpinner!.Adapter = channelAdapter;
                // Removing before adding keeps one subscription although this runs again on every
                // device change.
                channelSpinner!.ItemSelected -= OnChannelItemSelected;
                channelSpinner!.ItemSelected += OnChannelItemSelected;
                // Selects the first channel, which sets _selectedChannel through
                // OnChannelItemSelected when the spinner reports the selection.
                channelSpinner.SetSelection(0, false);
            });
        }

        private void OnChannelItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // The spinner position indexes straight into the channel list because the adapter was
            // built from that same list in the same order.
            _selectedChannel = _knownChannelsForSelectedDevice!.ElementAt(e.Position);
        }
#pragma warning disable CRR0039 // Report APIs not supported when targeting net7.0-android30.0
        // Creates the IoC container only when none exists and registers each service only when it
        // cannot already be resolved, so services that are already registered are reused and not
        // replaced.
        private void SetupMvvmCross(Context context, Bundle? bundle)
        {
            try
            {
                // Initialises the SQLitePCL native provider before any SQLite-backed storage is
                // used.
                Batteries_V2.Init();
                if (Mvx.IoCProvider == null)
                {
                    MvxIoCProvider.Initialize();
                    isRegisterInWidget = true;
                }

                // MAUI Essentials needs the Application for its platform services, including the
                // permission requests answered in OnRequestPermissionsResult.
                Platform.Init(this.Application!);

                if (!Mvx.IoCProvider.CanResolve<IPathProvider>())
                {
                    var pathProvider = new AndroidPathProvider(context);
                    Mvx.IoCProvider.RegisterSingleton<IPathProvider>(pathProvider);
                }

                if (!Mvx.IoCProvider.CanResolve<IStorageService>())
                {
                    // Needs IPathProvider, which is why the path provider is registered first; the
                    // service is initialised against the container before it is registered.
                    var storageService = new StorageService(Mvx.IoCProvider.Resolve<IPathProvider>());
                    storageService.Initialize(Mvx.IoCProvider);
                    Mvx.IoCProvider.RegisterSingleton<IStorageService>(storageService);
                }

                if (!Mvx.IoCProvider.CanResolve<IMvxLanguageBinder>())
                {
                    Mvx.IoCProvider.RegisterSingleton<IMvxLanguageBinder>(new AndroidLanguageBinder(context));
                }

                if (!Mvx.IoCProvider.CanResolve<IUserDialogs>())
                {
                    RegisterUserDialogsPlugin(Mvx.IoCProvider);
                }                
     
                if (!Mvx.IoCProvider.CanResolve<IPlatformSettingsService>())
                {
                    Mvx.IoCProvider.ConstructAndRegisterSingleton<IPlatformSettingsService, AndroidPlatformSettingsService>();
                }

                if (!Mvx.IoCProvider.CanResolve<ILoggerProvider>())
                {
                    // The provider and a logger created from it are registered together, so
                    // ILogger is resolvable only when this branch also created the provider.
                    var loggerProvider = Mvx.IoCProvider.ConstructAndRegisterSingleton<ILoggerProvider, NLogLoggerProvider>();
                    var logger = loggerProvider.CreateLogger("Torvitec.BleApp.AndroidWidget");
                    Mvx.IoCProvider.RegisterSingleton<ILogger>(logger);
                }
                if (!Mvx.IoCProvider.CanResolve<IEssentialsDeviceInfoService>())
                {
                    Mvx.IoCProvider.ConstructAndRegisterSingleton<IEssentialsDeviceInfoService, AndroidEssentialsDeviceInfoService>();
                }

                if (!Mvx.IoCProvider.CanResolve<IMvxMainThreadAsyncDispatcher>())
                {
                    Mvx.IoCProvider.ConstructAndRegisterSingleton<IMvxMainThreadAsyncDispatcher, MvxAndroidMainThreadDispatcher>();
                }
                if (!Mvx.IoCProvider.CanResolve<IPermissionsService>())
                {
                    Mvx.IoCProvider.ConstructAndRegisterSingleton<IPermissionsService, PermissionsService>();
                }

                if (!Mvx.IoCProvider.CanResolve<IBluetoothPermission>())
                {
                    Mvx.IoCProvider.ConstructAndRegisterSingleton<IBluetoothPermission, BluetoothPermission>();
                }

                // Logged only when every registration step above ran without throwing; any
                // exception skips the remaining steps and is only logged.
                Log.Error("TelnoTra Widget", $"{"TorvitecWidget: SetupMvvmCross: Ready for Start"}");
            }
            catch (Exception ex)
            {
                Log.Error("TelnoTra Widget", $"TorvitecWidget: {"SetupMvvmCross"}: {ex.Message} \n {ex.StackTrace}");
            }
        }
#pragma warning restore CRR0039 // Report APIs not supported when targeting net7.0-android30.0

        // Registers the shared UserDialogs instance and sets the static default button texts of
        // each dialog config to localized strings; these defaults are static, so they hold for
        // every dialog in the process.
        void RegisterUserDialogsPlugin(IMvxIoCProvider ioc)
        {
            ioc.RegisterSingleton<IUserDialogs>(UserDialogs.Instance);

            AlertConfig.DefaultOkText = Strings.CommonConfirm;
            PromptConfig.DefaultOkText = Strings.CommonConfirm;
            PromptConfig.DefaultCancelText = Strings.CommonCancel;
            ActionSheetConfig.DefaultCancelText = Strings.CommonCancel;

            ConfirmConfig.DefaultYes = Strings.CommonYes;
            ConfirmConfig.DefaultNo = Strings.CommonNo;

            ConfirmConfig.DefaultOkText = Strings.CommonConfirm;
            ConfirmConfig.DefaultCancelText = Strings.CommonCancel;

            DatePromptConfig.DefaultOkText = Strings.CommonConfirm;
            DatePromptConfig.DefaultCancelText = Strings.CommonCancel;

            ProgressDialogConfig.DefaultCancelText = Strings.CommonCancel;

            LoginConfig.DefaultOkText = Strings.CommonConfirm;
            LoginConfig.DefaultCancelText = Strings.CommonCancel;

            TimePromptConfig.DefaultOkText = Strings.CommonConfirm;
            TimePromptConfig.DefaultCancelText = Strings.CommonCancel;
        }

        // Appends every stored appliance of one type to the given list without clearing it, so
        // several calls build up one combined list; an exception from Get ends up in the catch in
        // OnCreate.
        void GetAppliances<T>(IDynamicStorageManager<T> dynamicStorageManager, IList<IAppliancePersistable> list)
        where T : class, IStorageObject, IAppliancePersistable, new()
        {
            var storedAppliances = dynamicStorageManager.Get();

            foreach (var appliance in storedAppliances)
            {
                list.Add(appliance);
            }
        }

        // Unhooks the spinner handlers, and clears all MvvmCross singletons only when this
        // activity created the container, so a container set up elsewhere stays intact.
        protected override void OnDestroy()
        {
            base.OnDestroy();

            Log.Error("test", "Disposing from WidgetConfigurationActivity 1");

            if (deviceSpinner != null)
            {
                deviceSpinner.ItemSelected -= OnDeviceItemSelected;
            }

            if (channelSpinner != null)
            {
                channelSpinner.ItemSelected -= OnChannelItemSelected;
            }

            if (isRegisterInWidget)
            {
                MvxSingleton.ClearAllSingletons();
            }
        }
    }
}
