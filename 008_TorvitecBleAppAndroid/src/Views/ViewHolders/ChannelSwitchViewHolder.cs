/*
 * Shows one channel row with a category icon, a name label and a switch bound to IsEnabled. The
 * switch itself is visible only while CanChangeIsEnabled holds.
 */
using System;
using Android.Views;
using Android.Widget;
using Torvitec.App.Android.Views.ViewHolders;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.BleApp.Android.Converters;
using Torvitec.BleApp.Core.ViewModels;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Torvitec.BleApp.Android.Views.ViewHolders
{
    public class ChannelSwitchViewHolder : BaseViewHolder<ChannelSwitchItemViewModel>
    {
        private ImageView _icon;
        private Switch _enableSwitch;
        private TextView _label;


        public ChannelSwitchViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView, context)
        {
        }

        public ChannelSwitchViewHolder(IntPtr handle, global::Android.Runtime.JniHandleOwnership ownership) : base(handle, ownership)
        {
        }

        protected override void UpdateViewReferences()
        {
            _icon = FindViewById<ImageView>(Resource.Id.icon_view);
            _enableSwitch = FindViewById<Switch>(Resource.Id.enable_switch);
            _label = FindViewById<TextView>(Resource.Id.textView1);
        }

        protected override void CreateBindings()
        {
            var set = this.CreateBindingSet<ChannelSwitchViewHolder, ChannelSwitchItemViewModel>();
            // IsParcelPosition is read once, as the bindings are built, and passed into the
            // converter. A later change to it does not reach the icon.
            set.Bind(_icon).For(i => i.BindDrawableName()).To(vm => vm.Category).WithConversion(new AndroidCategoryToIconConverter(false, ViewModel.IsParcelPosition));
            // With no For target, this binds to the Switch's default target, which in MvvmCross is
            // its checked state.
            set.Bind(_enableSwitch).To(vm => vm.IsEnabled);
            // Only the switch is hidden, so the icon and label stay visible when the value cannot
            // be changed.
            set.Bind(_enableSwitch).For(v => v.BindVisible()).To(vm => vm.CanChangeIsEnabled);
            set.Bind(_label).To(vm => vm.Name);
            set.Apply();
        }
    }
}
