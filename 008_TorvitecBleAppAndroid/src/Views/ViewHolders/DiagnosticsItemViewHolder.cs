/*
 * Shows one diagnostics entry in one of two forms inside the same cell: either a single line
 * holding MainText, or a primary line with DescriptionText together with a secondary line with
 * MainText. UseOnlyMainText picks the form, and the icon is set from IconName.
 */
using System;
using Android.Views;
using Android.Widget;
using Torvitec.App.Android.Views.ViewHolders;
using Torvitec.App.Core.Binding;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.BleApp.Core.ViewModels.DiagnosticsData;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Torvitec.BleApp.Android.Views.ViewHolders
{
    public class DiagnosticsItemViewHolder : BaseViewHolder<DiagnosticsItemViewModel>
    {
        private ImageView _icon;
        private TextView _primaryLine;
        private TextView _secondaryLine;
        private TextView _singleLine;

        public DiagnosticsItemViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView, context)
        {
        }

        public DiagnosticsItemViewHolder(IntPtr handle, global::Android.Runtime.JniHandleOwnership ownership) : base(handle, ownership)
        {
        }

        protected override void UpdateViewReferences()
        {
            _icon = FindViewById<ImageView>(Resource.Id.icon_view);
            _primaryLine = FindViewById<TextView>(Resource.Id.primaryLine_view);
            _secondaryLine = FindViewById<TextView>(Resource.Id.secondaryLine_view);
            _singleLine = FindViewById<TextView>(Resource.Id.single_line_view);
        }

        protected override void CreateBindings()
        {
            var set = this.CreateBindingSet<DiagnosticsItemViewHolder, DiagnosticsItemViewModel>();
            set.Bind(_icon).For(i => i.BindDrawableName()).To(vm => vm.IconName);
            // The single line follows UseOnlyMainText directly. The primary and secondary lines
            // take the same flag through ValueCombiners.Not, so both forms switch on one value.
            set.Bind(_singleLine).For(v => v.BindVisible()).To(vm => vm.UseOnlyMainText);
            set.Bind(_primaryLine).For(v => v.BindVisible()).ByCombining(ValueCombiners.Not, vm => vm.UseOnlyMainText);
            set.Bind(_secondaryLine).For(v => v.BindVisible()).ByCombining(ValueCombiners.Not, vm => vm.UseOnlyMainText);
            set.Bind(_primaryLine).To(vm => vm.DescriptionText);
            // MainText is bound to both the secondary line and the single line, so it appears in
            // whichever form is visible.
            set.Bind(_secondaryLine).To(vm => vm.MainText);
            set.Bind(_singleLine).To(vm => vm.MainText);
            set.Apply();
        }
    }
}
