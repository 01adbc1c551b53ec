/*
 * Binds a key contingent item to a KeyContingentViewModel. UpdateViewReferences finds four text
 * views, two by platform-defined ids and two by app ids. CreateBindings then attaches text to
 * them, along with tap or long-press commands.
 */
using System;
using Android;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Torvitec.App.Core.Binding;
using Torvitec.App.Android.Views.ViewHolders;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.BleApp.Core.ViewModels;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using Torvitec.App.Core.Converters;

namespace Torvitec.BleApp.Android.Views.ViewHolders
{
    public class KeyContingentViewHolder : BaseViewHolder<KeyContingentViewModel>
    {
        protected TextView ContingentValueLabel { get; set; }

        protected TextView ContingentDescriptionLabel { get; set; }

        protected TextView ShowKeyInfoOnboarding { get; set; }

        protected TextView ShowRegistrationInfoOnboarding { get; set; }

        public KeyContingentViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView, context)
        {
        }

        public KeyContingentViewHolder(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership)
        {
        }

        protected override void UpdateViewReferences()
        {
            // Title and Text1 are Android's own resource ids, so the item layout must use those
            // ids for these two views to be found.
            ContingentValueLabel = FindViewById<TextView>(global::Android.Resource.Id.Title);
            ContingentDescriptionLabel = FindViewById<TextView>(global::Android.Resource.Id.Text1);
            ShowKeyInfoOnboarding = FindViewById<TextView>(Resource.Id.text3);
            ShowRegistrationInfoOnboarding = FindViewById<TextView>(Resource.Id.text4);
        }

        protected override void CreateBindings()
        {
            var set = this.CreateBindingSet<KeyContingentViewHolder, KeyContingentViewModel>(ViewModel);

            set.Bind(ContingentValueLabel).To(vm => vm.RemainingPurchasedKeysDescription);

            set.Bind(ContingentDescriptionLabel).To(vm => vm.CurrentKeyContingentDescription);

            // The description label gets a second binding, so a long press rather than a tap runs
            // ShowKeyProductValidationCommand.
            set.Bind(ContingentDescriptionLabel).For(t => t.BindLongClick()).To(vm => vm.ShowKeyProductValidationCommand);

            // These two labels act as links, and a tap runs the matching onboarding command.
            set.Bind(ShowKeyInfoOnboarding)
                .For(t => t.BindClick())
                .To(vm => vm.ShowKeyInfoOnboardingCommand);

            set.Bind(ShowRegistrationInfoOnboarding)
                .For(t => t.BindClick())
                .To(vm => vm.ShowRegistrationInfoOnboardingCommand);

            // None of the bindings above are active until Apply runs.
            set.Apply();
        }

    }
}
