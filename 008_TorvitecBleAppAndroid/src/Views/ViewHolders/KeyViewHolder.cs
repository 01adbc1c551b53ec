/*
 * Shows one key in a key list: its name, usage limits, access icon, validity date, share state and
 * busy state, all bound to a KeyItemViewModel. The view model talks back through interactions: a
 * block-key confirmation, error alerts and a request to open the action menu. The user's answers
 * go back as dispatched commands. The drop-down menu is rebuilt from the view model's flags each
 * time it opens. Menu taps come back through OnMenuItemClick, which maps item ids to view model
 * commands.
 */
using System;
using Acr.UserDialogs;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Torvitec.App.Android.Views.ViewHolders;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.App.Core.Extensions.MvvmCross;
using Torvitec.BleApp.Core;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Extensions;
using Torvitec.BleApp.Core.ViewModels;
using MvvmCross.Base;
using MvvmCross.Binding;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.ViewModels;
using Torvitec.Core.Input;

namespace Torvitec.BleApp.Android.Views.ViewHolders
{
    public class KeyViewHolder : BaseViewHolder<KeyItemViewModel>, PopupMenu.IOnMenuItemClickListener
    {
        private IMvxInteraction? _blockKeyInteraction;
        private IMvxInteraction<ErrorMessage>? _errorOccurredInteraction;
        private IMvxInteraction<string>? _renameKeyInteraction;
        private IMvxInteraction? _showPopupInteraction;

        protected TextView? NameView { get; set; }

        protected TextView? UsageLimitationView { get; set; }

        protected ProgressBar? BusyIndicator { get; set; }

        protected ImageButton? DropDownButton { get; set; }

        protected ImageView? KeyAccessIcon { get; set; }

        protected TextView? DatePrefix { get; set; }

        protected TextView? DateDetail { get; set; }

        protected TextView? SharingStateInfoLabel { get; set; }

        protected TextView? LastShareTimeLabel { get; set; }

        protected FrameLayout? Overlay { get; set; }

        protected TextView? OverlayMessage { get; set; }

        protected TextView? Accept { get; set; }

#pragma warning disable CA2252 // Feature for preview only
        /// <summary>
        /// Receives the view model's interaction through the one-way binding in CreateBindings. The
        /// setter passes the backing field, the new value and the handler to
        /// InteractionBinding.Update.
        /// </summary>
        public IMvxInteraction? BlockKeyInteraction
#pragma warning restore CA2252 // Feature for preview only
        {
            get => _blockKeyInteraction;
            set => InteractionBinding.Update(ref _blockKeyInteraction, value, OnBlockKeyRequested);
        }

#pragma warning disable CA2252 // Feature for preview only
        public IMvxInteraction<ErrorMessage>? ErrorOccurredInteraction
#pragma warning restore CA2252 // Feature for preview only
        {
            get => _errorOccurredInteraction;
            set => InteractionBinding.Update(ref _errorOccurredInteraction, value, OnErrorOccurred);
        }

#pragma warning disable CA2252 // Feature for preview only
        public IMvxInteraction? ShowPopupInteraction
#pragma warning restore CA2252 // Feature for preview only
        {
            get => _showPopupInteraction;
            set => InteractionBinding.Update(ref _showPopupInteraction, value, OnShowPopup);
        }

        public KeyViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView, context)
        {
        }

        public KeyViewHolder(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership)
        {
        }

        /// <summary>
        /// Mixes Android framework ids (Title, Text1, Progress, Icon) with the app's own ids, so
        /// the item layout must declare both kinds for these lookups to find views.
        /// </summary>
        protected override void UpdateViewReferences()
        {
            NameView = FindViewById<TextView>(Android.Resource.Id.Title);
            UsageLimitationView = FindViewById<TextView>(Android.Resource.Id.Text1);
            BusyIndicator = FindViewById<ProgressBar>(Android.Resource.Id.Progress);
            DropDownButton = FindViewById<ImageButton>(Resource.Id.DropDownButton);
            KeyAccessIcon = FindViewById<ImageView>(Android.Resource.Id.Icon);
            DatePrefix = FindViewById<TextView>(Resource.Id.DatePrefix);
            DateDetail = FindViewById<TextView>(Resource.Id.DateDetail);
            SharingStateInfoLabel = FindViewById<TextView>(Resource.Id.sharingStateInfoLabel);
            LastShareTimeLabel = FindViewById<TextView>(Resource.Id.lastShareTimeLabel);

            Overlay = FindViewById<FrameLayout>(Resource.Id.overlay);
            OverlayMessage = FindViewById<TextView>(Resource.Id.overlayMessage);

            Accept = FindViewById<TextView>(Resource.Id.accept);
        }

        /// <summary>
        /// ViewModel must already be set here, because it is the binding source. The three views
        /// that use the "Visibility" converter get their visibility through it, while the other
        /// visibility bindings pass the bool straight to BindVisible.
        /// </summary>
        protected override void CreateBindings()
        {
            IMvxBindingContextOwner owner = this;

            MvxFluentBindingDescriptionSet<KeyViewHolder, KeyItemViewModel> set = this.CreateBindingSet<KeyViewHolder, KeyItemViewModel>(ViewModel);
            set.Bind(NameView).To(vm => vm.Name);
            set.Bind(UsageLimitationView).To(vm => vm.UsageInformation);
            set.Bind(UsageLimitationView).For(v => v.BindVisible()).To(vm => vm.ShowLimitations).WithConversion("Visibility");
            // The interaction properties are bound OneWay because the holder only receives
            // interactions from the view model and never writes them back.
            set.Bind(this).For(t => t.BlockKeyInteraction).To(vm => vm.BlockKeyInteraction).OneWay();
            set.Bind(BusyIndicator).For(v => v.BindVisible()).To(vm => vm.Busy);
            set.Bind(this).For(t => t.ErrorOccurredInteraction).To(vm => vm.ErrorOccurredInteraction).OneWay();
            set.Bind(KeyAccessIcon!).For(v => v.BindDrawableName()).To(vm => vm.KeyAccessLevelInformation.IconName);
            set.Bind(DatePrefix).To(vm => vm.DateValidityPrefix);
            set.Bind(DatePrefix).For(v => v.BindVisible()).To(vm => vm.ShowDate).WithConversion("Visibility");
            set.Bind(DateDetail).To(vm => vm.DateValidityDetail);
            set.Bind(DateDetail).For(v => v.BindVisible()).To(vm => vm.ShowDate).WithConversion("Visibility");
            set.Bind(SharingStateInfoLabel).To(vm => vm.ShareState);
            set.Bind(SharingStateInfoLabel).For(v => v.BindVisible()).To(vm => vm.ShowKeyShareState);
            set.Bind(LastShareTimeLabel).To(vm => vm.LastShareTimeValue);
            set.Bind(LastShareTimeLabel).For(v => v.BindVisible()).To(vm => vm.KeyIsAlreadeyShared);
            set.Bind(OverlayMessage).To(vm => vm.OverlayMessage);
            // The two click handlers are attached directly rather than through the binding set.
            // They read ViewModel when the click happens, not when they are attached.
            DropDownButton.Click += OnShowPopup;
            Accept.Click += OnAcceptClick;
            set.Apply();
        }

        /// <summary>
        /// Shows a yes/no dialog. The key is blocked only on "yes", through OnBlockKeySubmitted;
        /// "no" dispatches nothing.
        /// </summary>
        private void OnBlockKeyRequested(object? sender, EventArgs args)
        {
            UserDialogs.Instance.Confirm(new ConfirmConfig()
            {
                Title = Strings.KeyActionBlock,
                Message = Strings.KeyActionBlockDescription,
                OkText = Strings.CommonYes,
                CancelText = Strings.CommonNo,
                OnAction = OnBlockKeySubmitted
            });
        }

        private void OnBlockKeySubmitted(bool confirmed)
        {
            if (confirmed)
            {
                ViewModel.BlockKeyCommand.Dispatch();
            }
        }

        /// <summary>
        /// Shows the error's body and title in a plain alert; nothing is reported back to the view
        /// model.
        /// </summary>
        private void OnErrorOccurred(object? sender, MvxValueEventArgs<ErrorMessage> e)
        {
            var error = e.Value;
            UserDialogs.Instance.Alert(error.Body, error.Title);
        }

        /// <summary>
        /// Runs both for the drop-down button's click and for the view model's
        /// ShowPopupInteraction. The entries depend on the view model's state when the menu opens,
        /// so an inaccessible key never offers rename or share.
        /// </summary>
        private void OnShowPopup(object? sender, EventArgs e)
        {
            PopupMenu popup = new PopupMenu(DropDownButton!.Context, DropDownButton);
            popup.SetOnMenuItemClickListener(this);
            if (!ViewModel.IsInaccessible)
            {
                popup.Menu!.Add(0, Resource.Id.rename, 0, Strings.KeyActionRename);
            }

            if (ViewModel.CanShareKey && !ViewModel.IsInaccessible)
            {
                popup.Menu!.Add(0, Resource.Id.share, 0, Strings.KeyActionShare);
            }

            if (ViewModel.CanBlockKey)
            {
                popup.Menu!.Add(0, Resource.Id.block, 0, Strings.KeyActionBlock);
            }

            // Compares ShareState against the localized "unshared" text, so this entry appears
            // only when ShareState holds exactly that string.
            if (ViewModel.KeyType.Equals(SAL.BlueConnect.API.Keys.KeyType.ROOT_KEY) == true &&
                ViewModel.ShareState.Equals(Strings.KeysharestateUnshared))
            {
                popup.Menu!.Add(0, Resource.Id.block, 0, Strings.KeyActionBlock);
            }

            popup.Show();
        }

        /// <summary>
        /// Dispatches RemoveThisKeyCommand immediately, without any confirmation dialog.
        /// </summary>
        private void OnAcceptClick(object? sender, EventArgs e)
        {
            ViewModel.RemoveThisKeyCommand.Dispatch();
        }

        /// <summary>
        /// Returning false tells PopupMenu the tap was not handled. That happens when there is no
        /// view model or when the id matches none of the three cases.
        /// </summary>
        public bool OnMenuItemClick(IMenuItem? item)
        {
            if (ViewModel == null)
            {
                return false;
            }

            System.Windows.Input.ICommand? command = null;

            switch (item!.ItemId)
            {
                case Resource.Id.rename:
                    command = ViewModel.TriggerRenameKeyCommand;
                    break;

                case Resource.Id.share:
                    command = ViewModel.ShareKeyCommand;
                    break;

                case Resource.Id.block:
                    command = ViewModel.TriggerBlockKeyCommand;
                    break;
            }

            if (command == null)
            {
                return false;
            }

            // Example: tapping the entry added with Resource.Id.share selects ShareKeyCommand,
            // which is dispatched here, and true is returned.
            command.Dispatch();
            return true;
        }
    }
}
