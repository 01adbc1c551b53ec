/*
 * Abstract base activity that turns two view-model interactions into UI: a warning string shown as
 * an alert, and a SelectableValueCollection shown as a single-choice dialog. Assigning either
 * interaction property moves its Requested handler from the old instance to the new one. When the
 * user taps an item, the dialog closes. The chosen value, wrapped in a new collection that carries
 * the request's identifier and sender, goes to the subclass's DispatchSetValueCommand rather than
 * changing any value here. At most one selection dialog is tracked at a time: it is dismissed when
 * a new request arrives or the activity pauses, and the field is cleared when the dialog's dismiss
 * event fires.
 */
using System.Diagnostics.CodeAnalysis;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Torvitec.App.Android.Activities;
using Torvitec.App.Android.Extensions;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Models.Settings.ValueSelection;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.ViewModels;
using MvvmCross.WeakSubscription;

namespace Torvitec.BleApp.Android.Activities
{
    /// <summary>
    /// Manages the UI event that can cause an entry value change.
    /// </summary>
    public abstract class SelectableValueBindingActivity<TViewModel> : BindingActivity<TViewModel>
        where TViewModel : class, IMvxViewModel
    {
        /// <summary>
        /// Assign through DirectWarningInteraction so the Requested handler follows the instance;
        /// writing this field directly attaches no handler.
        /// </summary>
        protected IMvxInteraction<string>
            _directWarningInteraction; // brings an additional warning message when setting the value

        private IMvxInteraction<SelectableValueCollection> _selectValueInteraction;

        /// <summary>
        /// The selection dialog currently on screen, or null; it is set only on the main thread
        /// after Show returns.
        /// </summary>
        private AlertDialog? _valueSelectionDialog;

        /// <summary>
        /// Handle from the weak subscription to the open dialog's DismissEvent.
        /// </summary>
        private IDisposable? _valueSelectionDialogDismissSubscription;

        protected RelativeLayout? ErrorBox { get; set; }
        protected TextView? ErrorLabel { get; set; }
        protected ImageView? ErrorShadow { get; set; }
        protected ProgressBar? BusyIndicator { get; set; }
        protected View? BusyMask { get; set; }
        protected TextView? BusyLabel { get; set; }

        public IMvxInteraction<string> DirectWarningInteraction
        {
            get => _directWarningInteraction;
            // Detaches from the old interaction before attaching to the new one, so a replaced
            // interaction no longer opens alerts; assigning null only detaches.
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

        #region Constructors

        protected SelectableValueBindingActivity()
        {
        }

        protected SelectableValueBindingActivity(IntPtr ptr, JniHandleOwnership ownership) : base(ptr, ownership)
        {
        }

        #endregion

        // Brings a popup to select an item of a number of items.
        public IMvxInteraction<SelectableValueCollection> SelectValueInteraction
        {
            get => _selectValueInteraction;
            // Same swap as DirectWarningInteraction: the old instance loses OnSelectValueRequested
            // before the new one gets it, and null just detaches.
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
        /// <summary>
        /// Builds the label array in collection order and preselects the item marked IsSelected.
        /// With three items where only the second is selected, selectedValueIndex is 1. With none
        /// selected it stays 0, and with several selected the last one wins.
        /// </summary>
        private void OnSelectValueRequested(object sender, MvxValueEventArgs<SelectableValueCollection> args)
        {
            SelectableValueCollection collection = args.Value;
            // Keeps the request's identifier and sender so the one-item reply built in
            // OnValueSelected can be matched to this request.
            SelectableValueContainer valueContainer = new SelectableValueContainer(collection.Identifier, collection.Sender);
            int selectedValueIndex = 0;

            // fetch item labels and determine the selected value
            string[] itemLabels = new string[collection.Count];
            for (int i = 0; i < collection.Count; i++)
            {
                itemLabels[i] = collection[i].Label;

                if (collection[i].IsSelected)
                {
                    selectedValueIndex = i;
                }
            }

            // Closes a dialog that is still open so that only one selection popup is on screen and
            // tracked.
            if (_valueSelectionDialog != null)
            {
                _valueSelectionDialog.Dismiss();
                _valueSelectionDialog = null;
            }

            AlertDialog.Builder alert =
                new AlertDialog.Builder(this, Resource.Style.MvxAlertDialogStyle);
            // e.Which is the tapped position in itemLabels, which follows collection order, so
            // collection[e.Which] is the chosen item.
            EventHandler<DialogClickEventArgs> onClickHandler = (handlerSender, e) =>
            {
                var alertDialog = (AlertDialog)handlerSender;
                OnValueSelected(alertDialog, collection[e.Which], valueContainer);
            };

            alert.SetSingleChoiceItems(itemLabels, selectedValueIndex, onClickHandler);
            alert.SetTitle(collection.Title);

            // show the popup on the main thread
            Mvx.IoCProvider!.Resolve<IMvxMainThreadAsyncDispatcher>()
                .ExecuteOnMainThreadAsync(() =>
                {
                    // The dialog is stored only after Show, on the main thread. The weak
                    // DismissEvent subscription clears the stored references however the dialog is
                    // closed.
                    var dialog = alert.Show();
                    _valueSelectionDialogDismissSubscription =
                        dialog.WeakSubscribe("DismissEvent", OnValueSelectionDialogDismissed);
                    _valueSelectionDialog = dialog;
                }, true);
        }

        /// <summary>
        /// Dismissing raises DismissEvent, which clears the stored dialog. The chosen value is then
        /// sent as a new collection holding only that value under the original container.
        /// </summary>
        private void OnValueSelected(AlertDialog handlerSender, SelectableValue value, SelectableValueContainer valueContainer)
        {
            handlerSender.Dismiss();

            var selection = new SelectableValueCollection(valueContainer)
                {
                    value
                };

            // do not change the property immediately, but only to be confirmed by the actual device object itself
            DispatchSetValueCommand(selection);
        }

        /// <summary>
        /// Subclasses forward the one-item collection to whatever command sets the value; the UI
        /// changes only once that change is confirmed.
        /// </summary>
        protected abstract void DispatchSetValueCommand(SelectableValueCollection collection);

        [SuppressMessage("ReSharper", "RedundantTypeArgumentsOfMethod", Justification = "Android class library has wrong nullable information.")]
        protected override void UpdateViewReferences()
        {
            // ErrorLabel is searched inside ErrorBox rather than the whole layout, so it must be a
            // descendant of errorBox.
            ErrorBox = SafeFindViewById<RelativeLayout>(Resource.Id.errorBox);
            ErrorLabel = ErrorBox.FindViewById<TextView>(Resource.Id.errorTextLabel);
            ErrorShadow = SafeFindViewById<ImageView>(Resource.Id.errorShadow);
            BusyIndicator = SafeFindViewById<ProgressBar>(global::Android.Resource.Id.Progress);
            BusyMask = SafeFindViewById<View>(16908334);
            BusyLabel = SafeFindViewById<TextView>(Resource.Id.busy_label);
        }

        #region Private Methods

        /// <summary>
        /// Shows the warning text as a plain alert through Acr.UserDialogs.
        /// </summary>
        private void OnDirectWarningRequested(object sender, MvxValueEventArgs<string> e)
        {
            Acr.UserDialogs.UserDialogs.Instance.Alert(e.Value);
        }

        /// <summary>
        /// Runs from the weak subscription when the dialog closes. It drops the references so
        /// OnPause and the next request do not dismiss it again.
        /// </summary>
        private void OnValueSelectionDialogDismissed(object sender, EventArgs e)
        {
            _valueSelectionDialog = null;
            _valueSelectionDialogDismissSubscription = null;
        }

        #endregion

        protected override void OnPause()
        {
            // Closes any open selection popup when the activity leaves the foreground. A new one
            // appears only on the next request.
            if (_valueSelectionDialog != null)
            {
                _valueSelectionDialog.Dismiss();
                _valueSelectionDialog = null;
            }

            base.OnPause();
        }

        protected override void OnDestroy()
        {
            // Only when the activity is destroyed without finishing is the selection interaction
            // detached, so this instance's handler stops receiving requests.
            if (!IsFinishing)
            {
                SelectValueInteraction = null;
            }
            base.OnDestroy();
        }
    }
}
