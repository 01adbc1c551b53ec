/*
 * Shows one purchasable product in a list: its name, description, price, a purchase button and a
 * busy indicator, all bound to a ProductViewModel. Errors reach the holder through
 * ErrorOccurredInteraction. The holder listens to that interaction's Requested event and shows
 * each message in an alert. The binding set in CreateBindings connects everything, including the
 * interaction, with OneWay flow into the holder.
 */
using System;
using Acr.UserDialogs;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Torvitec.App.Android.Views.ViewHolders;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.BleApp.Core.ViewModels;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.ViewModels;

namespace Torvitec.BleApp.Android.Views.ViewHolders
{
    public class ProductViewHolder : BaseViewHolder<ProductViewModel>
    {
        private IMvxInteraction<string>? _errorOccurredInteraction;

#pragma warning disable CA2252 // Feature for preview only
        /// <summary>
        /// When the binding replaces the interaction, for example because a recycled holder gets a
        /// new view model, the handler is first removed from the old one. Otherwise errors from an
        /// item no longer shown would still open alerts here. Setting null only detaches.
        /// </summary>
        public IMvxInteraction<string>? ErrorOccurredInteraction
#pragma warning restore CA2252 // Feature for preview only
        {
            get => _errorOccurredInteraction;
            set
            {
                if (_errorOccurredInteraction != null)
                {
                    _errorOccurredInteraction.Requested -= OnErrorOccurred;
                }

                _errorOccurredInteraction = value;
                if (_errorOccurredInteraction != null)
                {
                    _errorOccurredInteraction.Requested += OnErrorOccurred;
                }
            }
        }

        protected TextView? NameLabel { get; set; }

        protected TextView? DescriptionLabel { get; set; }

        protected TextView? PriceLabel { get; set; }

        protected Button? PurchaseButton { get; set; }

        protected ProgressBar? BusyIndicator { get; set; }

        public ProductViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView, context)
        {
        }

        public ProductViewHolder(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership)
        {
        }

        /// <summary>
        /// Title, Text1, Text2 and Progress are framework ids, while purchase is the app's own id.
        /// The product layout must provide all five.
        /// </summary>
        protected override void UpdateViewReferences()
        {
            NameLabel = FindViewById<TextView>(Android.Resource.Id.Title);
            DescriptionLabel = FindViewById<TextView>(Android.Resource.Id.Text1);
            PriceLabel = FindViewById<TextView>(Android.Resource.Id.Text2);
            PurchaseButton = FindViewById<Button>(Resource.Id.purchase);
            BusyIndicator = FindViewById<ProgressBar>(Android.Resource.Id.Progress);
        }

        protected override void CreateBindings()
        {
            IMvxBindingContextOwner owner = this;
            MvxFluentBindingDescriptionSet<ProductViewHolder, ProductViewModel> set = this.CreateBindingSet<ProductViewHolder, ProductViewModel>(ViewModel);
            set.Bind(NameLabel).To(vm => vm.Name);
            set.Bind(DescriptionLabel).To(vm => vm.Description);
            // A Button bound straight to a command uses the Click event, so tapping it executes
            // PurchaseCommand.
            set.Bind(PurchaseButton).To(vm => vm.PurchaseCommand);
            set.Bind(PriceLabel).To(vm => vm.Price);
            set.Bind(BusyIndicator).For(v => v.BindVisible()).To(vm => vm.Busy);
            set.Bind(this).For(v => v.ErrorOccurredInteraction).To(vm => vm.ErrorOccurredInteraction).OneWay();
            set.Apply();
        }

        /// <summary>
        /// Shows only the message text, with no title, unlike the key holder's alerts.
        /// </summary>
        private void OnErrorOccurred(object? sender, MvxValueEventArgs<string> e)
        {
            UserDialogs.Instance.Alert(e.Value);
        }
    }
}
