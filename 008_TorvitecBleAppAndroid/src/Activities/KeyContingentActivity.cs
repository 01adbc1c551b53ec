/*
 * Displays the view model's product list in a recycler view, with one header row fed from the
 * whole view model and a busy overlay, error label and purchase-hint card shown or hidden by
 * view-model flags. CreateBindings binds the view properties that UpdateViewReferences looks up,
 * so those lookups must run first. Three interaction properties receive one-way values from the
 * view model, and each setter moves its Requested subscription to the new interaction. Each
 * Requested event then calls back into a matching async view-model method. The options menu routes
 * its support item to a view-model command.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Torvitec.App.Android.Activities;
using Torvitec.App.Android.Adapters;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.App.Core.Converters;
using Torvitec.BleApp.Core.ViewModels;
using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;
using MvvmCross.Converters;
using Torvitec.App.Core.ViewModels;
using MvvmCross.DroidX.RecyclerView.ItemTemplates;
using Android.Views;
using Torvitec.BleApp.Core.Models;
using System.Windows.Input;

namespace Torvitec.BleApp.Android.Activities {
    /// <summary>
    /// Locked to sensor-driven portrait and not exported, so only this app can start the activity;
    /// Register fixes the Java class name the platform sees.
    /// </summary>
    [Activity(Theme = "@style/AppTheme"
        , ScreenOrientation = global::Android.Content.PM.ScreenOrientation.SensorPortrait
        , Exported = false)]
    [Register("eu.torvitec.ast.telnotra.KeyContingentActivity")]
    [MvxActivityPresentation]
    public class KeyContingentActivity : BindingActivity<KeyContingentViewModel> {
        /// <summary>
        /// Each field keeps the interaction currently subscribed to, so its property setter can
        /// detach the handler before taking a new one.
        /// </summary>
        private IMvxInteraction _showKeyInfoOnboarding;
        private IMvxInteraction _showRegistrationInfoOnboarding;
        private IMvxInteraction _showKeyProductValidation;

        protected override int ContentLayout {
            get { return Resource.Layout.activity_key_contingent; }
        }
        protected MvxRecyclerView RecyclerView { get; set; }

        protected ProgressBar BusyIndicator { get; set; }
        protected TextView BusyLabel { get; set; }
        protected View BusyMask { get; set; }
        protected TextView FailureMessageLabel { get; set; }
        protected AndroidX.CardView.Widget.CardView PurchaseHintCardView { get; set; }

        #region Constructors
        public KeyContingentActivity() : base() { }
        /// <summary>
        /// Used by the Android runtime when it wraps an existing Java instance in a managed peer.
        /// </summary>
        public KeyContingentActivity(nint ptr, JniHandleOwnership ownership) : base(ptr, ownership) { }
        #endregion

        /// <summary>
        /// Only forwards to the base; the persistable-state overload adds no behaviour here.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState, PersistableBundle persistentState) {
            base.OnCreate(savedInstanceState, persistentState);
        }
        protected override void UpdateViewReferences() {
            // The list, progress bar and mask use the platform's built-in ids rather than
            // app-defined ones, so the layout must declare them with those ids.
            RecyclerView = SafeFindViewById<MvxRecyclerView>(global::Android.Resource.Id.List);
            BusyIndicator = SafeFindViewById<ProgressBar>(global::Android.Resource.Id.Progress);
            BusyLabel = SafeFindViewById<TextView>(Resource.Id.view_overlayview_label);
            BusyMask = SafeFindViewById<View>(global::Android.Resource.Id.Mask);
            FailureMessageLabel = SafeFindViewById<TextView>(Resource.Id.vm_failure);
            PurchaseHintCardView = SafeFindViewById<AndroidX.CardView.Widget.CardView>(Resource.Id.cv_purchase_status);
        }

        protected override void CreateBindings() {
            // The adapter is created and attached before the binding set so its ItemsSource and
            // HeadersSource can be bound below.
            HeaderFooterAdapter adapter = new HeaderFooterAdapter(BindingContext);
            RecyclerView.Adapter = adapter;

            var bindingSet = this.CreateBindingSet<KeyContingentActivity, KeyContingentViewModel>();

            #region ActionBar
            bindingSet.Bind(SupportActionBar).For(bar => bar.Title).To(vm => vm.Title);
            #endregion


            #region ProductsListView
            bindingSet.Bind(adapter).For(a => a.ItemsSource).To(vm => vm.Products);
            // Binds the view model itself, not one of its properties, as the header source, passed
            // through SingleItemListValueConverter.
            bindingSet.Bind(adapter).For(a => a.HeadersSource).To(vm => vm).WithConversion(new SingleItemListValueConverter());
            #endregion

            // Indicator and mask share the Busy flag, so they always appear and disappear
            // together.
            bindingSet.Bind(BusyIndicator).For(v => v.BindVisible()).To(vm => vm.Busy);
            bindingSet.Bind(BusyMask).For(v => v.BindVisible()).To(vm => vm.Busy);
            bindingSet.Bind(BusyLabel).To(vm => vm.BusyLabel);

            bindingSet.Bind(FailureMessageLabel).To(vm => vm.ErrorMessage);
            // Text and visibility come from two separate properties, so the label can hold a
            // message while hidden.
            bindingSet.Bind(FailureMessageLabel).For(v => v.BindVisible()).To(vm => vm.HasErrorMessage);

            bindingSet.Bind(PurchaseHintCardView).For(v => v.BindVisible()).To(vm => vm.ShowWaitingForPurchasedKeys);

            #region Interaction Bindings
            // OneWay: the view model pushes its interaction into the property, and that property's
            // setter wires up the Requested handler.
            bindingSet.Bind(this)
                .For(t => t.ShowKeyInfoInteraction)
                .To(vm => vm.ShowKeyInfoOnboardingInteraction)
                .OneWay();

            bindingSet.Bind(this)
                .For(t => t.ShowRegistrationInfoInteraction)
                .To(vm => vm.ShowRegistrationInfoOnboardingInteraction)
                .OneWay();

            bindingSet.Bind(this)
                .For(t => t.ShowKeyProductValidationInteraction)
                .To(vm => vm.ShowKeyProductValidationInteraction)
                .OneWay();
            #endregion

            // None of the bindings above take effect until Apply runs.
            bindingSet.Apply();
        }

        public IMvxInteraction ShowKeyInfoInteraction {
            get => _showKeyInfoOnboarding;
            // Detaching from the old interaction first stops a replaced interaction from still
            // calling into this activity; a null value just clears the subscription.
            set {
                if (_showKeyInfoOnboarding != null) {
                    _showKeyInfoOnboarding.Requested -= OnShowKeyInfoOnboarding;
                }
                _showKeyInfoOnboarding = value;
                if (_showKeyInfoOnboarding != null) {
                    _showKeyInfoOnboarding.Requested += OnShowKeyInfoOnboarding;
                }
            }
        }

        public IMvxInteraction ShowRegistrationInfoInteraction {
            get => _showRegistrationInfoOnboarding;
            set {
                if (_showRegistrationInfoOnboarding != null) {
                    _showRegistrationInfoOnboarding.Requested -= OnShowRegistrationInfoOnboarding;
                }
                _showRegistrationInfoOnboarding = value;
                if (_showRegistrationInfoOnboarding != null) {
                    _showRegistrationInfoOnboarding.Requested += OnShowRegistrationInfoOnboarding;
                }
            }
        }

        public IMvxInteraction ShowKeyProductValidationInteraction {
            get => _showKeyProductValidation;
            set {
                if (_showKeyProductValidation != null) {
                    _showKeyProductValidation.Requested -= OnShowKeyProductValidation;
                }
                _showKeyProductValidation = value;
                if (_showKeyProductValidation != null) {
                    _showKeyProductValidation.Requested += OnShowKeyProductValidation;
                }
            }
        }

        /// <summary>
        /// async void because it is an event handler; no code follows the await, so the thread it
        /// resumes on does not matter.
        /// </summary>
        private async void OnShowKeyProductValidation(object sender, System.EventArgs e) {
            await ViewModel.ShowKeyProductValidationAsync().ConfigureAwait(continueOnCapturedContext: false);
        }

        private async void OnShowKeyInfoOnboarding(object sender, System.EventArgs e) {
            await ViewModel.ShowKeyInfoOnboardingAsync().ConfigureAwait(continueOnCapturedContext: false);
        }

        private async void OnShowRegistrationInfoOnboarding(object sender, System.EventArgs e) {
            await ViewModel.ShowRegistrationInfoOnboardingAsync().ConfigureAwait(continueOnCapturedContext: false);
        }

        public override bool OnCreateOptionsMenu(IMenu menu) {
            MenuInflater.Inflate(Resource.Menu.menu_mainnavigation, menu);
            // Returning true makes the inflated navigation menu visible.
            return true;
        }

        public override bool OnPrepareOptionsMenu(IMenu menu) {
            // Returns true without changing the menu and without calling the base, so the menu
            // stays shown as inflated.
            return true;
        }

        /// <summary>
        /// Only the support item is handled, and only when its command exists and CanExecute(null)
        /// allows it; every other case returns false to report the item as unhandled.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item) {
            if (item.ItemId == Resource.Id.vm_nav_support) {
                ICommand command = ViewModel.NavigateToSupportCommand;
                if (command != null && command.CanExecute(null)) {
                    command.Execute(null);
                    return true;
                }
            }
            return false;
        }
    }
}
