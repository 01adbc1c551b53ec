/*
 * Shows one maintenance event row: the timestamp, title, icon and top and bottom connector views
 * are looked up from the item view, then bound one way to a MaintenanceEventViewModel.
 * CreateBindings reads those view properties, so it depends on UpdateViewReferences having filled
 * them first.
 */
using Android.Views;
using Android.Widget;
using Torvitec.App.Android.Views.ViewHolders;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.BlueControl.Android.Converters;
using Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.ViewModels;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;

namespace Torvitec.BlueControl.Android.Views.ViewHolders.ServiceAndMaintenance.EventFeed {
    public class MaintenanceEventViewHolder : BaseViewHolder<MaintenanceEventViewModel> {

        #region Properties
        TextView TimeStamp { get; set; }
        TextView Title { get; set; }
        ImageView Icon { get; set; }
        View TopConnector { get; set; }
        View BottomConnector { get; set; }
        #endregion

        #region Constructors
        public MaintenanceEventViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView, context) {
        }

        /// <summary>
        /// Constructor for when the Android runtime wraps an existing Java peer from its JNI
        /// handle.
        /// </summary>
        public MaintenanceEventViewHolder(System.IntPtr handle, global::Android.Runtime.JniHandleOwnership ownership) : base(handle, ownership) {
        }
        #endregion

        #region Private API
        protected override void UpdateViewReferences() {
            TimeStamp = FindViewById<TextView>(Resource.Id.TimeStamp);
            Title = FindViewById<TextView>(Resource.Id.Title);
            Icon = FindViewById<ImageView>(Resource.Id.Icon);
            TopConnector = FindViewById<View>(Resource.Id.TopConnector);
            BottomConnector = FindViewById<View>(Resource.Id.BottomConnector);
        }

        protected override void CreateBindings() {
            // Runs the base class bindings before adding this row's own.
            base.CreateBindings();

            var bindingSet = this.CreateBindingSet<MaintenanceEventViewHolder, MaintenanceEventViewModel>(ViewModel);
            bindingSet.Bind(TimeStamp).To(vm => vm.FormattedDate).OneWay();
            bindingSet.Bind(Title).To(vm => vm.Text).OneWay();
            // The event type is turned into a drawable id by the NormalActive converter instance,
            // so the icon follows the type.
            bindingSet.Bind(Icon).For(iv => iv.BindDrawableId()).To(vm => vm.EventType).WithConversion(EventTypeToDrawableConverter.NormalActive).OneWay();
            // The same Position value feeds two different converters, so the top and bottom
            // connectors can be shown or hidden independently.
            bindingSet.Bind(TopConnector).For(v => v.BindVisible()).To(vm => vm.Position).WithConversion<EventConnectorTopConverter>().OneWay();
            bindingSet.Bind(BottomConnector).For(v => v.BindVisible()).To(vm => vm.Position).WithConversion<EventConnectorBottomConverter>().OneWay();
            // The bindings take effect only once the set is applied.
            bindingSet.Apply();
        }
        #endregion
    }
}
