/*
 * Binds one purchase validation row to a PurchaseItemViewModel. UpdateViewReferences finds the
 * labels, the state icon, the busy spinner and the card. CreateBindings shows the title,
 * timestamp, product id and validation state, switches between the spinner and the state display
 * by Busy, and makes the card tappable to retry validation.
 */
using System;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Torvitec.App.Core.Binding;
using Torvitec.App.Android.Views.ViewHolders;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.BleApp.Core.ViewModels;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using AndroidX.CardView.Widget;
using MvvmCross.Platforms.Android.Binding;

namespace Torvitec.BleApp.Android.Views.ViewHolders
{
    public class KeyProductValidationViewHolder : BaseViewHolder<PurchaseItemViewModel>
    {
        protected TextView NameLabel { get; set; }

        protected TextView TimeStampLabel { get; set; }

        protected TextView StateLabel { get; set; }

        protected TextView IdLabel { get; set; }

        protected ProgressBar BusyIndicator { get; set; }

        protected ImageView StateImageView { get; set; }

        protected CardView KeyValidationItem { get; set; }


        public KeyProductValidationViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView, context)
        {
        }

        public KeyProductValidationViewHolder(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership)
        {
        }

        protected override void UpdateViewReferences()
        {
            NameLabel = FindViewById<TextView>(Resource.Id.nameLabel);
            TimeStampLabel = FindViewById<TextView>(Resource.Id.timeStampLabel);
            StateLabel = FindViewById<TextView>(Resource.Id.stateLabel);
            IdLabel = FindViewById<TextView>(Resource.Id.idLabel);
            StateImageView = FindViewById<ImageView>(Resource.Id.stateImageView);
            // The spinner uses Android's built-in progress id, so the item layout must declare it
            // under that id.
            BusyIndicator = FindViewById<ProgressBar>(global::Android.Resource.Id.Progress);
            KeyValidationItem = FindViewById<CardView>(Resource.Id.keyValidationItem);

        }

        protected override void CreateBindings()
        {
            var set = this.CreateBindingSet<KeyProductValidationViewHolder, PurchaseItemViewModel>(ViewModel);

            set.Bind(NameLabel).For(v => v.Text).To(vm => vm.Title).TwoWay();

            set.Bind(TimeStampLabel).To(vm => vm.TimeStampText).TwoWay();

            set.Bind(IdLabel).To(vm => vm.ProductIdText).TwoWay();

            set.Bind(StateLabel).To(vm => vm.ValidationStateText).TwoWay();

            // Busy drives two opposite states. When it is true, the spinner shows and, through
            // Not, the state label and icon are hidden. When it is false, the reverse holds, so
            // the spinner and the result never show together.
            set.Bind(StateLabel).For(v => v.BindVisible()).ByCombining(ValueCombiners.Not, vm => vm.Busy);

            set.Bind(BusyIndicator).For(v => v.BindVisible()).To(vm => vm.Busy);

            set.Bind(StateImageView).For(v => v.BindVisible()).ByCombining(ValueCombiners.Not, vm => vm.Busy);

            // A tap anywhere on the card runs the retry command for this purchase.
            set.Bind(KeyValidationItem).For(v => v.BindClick()).To(vm => vm.TriggerRetryValidatingInAppPurchase);

            // The icon's visibility and its drawable are bound separately, so IconName picks the
            // image and Busy decides whether it is shown.
            set.Bind(StateImageView).For(v => v.BindDrawableName()).To(vm => vm.IconName);

            set.Apply();
        }
    }
}
