/*
 * Lets the user pick a time of day for a clock menu setting and shows the menu number, bound to
 * ClockMenuViewModel. UpdateViewReferences looks up the views in the ActivityClock layout, and
 * CreateBindings wires those views to the view model's properties and commands. When the view
 * model raises its choose-time interaction, the activity shows a 24-hour time picker seeded from
 * DateValue. The picked time is written back to DateValue on the same day. Dispose drops the
 * interaction subscription and stops leak tracking before the base disposal runs.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using Torvitec.App.Android.Activities;
using Torvitec.App.Android.Bindings;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.App.Core.Extensions.MvvmCross;
using Torvitec.BlueControl.Core.Converters;
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels;
using Torvitec.Core.Diagnostics;
using MvvmCross;
using MvvmCross.Binding.Bindings.SourceSteps;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;
using System;

namespace Torvitec.BlueControl.Android.Activities
{
    [Activity(Theme = "@style/AppTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    [Register("com.example.customers.torvitec.bluecontrol.ClockMenuActivity")]
    [MvxActivityPresentation]
    public class ClockMenuActivity : BindingActivity<ClockMenuViewModel>
    {
        private View DisplayLeft { get; set; }

        private View DisplayRight { get; set; }

        private TextView DisplayValueLeft { get; set; }

        private TextView HeaderText { get; set; }

        private Button ContinueButton { get; set; }

        private TextView DateInput { get; set; }

        public ClockMenuActivity()
        {
            // Registers this instance with leak detection, and Dispose stops tracking it.
            LeakDetection.Default.Track(this);
        }

        public ClockMenuActivity(System.IntPtr ptr, JniHandleOwnership ownership) : base(ptr, ownership)
        {
            // nothing to do
        }

        #region Interactions
        private MvvmCross.ViewModels.IMvxInteraction _chooseTimeInteraction;
        public MvvmCross.ViewModels.IMvxInteraction ChooseTimeInteraction
        {
            get { return _chooseTimeInteraction; }
            // Passing the field by ref lets InteractionBinding.Update replace it and attach
            // OnChooseTimeRequested to the new interaction; UnsubscribeInteractions relies on
            // assigning null through this setter.
            set { InteractionBinding.Update(ref _chooseTimeInteraction, value, OnChooseTimeRequested); }
        }
        #endregion

        protected override int ContentLayout => Resource.Layout.ActivityClock;

        protected override void UpdateViewReferences()
        {
            base.UpdateViewReferences();

            // left part
            DisplayLeft = SafeFindViewById<View>(Resource.Id.leftPart);

            // right part
            DisplayRight = SafeFindViewById<View>(Resource.Id.rightPart);

            // header
            HeaderText = SafeFindViewById<TextView>(Resource.Id.headerText);

            // The value text view is searched only inside the left part, so the valueTextView id
            // is resolved within that subtree rather than across the whole layout.
            DisplayValueLeft = DisplayLeft.FindViewById<TextView>(Resource.Id.valueTextView);
            DateInput = SafeFindViewById<TextView>(Resource.Id.incDateEditText);
            ContinueButton = SafeFindViewById<Button>(Resource.Id.incContinue);
        }

        protected override void CreateBindings()
        {
            base.CreateBindings();

            // info button menu item
            if (ViewModel.HasInfo)
            {
                var menuItemBindingSet = CreateMenuItemBindingSet(Resource.Menu.menu_more);

                menuItemBindingSet.Bind(Resource.Id.info, ViewModel.ShowInfoCommand);
            }

            var set = this.CreateBindingSet<ClockMenuActivity, ClockMenuViewModel>(ViewModel);

            set.Bind(SupportActionBar).For("Title").To(v => v.Title);
            // One-way, so the field shows CurrentValueLabel but never writes text back; taps go to
            // ChooseTimeCommand instead.
            set.Bind(DateInput).To(e => e.CurrentValueLabel).OneWay();
            set.Bind(DateInput).For(v => v.BindClick()).To(vm => vm.ChooseTimeCommand);
            set.Bind(ContinueButton).To(v => v.OpenNextViewCommand);
            // FirstMenuNumber is turned into display text by MenuNumberToStringConverter, with no
            // converter parameter.
            set.Bind(DisplayValueLeft).To(vm => vm.HeaderViewModel.FirstMenuNumber).WithConversion(new MenuNumberToStringConverter(), null);
            // The right part is visible only while the header reports a combined menu.
            set.Bind(DisplayRight).For(v => v.BindVisible()).To(vm => vm.HeaderViewModel.IsCombinedMenu);

            // Set once rather than bound, so the header does not follow later changes to the
            // string.
            HeaderText.Text = Core.Localization.Strings.Time;

            //interactions
            set.Bind(this).For(t => t.ChooseTimeInteraction).To(vm => vm.ChooseTimeInteraction).OneWay();

            // None of the bindings declared on the set take effect until Apply runs.
            set.Apply();
        }

        protected override void Dispose(bool disposing)
        {
            // Clearing the interaction first means the view model can no longer open a picker on
            // this activity once it is being disposed.
            UnsubscribeInteractions();
            LeakDetection.Default.StopTracking(this);

            base.Dispose(disposing);
        }

        private void UnsubscribeInteractions()
        {
            ChooseTimeInteraction = null;
        }

        #region interaction handling
        private void OnChooseTimeRequested(object sender, EventArgs e)
        {
            PickTime();
        }

        void PickTime()
        {
            var time = ViewModel.DateValue;

            // The true argument selects the 24-hour view, and the dialog starts at the hour and
            // minute of the current DateValue.
            new TimePickerDialog(this, OnTimeSelected, time.Hour, time.Minute, true).Show();
        }

        void OnTimeSelected(object sender, TimePickerDialog.TimeSetEventArgs e)
        {
            // If DateValue is some day at 08:15:30 and the user picks 17:40, the result is that
            // same day at 17:40:00, because Date resets the time to midnight before the new time
            // is added.
            var newTime = new TimeOnly(e.HourOfDay, e.Minute);
            var date = ViewModel.DateValue.Date;
            ViewModel.DateValue = date + newTime.ToTimeSpan();
        }
        #endregion
    }
}
