/*
 * Shows a dialog-themed screen for editing a DopNumber held by DopViewModel. UpdateViewReferences
 * looks up the layout's views, and CreateBindings wires them to the view model: title and detail
 * once, the number both ways, error state and button enablement one way, and the buttons to
 * commands. Because the bindings and the TextChanged subscription use the view fields, those views
 * must be looked up first. The TextChanged handler keeps the last seen value and moves the cursor
 * to the end when a hyphen first appears. Dispose removes that handler again.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Widget;
using AndroidX.AppCompat.App;
using Torvitec.App.Android.Activities;
using Torvitec.App.Android.Extensions;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.BlueControl.Android.Extensions;
using Torvitec.BlueControl.Core.DoP;
using Google.Android.Material.TextField;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Android.Text;

namespace Torvitec.BlueControl.Android.Activities
{
    [MvxActivityPresentation]
    [Activity(Theme = "@style/AppTheme.Dialog")]
    [Register("eu.obratix.customers.torvitec.bluecontrol.DopActivity")]
    public class DopActivity : BaseDialogActivity<DopViewModel>
    {
        /// <summary>
        /// Last DopNumber value seen by the text handler; it stays null until the first change, so
        /// the first change never moves the cursor.
        /// </summary>
        private string _previousText;

        private Button CancelButton { get; set; }
        private Button SaveButton { get; set; }
        private Button CopyDopButton { get; set; }
        private TextInputLayout DopEditTextLayout { get; set; }
        private TextInputEditText DopEditText { get; set; }
        private TextView ErrorText { get; set; }

        private TextView TitleText { get; set; }
        private TextView DetailText { get; set; }

        protected override int ContentLayout => Resource.Layout.activity_dop;

        protected override void UpdateViewReferences()
        {
            base.UpdateViewReferences();

            CancelButton   = SafeFindViewById<Button>(Resource.Id.cancelButton);
            SaveButton     = SafeFindViewById<Button>(Resource.Id.saveButton);
            CopyDopButton  = SafeFindViewById<Button>(Resource.Id.copyDopButton);
            DopEditText    = SafeFindViewById<TextInputEditText>(Resource.Id.dopEditText);
            DopEditTextLayout = SafeFindViewById<TextInputLayout>(Resource.Id.dopEditTextLayout);
            ErrorText      = SafeFindViewById<TextView>(Resource.Id.errorTextView);

            TitleText      = SafeFindViewById<TextView>(Resource.Id.titleTextView);
            DetailText     = SafeFindViewById<TextView>(Resource.Id.detailTextView);
        }


        protected override void CreateBindings()
        {
            base.CreateBindings();

            // None of the bindings below take effect until Apply is called on this set.
            var set = this.CreateBindingSet<DopActivity, DopViewModel>(ViewModel);

            // Header
            set.Bind(TitleText).To(vm => vm.Title).OneTime();
            set.Bind(DetailText).To(vm => vm.DetailText).OneTime();

            // Content
            set.Bind(DopEditText).To(vm => vm.DopNumber).TwoWay();
            // HasError drives both the layout's built-in error state and, further down, the
            // visibility of the separate ErrorText view.
            set.Bind(DopEditTextLayout).For(i => i.ErrorEnabled).To(vm => vm.HasError).OneWay();
            set.Bind(DopEditTextLayout).For(i => i.CounterMaxLength).To(vm => vm.DopNumberMaxLength).OneWay();
            set.Bind(ErrorText).To(vm => vm.ErrorMessage).OneWay();
            set.Bind(ErrorText).For(e => e.BindVisible()).To(vm => vm.HasError).OneWay();
        
            // Footer
            set.Bind(CancelButton).To(vm => vm.CancelCommand);
            set.Bind(SaveButton).To(vm => vm.SaveCommand);
            // Enablement follows CanSave on its own, apart from the command binding above.
            set.Bind(SaveButton).For(b => b.Enabled).To(vm => vm.CanSave).OneWay();
            set.Bind(CopyDopButton).For(b => b.Enabled).To(vm => vm.CanCopy).OneWay();
            set.Bind(CopyDopButton).To(vm => vm.CopyDopNumberCommand);

            set.Apply();

            // Subscribed only after Apply, and the handler reads ViewModel.DopNumber instead of
            // the event text.
            DopEditText.TextChanged += DopEditTextOnTextChanged;
        }

        #region naked Dopnumbers

        private void DopEditTextOnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Acts only when the value gains its first hyphen: previous "123" and now "123-" sets
            // the cursor to 4. Previous null, or a hyphen already present before, leaves the
            // cursor where it is.
            if (_previousText != null && !_previousText.Contains("-") && ViewModel.DopNumber.Contains("-"))
            {
                // Move Curser after hypen
                DopEditText.SetSelection(ViewModel.DopNumber.Length);
            }

            // Saved after the check, so the next change is compared against this value.
            _previousText = ViewModel.DopNumber;
        }

        #endregion
        
        #region Lifecycle

        /// <summary>
        /// Base disposal runs first; the handler is detached only if the edit text was found.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (DopEditText != null)
            {
                DopEditText.TextChanged -= DopEditTextOnTextChanged;
            }
        }

        #endregion
    }    
}
