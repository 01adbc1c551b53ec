/*
 * Shows one device log entry as two text lines and an icon. The first line carries the timestamp
 * text and the second the log information. The icon is set by drawable name directly from
 * IconName, with no converter in between.
 */
using System;

using Android.Views;
using Android.Widget;

using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;

using Torvitec.App.Android.Views.ViewHolders;
using Torvitec.BleApp.Core.ViewModels;
using Torvitec.App.Core.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;

namespace Torvitec.BleApp.Android.Views.ViewHolders
{
    public class DeviceLogViewHolder : BaseViewHolder<DeviceLogItemViewModel>
    {
        private ImageView Icon { get; set; }
        private TextView PrimaryLine { get; set; }
        private TextView SecondaryLine { get; set; }

        public DeviceLogViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView, context) { }

        public DeviceLogViewHolder(IntPtr handle, global::Android.Runtime.JniHandleOwnership ownership) : base(handle, ownership) { }

        protected override void UpdateViewReferences()
        {
            Icon = FindViewById<ImageView>(Resource.Id.icon_view);
            PrimaryLine = FindViewById<TextView>(Resource.Id.primaryLine_view);
            SecondaryLine = FindViewById<TextView>(Resource.Id.secondaryLine_view);
        }

        /// <summary>
        /// All three targets are assigned in UpdateViewReferences. A layout without one of these
        /// ids would leave that reference null before these bindings are built.
        /// </summary>
        protected override void CreateBindings()
        {
            var set = this.CreateBindingSet<DeviceLogViewHolder, DeviceLogItemViewModel>();

            set.Bind(PrimaryLine).To(vm => vm.TimeStampText);
            set.Bind(SecondaryLine).To(vm => vm.LogInformation);
            // IconName must already be a drawable resource name, because no converter sits between
            // it and the view.
            set.Bind(Icon).For(v => v.BindDrawableName()).To(vm => vm.IconName);

            set.Apply();
        }
    }
}
