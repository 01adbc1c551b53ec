/*
 * Shows a screen where the user picks a date for a menu entry. The header's two menu numbers, the
 * header title, the date label and the continue button are bound to the view model, using the
 * views found in UpdateViewReferences. When the view model raises its choose-date interaction, a
 * date picker dialog opens. The picked day is written back to the view model's DateValue at
 * midnight. The interaction is held in a field set through binding and cleared again on dispose.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.Runtime;
using Android.Widget;
using AndroidX.Fragment.App;
using Torvitec.App.Android.Activities;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.App.Core.Extensions.MvvmCross;
using Torvitec.BlueControl.Android.Fragments;
using Torvitec.BlueControl.Core.Calendar;
using Torvitec.BlueControl.Core.Converters;
using Torvitec.BlueControl.Core.Extensions.System;
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels;
using Torvitec.Core.Diagnostics;
using Torvitec.Core.Threading.Tasks;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;
using Views = Android.Views;

namespace Torvitec.BlueControl.Android.Activities
{
    [MvxActivityPresentation, Activity(Theme = "@style/AppTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    [Register("eu.obratix.customers.torvitec.bluecontrol.CombinedDateMenuActivity")]
    public class CombinedDateMenuActivity : BindingActivity<CombinedDateMenuViewModel>
    {
        protected override int ContentLayout => Resource.Layout.activity_combined_date_menu;

        /// <summary>
        /// Registers the activity with leak tracking; Dispose calls StopTracking to end it.
        /// </summary>
        public CombinedDateMenuActivity()
        {
            LeakDetection.Default.Track(this);
        }

        /// <summary>
        /// Used when the runtime wraps an existing Java instance; it does not register with leak
        /// tracking, but Dispose still calls StopTracking.
        /// </summary>
        public CombinedDateMenuActivity(IntPtr ptr, JniHandleOwnership ownership) : base(ptr, ownership)
        {
        }

        protected override void UpdateViewReferences()
        {
            DisplayLeft = SafeFindViewById<global::Android.Views.View>(Resource.Id.displayLeft);
            DisplayRight = SafeFindViewById<global::Android.Views.View>(Resource.Id.displayRight);
            // Both side displays contain a child with the same id, so the text view is looked up
            // inside each parent rather than on the whole activity.
            DisplayValueLeft = DisplayLeft.FindViewById<TextView>(Resource.Id.displayValueTextView);
            DisplayValueRight = DisplayRight.FindViewById<TextView>(Resource.Id.displayValueTextView);
            HeaderText = SafeFindViewById<TextView>(Resource.Id.headerText);
            DateInput = SafeFindViewById<TextView>(Resource.Id.dateInput);
            ContinueButton = SafeFindViewById<Button>(Resource.Id.continueButton);
        }

        // ReSharper disable once AccessToDisposedClosure
        protected override void CreateBindings()
        {
            base.CreateBindings();

            // The info menu button is only created and bound when the view model reports that it
            // has info.
            if (this.ViewModel.HasInfo)
            {
                var infoBarButtonSet = this.CreateMenuItemBindingSet(Resource.Menu.menu_info_button);
                infoBarButtonSet.Bind(Resource.Id.show_info, ViewModel.ShowInfoCommand);
            }

            var set = this.CreateBindingSet<CombinedDateMenuActivity, CombinedDateMenuViewModel>(ViewModel);

            set.Bind(SupportActionBar).For(sab => sab.Title).To(v => v.Title);
            set.Bind(DisplayValueLeft).To(vm => vm.HeaderViewModel.FirstMenuNumber).WithConversion(new MenuNumberToStringConverter());
            set.Bind(DisplayValueRight).To(vm => vm.HeaderViewModel.SecondMenuNumber).WithConversion(new MenuNumberToStringConverter());
            set.Bind(HeaderText).To(vm => vm.HeaderViewModel.Title);

            // OneWay because the label only displays the value; the date is changed through the
            // picker and DateValue.
            set.Bind(DateInput).To(vm => vm.CurrentValueLabel).OneWay();
            set.Bind(DateInput).For(v => v.BindClick()).To(vm => vm.ChooseDateCommand);
            set.Bind(ContinueButton).To(vm => vm.OpenNextViewCommand);
            // Binding to this activity goes through the ChooseDateInteraction setter, which
            // connects OnChooseDateRequested to the view model's interaction.
            set.Bind(this).For(t => t.ChooseDateInteraction).To(vm => vm.ChooseDateInteraction).OneWay();

            set.Apply();
        }

        protected override void Dispose(bool disposing)
        {
            // Sets the bound interaction to null through its setter before base disposal runs.
            UnsubscribeInteractions();

            LeakDetection.Default.StopTracking(this);

            base.Dispose(disposing);
        }

        private void UnsubscribeInteractions() => ChooseDateInteraction = null;

        public IMvxInteraction ChooseDateInteraction
        {
            get => _chooseDateInteraction;
            // Hands the field by reference, the new value and the handler to
            // InteractionBinding.Update.
            set => InteractionBinding.Update(ref _chooseDateInteraction, value, OnChooseDateRequested);
        }

        /// <summary>
        /// An event handler cannot await the task, so it is started and handed to
        /// InterceptFailures.
        /// </summary>
        private void OnChooseDateRequested(object sender, EventArgs e) => PickDate().InterceptFailures();

        private async Task PickDate()
        {
            var currentDateTimeOffset = ViewModel.DateValue;
            // The dialog starts on the date part of the current value.
            var dialog = new DatePickerDialogFragment(currentDateTimeOffset.GetDate());
            dialog.Show(SupportFragmentManager, "picker");

            try
            {
                // ConfigureAwait(false) lets the code after this await run off the UI thread, and
                // that code includes the DateValue assignment.
                var date = await dialog.Completion.ConfigureAwait(false);
                // The time is set to TimeOnly.MinValue, so any picked day is stored at 00:00:00.
                ViewModel.DateValue = new DateTimeOffset(date.At(TimeOnly.MinValue));
            }
            catch (TaskCanceledException)
            {
            }
        }

        private global::Android.Views.View DisplayLeft { get; set; }
        private global::Android.Views.View DisplayRight { get; set; }
        private TextView DisplayValueLeft { get; set; }
        private TextView DisplayValueRight { get; set; }
        private TextView HeaderText { get; set; }
        private Button ContinueButton { get; set; }
        private TextView DateInput { get; set; }
        private IMvxInteraction _chooseDateInteraction;
    }
}
