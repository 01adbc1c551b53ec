/*
 * Shows a portrait screen that lists device log entries, with an empty-state view, an error banner
 * and a refresh button, all driven by DeviceLogItemListViewModel through MvvmCross bindings.
 * UpdateViewReferences looks up the views and stores them in protected properties. CreateBindings
 * then connects those properties to view-model members, so the lookups must already have run when
 * it is called.
 */
using Android.App;
using Android.Content.PM;
using Android.Runtime;
using Google.Android.Material.FloatingActionButton;
using Torvitec.App.Android.Activities;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.App.Core.Binding;
using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Torvitec.BleApp.Core.ViewModels;

namespace Torvitec.BleApp.Android.Activities
{
    /// <summary>
    /// Exported = false keeps other apps from starting this activity, and Register fixes the Java
    /// class name Android uses for it.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/AppTheme", Exported = false)]
    [Register("eu.torvitec.ast.telnotra.DeviceLogListActivity")]
    [MvxActivityPresentation]
    public class DeviceLogListActivity : BindingActivity<DeviceLogItemListViewModel>
    {
        #region Controls
        protected FloatingActionButton RefreshData { get; set; }
        protected MvxRecyclerView LogListRecyclerView { get; set; }
        protected global::Android.Widget.RelativeLayout ErrorBox { get; set; }
        protected global::Android.Widget.TextView ErrorLabel { get; set; }
        protected global::Android.Widget.ImageView ErrorShadow { get; set; }
        protected global::Android.Views.ViewGroup NoDataView { get; set; }
        protected global::Android.Widget.ImageView NoDataImageView { get; set; }
        #endregion

        /// <summary>
        /// Layout resource inflated for this screen; the ids looked up below must exist in it.
        /// </summary>
        protected override int ContentLayout
        {
            get { return Resource.Layout.activity_device_log_list; }
        }

        public DeviceLogListActivity()
        {
        }

        /// <summary>
        /// Constructor the Xamarin runtime uses when it wraps an existing Java instance of this
        /// activity.
        /// </summary>
        public DeviceLogListActivity(nint ptr, JniHandleOwnership ownership) : base(ptr, ownership)
        {
        }

        protected override void UpdateViewReferences()
        {
            // The base lookups run first so that members such as SupportActionBar are ready for
            // binding.
            base.UpdateViewReferences();

            RefreshData = SafeFindViewById<FloatingActionButton>(Resource.Id.refresh_fab);

            LogListRecyclerView = SafeFindViewById<MvxRecyclerView>(Resource.Id.gateway_log_list);
            
            NoDataView = SafeFindViewById<global::Android.Views.ViewGroup>(Resource.Id.no_data_view); 
            NoDataImageView = SafeFindViewById<global::Android.Widget.ImageView>(Resource.Id.no_data_no_data_imageview); 
            NoDataImageView = SafeFindViewById<global::Android.Widget.ImageView>(Resource.Id.no_data_no_data_imageview); 

            ErrorBox = SafeFindViewById<global::Android.Widget.RelativeLayout>(Resource.Id.error_box);
            // Searched inside ErrorBox rather than the whole activity, so the id only has to be
            // unique within the error box.
            ErrorLabel = ErrorBox.FindViewById<global::Android.Widget.TextView>(Resource.Id.not_paired_error_message);
            ErrorShadow = ErrorBox.FindViewById<global::Android.Widget.ImageView>(Resource.Id.error_box_shadow);
        }

        protected override void CreateBindings()
        {
            var set = this.CreateBindingSet<DeviceLogListActivity, DeviceLogItemListViewModel>();

            set.Bind(SupportActionBar).For(bar => bar.Title).To(vm => vm.Title);

            set.Bind(NoDataView).For(v => v.BindVisible()).To(vm => vm.NoData);
            set.Bind(NoDataImageView).For(i => i.BindDrawableName()).To(vm => vm.ImageName);

            // The Not combiner inverts NoData, so the list and the empty-state view are never
            // visible together.
            set.Bind(LogListRecyclerView).For(v => v.BindVisible()).ByCombining(Torvitec.App.Core.Binding.ValueCombiners.Not, vm => vm.NoData);

            set.Bind(ErrorLabel).To(vm => vm.ErrorMessage);

            // The error box and its shadow share HasErrorMessage, so they appear and disappear as
            // a pair.
            set.Bind(ErrorBox).For(v => v.BindVisible()).To(vm => vm.HasErrorMessage);
            set.Bind(ErrorShadow).For(v => v.BindVisible()).To(vm => vm.HasErrorMessage);

            set.Bind(RefreshData).For(v => v.BindClick()).To(vm => vm.TriggerReloadDeviceInfoCommand);

            // The adapter is built from the activity's BindingContext and attached before the
            // ItemsSource binding is declared, so the bound log items go into this adapter.
            LogListRecyclerView.Adapter = new Torvitec.App.Android.Adapters.RecyclerAdapter(BindingContext);
            set.Bind(LogListRecyclerView).For(v => v.ItemsSource).To(vm => vm.DeviceLogItems).TwoWay();

            // None of the bindings declared above take effect until Apply runs.
            set.Apply();
        }
    }
}
