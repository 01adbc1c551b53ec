/*
 * Binds one row of a device list to a device-in-range view model, showing its title and subtitle.
 */
using Android.Views;
using Android.Widget;
using Torvitec.App.Android.Views.ViewHolders;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.BlueControl.Core.Discovery;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Torvitec.BlueControl.Android.Views.ViewHolders {
    public class DeviceViewHolder : BaseViewHolder<DeviceInRangeViewModel> {
        private TextView _titleView;
        private TextView _subtitleView;
        public DeviceViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView, context) { }

        public DeviceViewHolder(System.IntPtr handle, global::Android.Runtime.JniHandleOwnership ownership) : base(handle, ownership) { }

        /// <summary>
        /// Looks up the two text views in the item view. CreateBindings targets these fields, so
        /// they must be found first.
        /// </summary>
        protected override void UpdateViewReferences() {
            _titleView = FindViewById<TextView>(Resource.Id.device_view_title_view);
            _subtitleView = FindViewById<TextView>(Resource.Id.device_view_subtitle_view);
        }

        protected override void CreateBindings() {
            // The OneWay bindings update both texts whenever the view model reports a change to
            // Title or Subtitle.
            var set = this.CreateBindingSet<DeviceViewHolder, DeviceInRangeViewModel>(ViewModel);
            set.Bind(_titleView).To(vm => vm.Title).OneWay();
            set.Bind(_subtitleView).To(vm => vm.Subtitle).OneWay();
            set.Apply();
        }
    }
}
