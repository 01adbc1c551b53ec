/*
 * Base for appliance fragments that let the view model ask the user to choose from a list of
 * values, or show a warning alert. A select-value request opens a single-choice dialog on the main
 * thread. Picking an item dismisses the dialog and hands a one-item collection to
 * DispatchSetValueCommand, which each subclass implements. At most one dialog is tracked at a
 * time, and it is dropped when it is dismissed, when the fragment pauses, or when a new request
 * arrives. Interaction setters move their handler from the old interaction to the new one.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System;
using Torvitec.App.Android.Fragments;
using Torvitec.App.Core.ViewModels;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Models.Settings.ValueSelection;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.ViewModels;
using MvvmCross.WeakSubscription;
using UserDialogs = Acr.UserDialogs.UserDialogs;

namespace Torvitec.BleApp.Android.Fragments
{
    /// <summary>
    /// Base class for building fragments with view model bindings without specifying UI details
    /// </summary>
    /// <typeparam name="TViewModel">specifies the view model type</typeparam>
    public abstract class SelectableValueBindingFragment<TViewModel> : ApplianceBaseFragment<TViewModel>
        where TViewModel : class, IMvxViewModel, IHasCloseCommand
    {
        protected IMvxInteraction<string> _directWarningInteraction;
        private IMvxInteraction<SelectableValueCollection> _selectValueInteraction;
        /// <summary>
        /// The selection dialog currently shown, or null. It is assigned only after the dialog has
        /// been shown on the main thread.
        /// </summary>
        private AlertDialog _valueSelectionDialog;
        /// <summary>
        /// Subscription to the dialog's dismissal. It is cleared together with the dialog reference
        /// when the dialog reports that it was dismissed.
        /// </summary>
        private IDisposable _valueSelectionDialogDismissSubscription;

        #region Child view references

        protected RelativeLayout ErrorBox { get; set; }

        protected TextView ErrorLabel { get; set; }

        protected ImageView ErrorShadow { get; set; }

        protected ProgressBar BusyIndicator { get; set; }

        protected View BusyMask { get; set; }

        protected TextView BusyLabel { get; set; }

        #endregion

        #region Interactions

        /// <summary>
        /// Setting a new interaction first unsubscribes from the old one, so rebinding never leaves
        /// two handlers. Setting null only detaches.
        /// </summary>
        public IMvxInteraction<string> DirectWarningInteraction
        {
            get => _directWarningInteraction;
            set
            {
                if (_directWarningInteraction != null)
                {
                    _directWarningInteraction.Requested -= OnDirectWarningRequested;
                }

                _directWarningInteraction = value;

                if (_directWarningInteraction != null)
                {
                    _directWarningInteraction.Requested += OnDirectWarningRequested;
                }
            }
        }

        #endregion

        #region Constructors

        protected SelectableValueBindingFragment()
        {
        }

        protected SelectableValueBindingFragment(IntPtr ptr, JniHandleOwnership ownership)
            : base(ptr, ownership)
        {
        }

        #endregion

        #region Interactions

        public IMvxInteraction<SelectableValueCollection> SelectValueInteraction
        {
            get { return _selectValueInteraction; }
            set
            {
                if (_selectValueInteraction != null)
                {
                    _selectValueInteraction.Requested -= OnSelectValueRequested;
                }

                _selectValueInteraction = value;

                if (_selectValueInteraction != null)
                {
                    _selectValueInteraction.Requested += OnSelectValueRequested;
                }
            }
        }

        private void OnSelectValueRequested(object sender, MvxValueEventArgs<SelectableValueCollection> args)
        {
            var collection = args.Value;
            var valueContainer = new SelectableValueContainer(collection.Identifier, collection.Sender);
            // If several values are marked selected, the last one wins. If none is, the first item
            // is preselected. For labels A, B, C with B selected, the dialog opens at index 1.
            var selectedIndex = 0;

            var valueLabels = new string[collection.Count];
            for (var i = 0; i < collection.Count; i++)
            {
                valueLabels[i] = collection[i].Label;

                if (collection[i].IsSelected)
                {
                    selectedIndex = i;
                }
            }

            // A previous dialog that is still open is closed, so two selection dialogs never
            // stack.
            if (_valueSelectionDialog != null)
            {
                _valueSelectionDialog.Dismiss();
                _valueSelectionDialog = null;
            }

            var builder = new AlertDialog.Builder(Context, 2131951626);

            EventHandler<DialogClickEventArgs> dialogFunction = (handlerSender, e) =>
            {
                // e.Which is the tapped index in valueLabels, which has the same order as the
                // collection.
                OnValueSelected((AlertDialog)handlerSender, collection[e.Which], valueContainer);
            };

            builder.SetSingleChoiceItems(valueLabels, selectedIndex, dialogFunction);
            builder.SetTitle(collection.Title);

            // Showing the dialog, subscribing to its dismissal and storing its reference all
            // happen on the main thread through the MvvmCross dispatcher.
            Mvx.IoCProvider.Resolve<IMvxMainThreadAsyncDispatcher>().ExecuteOnMainThreadAsync(() =>
            {
                var dialog = builder.Show();
                _valueSelectionDialogDismissSubscription = dialog.WeakSubscribe<AlertDialog>(nameof(AlertDialog.DismissEvent), OnValueSelectionDialogDismissed);
                _valueSelectionDialog = dialog;
            });
        }

        private void OnValueSelected(AlertDialog handlerSender, SelectableValue value, SelectableValueContainer valueContainer)
        {
            handlerSender.Dismiss();
            // The new collection reuses the request's identifier and sender and holds only the
            // chosen value. This tells the command both which setting to change and what value to
            // give it.
            var commandData = new SelectableValueCollection(valueContainer, null) { value };

            DispatchSetValueCommand(commandData);
        }

        /// <summary>
        /// Receives the one-item collection built by OnValueSelected. Each subclass decides which
        /// command handles it.
        /// </summary>
        protected abstract void DispatchSetValueCommand(SelectableValueCollection collection);

        #endregion

        protected override void UpdateViewReferences()
        {
            base.UpdateViewReferences();

            ErrorBox = FindViewById<RelativeLayout>(Resource.Id.ErrorBox);
            // ErrorText is looked up inside ErrorBox, so the layout must contain an ErrorBox
            // element or this line throws.
            ErrorLabel = ErrorBox.FindViewById<TextView>(Resource.Id.ErrorText);
            ErrorShadow = FindViewById<ImageView>(Resource.Id.ErrorShadow);

            // The progress bar and the mask use framework ids from Android.Resource, not app ids.
            BusyIndicator = FindViewById<ProgressBar>(global::Android.Resource.Id.Progress);
            BusyMask = FindViewById<View>(global::Android.Resource.Id.Mask);
            BusyLabel = FindViewById<TextView>(Resource.Id.BusyText);
        }

        private void OnDirectWarningRequested(object sender, MvxValueEventArgs<string> e)
        {
            UserDialogs.Instance.Alert(e.Value);
        }

        private void OnValueSelectionDialogDismissed(object sender, EventArgs e)
        {
            // Clearing both fields here keeps the next request from dismissing a dialog that is
            // already gone.
            _valueSelectionDialog = null;
            _valueSelectionDialogDismissSubscription = null;
        }

        public override void OnPause()
        {
            // An open dialog is closed when the fragment pauses, and its dismissal handler then
            // clears the subscription field.
            if (_valueSelectionDialog != null)
            {
                _valueSelectionDialog.Dismiss();
                _valueSelectionDialog = null;
            }

            base.OnPause();
        }

        public override void OnDestroy()
        {
            // Detaches the interaction handlers so the view model no longer calls back into a
            // destroyed fragment.
            DirectWarningInteraction = null;

            // The warning interaction above is cleared in every case. The selection interaction is
            // cleared only when the fragment is not detached.
            if (!IsDetached)
            {
                SelectValueInteraction = null;
            }

            base.OnDestroy();
        }
    }
}
