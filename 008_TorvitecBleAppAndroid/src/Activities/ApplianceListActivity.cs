/*
 * Runs the launcher screen that lists appliances. OnCreate initializes the MvvmCross setup, crash
 * reporting and push messaging. On every resume, InitializationComplete inflates the layout if it
 * is missing and creates the view model when none of the right type is bound. It then caches view
 * references and binds them to the view model. The options menu is rebuilt from the view model's
 * sign-in state and unread message count, whenever that count changes or the authentication
 * interaction fires. Push payloads from the launch intent or from OnNewIntent become an app link
 * that is dispatched, and dragged list rows report their move to the view model's reorder command.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.AppCompat.View.Menu;
using AndroidX.CoordinatorLayout.Widget;
using AndroidX.Lifecycle;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.AppBar;
using Torvitec.App.Android.Activities;
using Torvitec.App.Android.Services;
using Torvitec.App.Core.Binding;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.App.Core.Extensions.MvvmCross;
using Torvitec.App.Core.Messages;
using Torvitec.App.Core.Models;
using Torvitec.App.Core.Services;
using Torvitec.BleApp.Android.Adapters;
using Torvitec.BleApp.Android.AppCenter;
using Torvitec.BleApp.Android.Services;
using Torvitec.BleApp.Android.Views;
using Torvitec.BleApp.Android.Widget;
using Torvitec.BleApp.Core.Commands;
using Torvitec.BleApp.Core.Configurations;
using Torvitec.BleApp.Core.Services;
using Torvitec.BleApp.Core.ViewModels;
using Torvitec.Core.Diagnostics;
using Torvitec.Core.Threading.Tasks;
using Java.Interop;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Extensions;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Plugin.Messenger;
using Plugin.Firebase.Auth;
using Plugin.Firebase.CloudMessaging;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace Torvitec.BleApp.Android.Activities
{
    /// <summary>
    /// MainLauncher makes this the entry activity. With SingleTop, a relaunch while this activity
    /// is on top arrives through OnNewIntent instead of creating a second instance.
    /// </summary>
    [Activity(
        MainLauncher = true,
        ScreenOrientation = ScreenOrientation.SensorPortrait,
        LaunchMode = LaunchMode.SingleTop,
        ClearTaskOnLaunch = true)]
    [Register("eu.torvitec.ast.telnotra.ApplianceListActivity")]
    [MetaData("android.app.shortcuts", Resource = "@xml/shortcuts")]
    [MvxActivityPresentation]
    public class ApplianceListActivity : BaseActivity<ApplianceListViewModel>, Views.RecyclerViewHelper.IOnItemMoveListener
    {
        /// <summary>
        /// Each read calls EnsureSingletonAvailable with the Application, so the setup singleton is
        /// fetched or created on demand rather than kept in a field.
        /// </summary>
        private MvvmCross.Platforms.Android.Core.MvxAndroidSetupSingleton SetupSingleton
        {
            get
            {
                return MvxAndroidSetupSingleton.EnsureSingletonAvailable(Application);
            }
        }

        protected MaterialToolbar Toolbar { get; set; }
        protected CoordinatorLayout MainLayout { get; set; }
        protected MvxRecyclerView AppliancesRecyclerView { get; set; }
        protected Button StartTeachingButton { get; set; }
        protected View NoDevicesView { get; set; }
        protected Button LoginButton { get; set; }
        protected TextView RegisterShowOnboarding { get; set; }
        protected Button Register { get; set; }
        protected LinearLayout RegisterButtonContainer { get; set; }
        /// <summary>
        /// Inflated by InitializationComplete only when the content frame is not yet present.
        /// </summary>
        protected int ContentLayout { get; } = Resource.Layout.ActivityApplianceList;

        #region Lifecycle
        /// <summary>
        /// Resolved in OnCreate after base.OnCreate; the null-conditional uses in the lifecycle
        /// callbacks tolerate calls made before then.
        /// </summary>
        private IMvxMessenger? _messageBus;
        private IApplicationConfiguration? _applicationConfiguration;
        /// <summary>
        /// Created anew in CreateBindings and added to Disposables, so each binding pass adds
        /// another instance to that collection.
        /// </summary>
        private BleAvailabilityWarningInteractor _bleWarningInteractor;
        private Context _context;
        /// <summary>
        /// Built in CreateBindings around the adapter's drag callback and disposed in OnDestroy.
        /// </summary>
        private ItemTouchHelper _mItemTouchHelper;
        
        public ApplianceListActivity()
        {
            // Leak tracking is stopped for every instance; the constructor below does the same
            // when the runtime wraps an existing Java object.
            LeakDetection.Default.StopTracking(this);

        }

        public ApplianceListActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference,
            transfer)
        {
            LeakDetection.Default.StopTracking(this);
        }

        /// <summary>
        /// Intent here is still the activity's original intent, because Android does not replace it
        /// on a new intent. The equality test clears ClearTop only when it is the only flag set.
        /// The new intent's extras are then checked for a push payload.
        /// </summary>
        protected override void OnNewIntent(Intent? intent)
        {
            base.OnNewIntent(intent);
            if (Intent.Flags == ActivityFlags.ClearTop)
            {
                Intent.RemoveFlags(ActivityFlags.ClearTop);
            }

            OpenInAppMessage(intent?.Extras);
        }

        protected override void OnCreate(Bundle? bundle)
        {
            // The MAUI platform init and the theme come before base.OnCreate so the base activity
            // and its views see them.
            Microsoft.Maui.ApplicationModel.Platform.Init(Application);

            SetTheme(Resource.Style.MaterialLabIntro);
            // The setup must be initialized before base.OnCreate, since the MvvmCross base
            // activity resolves its view model through it.
            SetupSingleton.EnsureInitialized();

            SupportFragmentManager.BackStackChanged += UpdateActionBarState;
            // App Center is started only when no debugger is attached or logging, so debug
            // sessions send no crash reports.
            if (!Debugger.IsAttached
                && !Debugger.IsLogging())
            {
                SetupAppCenterSdk().InterceptFailures();
            }
            _context = this;
            base.OnCreate(bundle);
            _messageBus = Mvx.IoCProvider.Resolve<IMvxMessenger>();
            _applicationConfiguration = Mvx.IoCProvider.Resolve<IApplicationConfiguration>();
            // Runs without awaiting; InterceptFailures receives any exception rethrown from the
            // Firebase setup.
            InitFirebaseCloudMessagingAsync().InterceptFailures();
            // ViewModel may still be null here; InitializationComplete, run from OnResume, creates
            // it when missing.
            ViewModel?.LoadStartUp();

            if (Intent.Flags == ActivityFlags.ClearTop)
            {
                Intent.RemoveFlags(ActivityFlags.ClearTop);
            }

            // Handles a push payload delivered with the intent that started the activity.
            OpenInAppMessage(Intent.Extras);
        }

        /// <summary>
        /// InitializationComplete runs on every resume, so it has to be repeatable; it inflates the
        /// layout only when the content frame is absent.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            SetTheme(Resource.Style.MaterialLabIntro);
            SetupSingleton.EnsureInitialized();
            InitializationComplete();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Matches the subscription made in InitializationComplete and CreateBindings.
            ViewModel.PropertyChanged -= ViewModel_PropertyChanged;
            _mItemTouchHelper?.Dispose();
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only this property triggers a menu rebuild, which redraws the badges in
            // OnCreateOptionsMenu.
            if (e.PropertyName.Equals("NewInAppMessageCounter"))
            {
                InvalidateOptionsMenu();
            }
        }

        /// <summary>
        /// Export exposes the method to Java, and the OnStop attribute marks it as a lifecycle
        /// callback that publishes the paused message.
        /// </summary>
        [Export]
        [Lifecycle.Event.OnStop]
        public void OnAppBackgrounded()
        {
            _messageBus?.Publish(new ApplicationPausedMessage(this));
        }

        [Export]
        [Lifecycle.Event.OnStart]
        public void OnAppForegrounded()
        {
            // A flag in this preference file marks a start from the widget and suppresses the
            // resumed message for that one foregrounding.
            var prefs = GetSharedPreferences(AppWidgetSharedPreferencesKeys.PrefsFromWidgetFileName, FileCreationMode.Private);
            var isComingFromWidget = prefs.GetBoolean(AppWidgetSharedPreferencesKeys.PrefsFromWidgetValue, false);
            if (!isComingFromWidget)
            {
                _messageBus?.Publish(new ApplicationResumedMessage(this));

            }
            // Deleting the whole file resets the flag, so the next foregrounding publishes the
            // message again.
            DeleteSharedPreferences(AppWidgetSharedPreferencesKeys.PrefsFromWidgetFileName);
        }

        /// <summary>
        /// If the content frame is absent, the layout is inflated and every fragment is popped so
        /// the list shows. If it exists and a fragment is on the back stack, the method returns so
        /// that fragment's screen is not rebound. Otherwise the view model is created when
        /// DataContext is null, an MvxNullViewModel or another type. The action bar, references and
        /// bindings are then redone and BLE availability is refreshed.
        /// </summary>
        public void InitializationComplete()
        {
            var formsView = FindViewById<FrameLayout>(Resource.Id.content_frame);
            if (formsView is null)
            {
                SetContentView(ContentLayout);
                SetupActionBar();

                // PopBackStackImmediate pops synchronously, so the count drops on each pass and
                // the loop ends once the stack is empty.
                while (SupportFragmentManager.BackStackEntryCount > 0)
                {
                    SupportFragmentManager.PopBackStackImmediate();
                }
            }
            else if (SupportFragmentManager.BackStackEntryCount > 0)
            {
                return;
            }

            if (DataContext is null 
                || DataContext is MvvmCross.ViewModels.MvxNullViewModel 
                || !(DataContext is ApplianceListViewModel))
            {
                CreateViewModel();
                // Paired with the unsubscribe in OnDestroy; CreateBindings removes and re-adds the
                // same handler, so only one subscription remains.
                ViewModel.PropertyChanged += ViewModel_PropertyChanged;
            }

            SetupActionBar();
            UpdateViewReferences();
            CreateBindings();
            ViewModel.BleAvailability.UpdateAsync().InterceptFailures();
            TriggerFirstNavigate();
        }

        /// <summary>
        /// Loads through the MvvmCross Android loader from the activity's intent with no
        /// saved-state bundle; the cast throws if another type comes back.
        /// </summary>
        private void CreateViewModel()
        {
            var viewModelLoader = Mvx.IoCProvider.Resolve<IMvxAndroidViewModelLoader>();
            ViewModel = (ApplianceListViewModel)viewModelLoader.Load(Intent, null, typeof(ApplianceListViewModel));
        }
        /// <summary>
        /// Registers this activity with the BLE and location availability services so they can
        /// watch for state changes; virtual so a subclass can alter first navigation.
        /// </summary>
        protected virtual void TriggerFirstNavigate()
        {
            var availabilityService = Mvx.IoCProvider.Resolve<AndroidBluetoothLowEnergyAvailabilityService>();
            availabilityService.RegisterStateChangedReceiver(this);
            var locationAvailabilityService = Mvx.IoCProvider.Resolve<AndroidLocationAvailabilityService>();
            locationAvailabilityService.RegisterStateChangedReceiver(this);
        }

        private void SetupActionBar()
        {
            var appBar = SafeFindViewById<MaterialToolbar>(Resource.Id.toolbar);
            SetSupportActionBar(appBar);
            UpdateActionBarState();
        }

        private void UpdateActionBarState(object sender, EventArgs args)
        {
            UpdateActionBarState();
        }

        /// <summary>
        /// The up button shows only with more than one back-stack entry: a count of 1 hides it, 2
        /// shows it. The title comes from the first fragment when it is an MvvmCross fragment view
        /// whose view model is ITitled; otherwise it is blank.
        /// </summary>
        private void UpdateActionBarState()
        {
            var backStackCount = SupportFragmentManager.BackStackEntryCount;
            var shouldEnableButton = backStackCount > 1;

            SupportActionBar.SetDisplayHomeAsUpEnabled(shouldEnableButton);
            SupportActionBar.SetDisplayShowHomeEnabled(shouldEnableButton);

            var fragment = SupportFragmentManager.Fragments.FirstOrDefault();
            if (fragment is IMvxFragmentView {ViewModel: ITitled viewModel})
            {
                SupportActionBar.Title = viewModel.Title;
                return;
            }

            SupportActionBar.Title = string.Empty;
        }

        /// <summary>
        /// After the default back handling, the activity finishes when no fragments remain.
        /// </summary>
        public override void OnBackPressed()
        {
            base.OnBackPressed();

            if (SupportFragmentManager.Fragments.Count == 0)
            {
                Finish();
                return;
            }
        }

        /// <summary>
        /// Renders a layout into a bitmap used as the toolbar's overflow icon. Measuring with
        /// unspecified specs gives the view's natural size, layout applies that size, and the view
        /// is drawn onto an ARGB canvas. A count of 0 hides the badge view.
        /// </summary>
        private void SetNotificationCounter(int count)
        {
            var inflater = LayoutInflater.From(this);
            var view = inflater.Inflate(Resource.Layout.NotificationCounter, null);
            if (count == 0)
            {
                var inAppCountView = view.FindViewById(Resource.Id.inAppMessageBadge);
                inAppCountView.Visibility = ViewStates.Gone;
            }
            view.Measure(View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified),
        View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
            view.Layout(0, 0, view.MeasuredWidth, view.MeasuredHeight);

            var bitmap = Bitmap.CreateBitmap(view.MeasuredWidth, view.MeasuredHeight, Bitmap.Config.Argb8888);
            var canvas = new Canvas(bitmap);
            view.Draw(canvas);
            Toolbar.OverflowIcon = new BitmapDrawable(Resources, bitmap);
        }

        /// <summary>
        /// Returns null for a count of 0, leaving the menu item without an icon. Counts above 99
        /// show "99+", so 150 gives "99+" and 42 gives "42". The view is rendered to a bitmap the
        /// same way as the overflow icon.
        /// </summary>
        private Drawable? GetCounterIcon(int count, int resource)
        {
            var inflater = LayoutInflater.From(this);
            var view = inflater.Inflate(resource, null);
            if (count == 0)
            {
                return null;
            }
            if (count > 99)
            {
                var textView = (TextView)view.FindViewById(Resource.Id.textViewBadge);
                textView.Text = "99+";
            }
            else
            {
                var textView = (TextView)view.FindViewById(Resource.Id.textViewBadge);
                textView.Text = count.ToString();
            }

            view.Measure(View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified),
        View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
            view.Layout(0, 0, view.MeasuredWidth, view.MeasuredHeight);

            var bitmap = Bitmap.CreateBitmap(view.MeasuredWidth, view.MeasuredHeight, Bitmap.Config.Argb8888);
            var canvas = new Canvas(bitmap);
            view.Draw(canvas);

            return new BitmapDrawable(Resources, bitmap);
        }

        public override bool OnCreateOptionsMenu(IMenu? menu)
        {
            // Runs before the try, so the overflow icon reflects the count even if menu inflation
            // then fails.
            SetNotificationCounter(ViewModel.NewInAppMessageCounter);
            try
            {
                // Lets icons show next to entries inside the overflow menu.
                if (menu is MenuBuilder)
                {
                    (menu as MenuBuilder).SetOptionalIconsVisible(true);
                }

                // Signed-in users get their own menu. Otherwise the default menu is inflated and
                // its in-app messages item gets the counter icon.
                if (ViewModel.IsUserAuthenticated)
                {
                    MenuInflater.Inflate(Resource.Menu.appliance_menu_loggedin, menu);
                }
                else
                {
                    MenuInflater.Inflate(Resource.Menu.appliance_menu, menu);
                    menu.FindItem(Resource.Id.inAppMessages).SetIcon(GetCounterIcon(ViewModel.NewInAppMessageCounter, Resource.Layout.box_counter_menuitem));
                }

                return true;
            }
            catch (Exception ex)
            {
                // The report attaches a note for each of menu, MenuInflater and ViewModel that is
                // null; slots for non-null ones stay null. Returning false keeps the menu from
                // being shown.
                Crashes.TrackError(ex, attachments: new ErrorAttachmentLog[]
                {
                    menu is null
                        ? ErrorAttachmentLog
                            .AttachmentWithText("menu is null", "menu is null")
                        : null,
                    MenuInflater is null
                        ? ErrorAttachmentLog.AttachmentWithText("MenuInflater is null", "MenuInflater is null")
                        : null,
                    ViewModel is null
                        ? ErrorAttachmentLog.AttachmentWithText("ViewModel is null", "ViewModel is null")
                        : null,
                });
                return false;
            }
        }

        /// <summary>
        /// Maps the item id to a view model command. Unknown ids leave command null and return
        /// false, so the framework handles them. A command runs only when CanExecute(null) allows
        /// it.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            ICommand? command = null;

            switch (item.ItemId)
            {
                case Resource.Id.startTeaching:
                    command = ViewModel.StartTeachingNewHardwareCommand;
                    break;
                case Resource.Id.account:
                    command = ViewModel.NavigateToAccountCommand;
                    break;
                case Resource.Id.login:
                    command = ViewModel.NavigateToLoginCommand;
                    break;
                case Resource.Id.keyContingent:
                    command = ViewModel.NavigateToKeyContingentCommand;
                    break;
                case Resource.Id.legalInformation:
                    command = ViewModel.NavigateToLegalInfoCommand;
                    break;
                case Resource.Id.faq:
                    command = ViewModel.NavigateToFaqCommand;
                    break;
                case Resource.Id.inAppMessages:
                    command = ViewModel.NavigateToInAppMessagesCommand;
                    break;
                case Resource.Id.support:
                    command = ViewModel.NavigateToSupportCommand;
                    break;
            }

            if (command is not null && command.CanExecute(null))
            {
                command.Execute(null);
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Rerun on every InitializationComplete because the layout may have been re-inflated; the
        /// list uses Android's built-in list id.
        /// </summary>
        protected void UpdateViewReferences()
        {
            Toolbar = SafeFindViewById<MaterialToolbar>(Resource.Id.toolbar);
            MainLayout = SafeFindViewById<CoordinatorLayout>(Resource.Id.mainContent);
            AppliancesRecyclerView = SafeFindViewById<MvxRecyclerView>(global::Android.Resource.Id.List);
            StartTeachingButton = SafeFindViewById<Button>(Resource.Id.startTeachingButton);
            NoDevicesView = SafeFindViewById<View>(Resource.Id.appliances_no_devices);
            LoginButton = SafeFindViewById<Button>(2131296780);
            RegisterShowOnboarding = SafeFindViewById<TextView>(Resource.Id.register_show_onboarding);
            Register = SafeFindViewById<Button>(Resource.Id.register);
            RegisterButtonContainer = SafeFindViewById<LinearLayout>(Resource.Id.register_container);
        }
        
        protected void CreateBindings()
        {
            // The warning interactor must exist before the binding set, because one binding
            // targets its Interaction property.
            _bleWarningInteractor = new BleAvailabilityWarningInteractor(MainLayout, ViewModel.BleAvailability);
            Disposables.Add(_bleWarningInteractor);

            var set = this.CreateBindingSet<ApplianceListActivity, ApplianceListViewModel>(ViewModel);
            set.Bind(Toolbar).For(t => t.Title).To(vm => vm.Title);

            // The adapter gets this activity as its move listener, so drags end in OnItemMoved;
            // the touch helper is attached only after the adapter is set.
            ApplianceListAdapter adapter = new ApplianceListAdapter(new MvxAndroidBindingContext(this.ApplicationContext, this.BindingContext.LayoutInflaterHolder), this);
            var callback = new Views.RecyclerViewHelper.SimpleItemTouchHelperCallback(adapter);
            _mItemTouchHelper = new ItemTouchHelper(callback);
            AppliancesRecyclerView.Adapter = adapter;
            _mItemTouchHelper.AttachToRecyclerView(AppliancesRecyclerView);

            set.Bind(AppliancesRecyclerView).For(a => a.ItemsSource).To(vm => vm.Appliances);
            set.Bind(StartTeachingButton).For(v => v.BindClick()).To(vm => vm.StartTeachingNewHardwareCommand);
            // NoDevicesView and StartTeachingButton are hidden while HasAppliances is true; the
            // login button and register container are shown only while IsUserAuthenticated is
            // false.
            set.Bind(NoDevicesView).For(v => v.BindHidden()).To(vm => vm.HasAppliances);
            set.Bind(StartTeachingButton).For(v => v.BindHidden()).To(vm => vm.HasAppliances);
            set.Bind(LoginButton).For(v => v.BindClick()).To(vm => vm.NavigateToLoginCommand);
            set.Bind(LoginButton).For(v => v.BindVisible()).ByCombining(ValueCombiners.Not, vm => vm.IsUserAuthenticated);
            set.Bind(RegisterButtonContainer).For(v => v.BindVisible()).ByCombining(ValueCombiners.Not, vm => vm.IsUserAuthenticated);
            set.Bind(Register).For(v => v.BindClick()).To(vm => vm.NavigateToRegisterCommand);
            set.Bind(RegisterShowOnboarding).For(v => v.BindClick()).To(vm => vm.ShowOnboardingCommand);

            // The interaction bindings push view-model interactions into the matching properties,
            // whose setters hook the handlers.
            set.Bind(_bleWarningInteractor).For(v => v.Interaction).To(vm => vm.BleAvailability.UpdateAvailabilityWarningInteraction).OneWay();
            set.Bind(this).For(t => t.AuthenticationChangedInteraction).To(vm => vm.AuthenticationChangeInteraction).OneWay();
            set.Bind(this).For(v => v.ShowRatingInteraction).To(vm => vm.ShowRatingInteraction);
            set.Apply();

            // Removing before adding keeps exactly one handler, even though CreateBindings runs
            // again on each resume.
            if(ViewModel is not null)
            {
                ViewModel.PropertyChanged -= ViewModel_PropertyChanged;
                ViewModel.PropertyChanged += ViewModel_PropertyChanged;
            }
        }
        #endregion
        /// <summary>
        /// Starts with a fresh interaction so the getter is not null before binding.
        /// </summary>
        private MvvmCross.ViewModels.IMvxInteraction BindingAuthenticationChangedInteraction = new MvvmCross.ViewModels.MvxInteraction();
        public MvvmCross.ViewModels.IMvxInteraction AuthenticationChangedInteraction
        {
            get { return BindingAuthenticationChangedInteraction; }
            set
            {
                // InteractionBinding.Update receives the field by reference, the new value and
                // OnAuthenticationChanged as the handler.
                InteractionBinding.Update(ref BindingAuthenticationChangedInteraction, value, OnAuthenticationChanged);
            }
        }

        /// <summary>
        /// Rebuilding the menu refreshes it for the new sign-in state; an ObjectDisposedException
        /// is swallowed, so a request after disposal is ignored.
        /// </summary>
        private void OnAuthenticationChanged(object sender, EventArgs e)
        {
            try
            {
                InvalidateOptionsMenu();
            }
            catch (ObjectDisposedException)
            {
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Runs after base disposal and passes null through InteractionBinding.Update.
            AuthenticationChangedInteraction = null;
        }

        /// <summary>
        /// Stops early when Play services are unavailable, and again after the validity check when
        /// Firebase Auth is unsupported. Otherwise it fetches the token and subscribes to the
        /// configured topic, logging only whether the token was non-empty. Errors are logged and
        /// rethrown for InterceptFailures at the call site.
        /// </summary>
        private async Task InitFirebaseCloudMessagingAsync()
        {
            if (!Mvx.IoCProvider.Resolve<IAndroidPlayServiceAvailabilityService>().IsPlayServiceAvailable())
            {
                return;
            }
            // ConfigureAwait(true) resumes on the captured context; the later awaits do not need
            // it.
            await CrossFirebaseCloudMessaging.Current.CheckIfValidAsync().ConfigureAwait(true);

            if (!CrossFirebaseAuth.IsSupported)
            {
                return;
            }

            try
            {
                var token = await CrossFirebaseCloudMessaging.Current.GetTokenAsync().ConfigureAwait(false);
                await CrossFirebaseCloudMessaging.Current.SubscribeToTopicAsync(_applicationConfiguration.FirebaseTopic).ConfigureAwait(false);
                Console.WriteLine($"FCM, token received: {!string.IsNullOrEmpty(token)}");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }
        }

        /// <summary>
        /// Starts App Center with Analytics and Crashes, turns analytics off and crash reporting
        /// on, then registers a callback that attaches the application log text to each error
        /// report.
        /// </summary>
        private async Task SetupAppCenterSdk()
        {
            var identifier = ApplicationConfiguration.AppCenterIdentifier;
            Microsoft.AppCenter.AppCenter.Start(identifier, typeof(Analytics), typeof(Crashes));
            await Analytics.SetEnabledAsync(false).ConfigureAwait(false);
            await Crashes.SetEnabledAsync(true).ConfigureAwait(false);
            Crashes.GetErrorAttachments = (ErrorReport report) =>
            {
                var attachLogs = Mvx.IoCProvider.IoCConstruct<AttachLogsToAppCenterErrorReport>();
                // When the log helper cannot be constructed, reports go out with no attachments.
                if (attachLogs is null)
                {
                    return Array.Empty<ErrorAttachmentLog>();
                }

                return new[]
                {
                    ErrorAttachmentLog.AttachmentWithText(attachLogs.ApplicationLogForAppCenterErrorReport(), "telnotra.log")
                };
            };
        }

        /// <summary>
        /// Asks for a store review of the configured package; failures are tracked as errors and
        /// not rethrown.
        /// </summary>
        private void OnShowRatingInteraction(object sender, EventArgs e)
        {
            var interactionService = Mvx.IoCProvider.Resolve<IRequestStoreReviewService>();
            try
            {
                interactionService.RequestStoreReview(OemConfiguration.PackageName);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Called by the adapter's drag helper with the row positions as a tuple; dragging row 0 to
        /// row 2 executes the command with (0, 2).
        /// </summary>
        public void OnItemMoved(int oldPosition, int newPosition)
        {
            ViewModel.ReorderAppliancesCommand.Execute((oldPosition, newPosition));
        }

        /// <summary>
        /// Forwards an intent to the Firebase messaging implementation's OnNewIntent.
        /// </summary>
        static void HandleIntent(Intent intent) =>
            FirebaseCloudMessagingImplementation.OnNewIntent(intent);

        private MvvmCross.ViewModels.IMvxInteraction _showRatingInteraction;

        /// <summary>
        /// The setter detaches from the previous interaction's Requested event before attaching to
        /// the new one, so rebinding never stacks handlers; null only detaches.
        /// </summary>
        public MvvmCross.ViewModels.IMvxInteraction ShowRatingInteraction
        {
            get => _showRatingInteraction;
            set
            {
                if (_showRatingInteraction != null)
                {
                    _showRatingInteraction.Requested -= OnShowRatingInteraction;
                }

                _showRatingInteraction = value;
                if (_showRatingInteraction != null)
                {
                    _showRatingInteraction.Requested += OnShowRatingInteraction;
                }
            }
        }

        private void OpenInAppMessage(Bundle? bundle)
        {
            if (bundle is not null)
            {
                // The key is the enum member name, so the Push member gives "Push".
                var idObject = bundle.Get(NotificationKind.Push.ToString());
                if (idObject is null)
                {
                    // Without a push id, the whole bundle is cleared, including any other extras.
                    bundle.Clear();
                    return;
                }

                var id = idObject.ToString();
                var url = new Uri($"app://open/inappmessage?{NotificationKind.Push}={id}", UriKind.Absolute);
                Console.WriteLine($"FCM, Handling url {url} "); 
                
                // The link goes to a newly constructed HandleAppLinkCommand, which performs the
                // navigation to the message.
                Torvitec.Core.Input.Commands.Dispatch(Mvx.IoCProvider.IoCConstruct<HandleAppLinkCommand>(), url);
            }
        }
    }
}
