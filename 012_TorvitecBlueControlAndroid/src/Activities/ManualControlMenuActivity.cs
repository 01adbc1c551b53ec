/*
 * An Android screen for a manual control menu view model, built on MvvmCross bindings.
 * UpdateViewReferences looks up the layout's views and stores them in properties, and
 * CreateBindings then wires those properties one-way to the view model, so the lookups must run
 * first or the bindings target nulls. The view model drives all text and visibility. The screen
 * only dispatches the view model's info and abort commands. Instances created through the default
 * constructor are registered with a leak tracker, and Dispose unregisters them.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Torvitec.App.Android.Activities;
using Torvitec.App.Android.Bindings;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.BlueControl.Android.Extensions;
using Torvitec.BlueControl.Core.Converters;
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels;
using Torvitec.Core.Diagnostics;
using Torvitec.Core.Input;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Torvitec.BlueControl.Android.Activities
{
    /// <summary>
    /// Rotation and screen-size changes are handled in place rather than by recreating the
    /// activity, so the views and bindings persist across rotation.
    /// </summary>
    [Activity(
        Theme = "@style/AppTheme",
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize
    )]
    [Register("eu.obratix.customers.torvitec.bluecontrol.ManualControlMenuActivity")]
    [MvxActivityPresentation]
    public class ManualControlMenuActivity : BindingActivity<IManualControlMenu>
    {
        #region Overrides of BindingActivity

        /// <summary>
        /// Layout resource id handed to the base activity; the view ids looked up below must exist
        /// in it.
        /// </summary>
        protected override int ContentLayout => Resource.Layout.activity_manual_control_menu;

        #endregion

        #region View references

        // X-Gate
        private View DisplayLeft { get; set; }
        private View DisplayRight { get; set; }

        // Header input fields
        private TextView DisplayValueLeft { get; set; }
        private TextView DisplayValueRight { get; set; }
        private TextView HeaderText { get; set; }
        private TextView HeaderCaption { get; set; }

        // Waiting indicator
        private TextView WaitingLabel { get; set; }

        // Arrow Constants
        private View InstructionView { get; set; }
        private TextView InstructionText { get; set; }
        private ProgressBar ProgressIndicator { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Registers the instance with the leak tracker; Dispose removes it again.
        /// </summary>
        public ManualControlMenuActivity() => LeakDetection.Default.Track(this);

        /// <summary>
        /// Runtime constructor that wraps an existing Java instance; it adds no leak tracking of
        /// its own.
        /// </summary>
        public ManualControlMenuActivity(IntPtr ptr, JniHandleOwnership ownership) : base(ptr, ownership)
        {
        }

        #endregion

        #region Overrides of BindingActivity

        /// <summary>
        /// Fills the view properties used by CreateBindings.
        /// </summary>
        protected override void UpdateViewReferences()
        {
            //X-Gate arrows
            DisplayLeft = SafeFindViewById<View>(Resource.Id.display_left);
            DisplayRight = SafeFindViewById<View>(Resource.Id.display_right);

            //Digital Input
            DisplayValueLeft = DisplayLeft.FindViewById<TextView>(Resource.Id.header_input_value);
            DisplayValueRight = DisplayRight.FindViewById<TextView>(Resource.Id.header_input_value);
            HeaderText = SafeFindViewById<TextView>(Resource.Id.header_text);
            HeaderCaption = SafeFindViewById<TextView>(Resource.Id.header_caption);

            //Waiting indicator
            WaitingLabel = SafeFindViewById<TextView>(Resource.Id.waiting_now_text);

            //Arrow Constants
            InstructionView = SafeFindViewById<View>(Resource.Id.instruction_view);
            InstructionText = SafeFindViewById<TextView>(Resource.Id.instruction_text);
            // The progress bar sits inside the right display, so it can only appear while that
            // container is visible, whatever IsBusy says.
            ProgressIndicator = DisplayRight.FindViewById<ProgressBar>(Resource.Id.progress_indicator);
        }

        protected override void CreateBindings()
        {
            // Base bindings are created before this screen's own set.
            base.CreateBindings();

            // Shows a close indicator in place of the usual up arrow.
            this.SupportActionBar.SetUpAsCloseIndicator();

            // Checked once while the bindings are built, so a later change to HasInfo neither adds
            // nor removes the info button.
            if (ViewModel.HasInfo)
            {
                var infoButtonBindings = CreateMenuItemBindingSet(Resource.Menu.menu_info_button);

                infoButtonBindings.Bind(Resource.Id.action_info, ViewModel.ShowInfoCommand);
            }

            // Bindings collected here only take effect when Apply is called at the end.
            var bindings = this.CreateBindingSet(ViewModel);

            /*------------------------------------
                                      ACTIONBAR
            ------------------------------------*/
            bindings.Bind(SupportActionBar)
              .For(sab => sab.Title)
              .To(v => v.Title)
              .OneWay();

            /*------------------------------------
                                       DIGITAL VALUES
            ------------------------------------*/
            bindings.Bind(DisplayValueLeft)
              .To(vm => vm.HeaderViewModel.FirstMenuNumber)
              .WithConversion(new MenuNumberToStringConverter())
              .OneWay();

            // The right value stays bound even when its container is hidden for non-combined
            // menus.
            bindings.Bind(DisplayValueRight)
              .To(vm => vm.HeaderViewModel.SecondMenuNumber)
              .WithConversion(new MenuNumberToStringConverter())
              .OneWay();

            bindings.Bind(HeaderText)
              .To(vm => vm.HeaderViewModel.Title)
              .OneWay();

            bindings.Bind(HeaderCaption)
              .To(vm => vm.Name)
              .OneWay();

            /*------------------------------------
                                          ARROW X-GATE
            ------------------------------------*/
            bindings.Bind(DisplayRight)
              .For(v => v.BindVisible())
              .To(vm => vm.HeaderViewModel.IsCombinedMenu)
              .OneWay();

            /*------------------------------------
                                     ARROW CONSTANTS
            ------------------------------------*/
            bindings.Bind(InstructionView)
              .For(v => v.BindVisible())
              .To(vm => vm.HasInstructions)
              .OneWay();

            // Text only; the container's visibility is bound separately to HasInstructions.
            bindings.Bind(InstructionText)
              .To(vm => vm.Instructions)
              .OneWay();

            /*------------------------------------
                                      WAITING INDICATOR
            ------------------------------------*/
            bindings.Bind(ProgressIndicator)
              .For(v => v.BindVisible())
              .To(vm => vm.IsBusy)
              .OneWay();

            bindings.Bind(WaitingLabel)
              .To(vm => vm.WaitingText)
              .OneWay();

            // Activates every binding declared above in one step.
            bindings.Apply();
        }

        #endregion

        #region Back Navigation

        /// <summary>
        /// The base back handling is not called, so pressing back does not finish the activity
        /// directly; the abort command, dispatched with a null parameter, decides what happens
        /// next.
        /// </summary>
        public override void OnBackPressed() => Commands.Dispatch(ViewModel.AbortCommand, null);

        #endregion

        #region Activity Lifecycle

        protected override void Dispose(bool disposing)
        {
            // Unregisters from the leak tracker before the base class releases the Java peer.
            LeakDetection.Default.StopTracking(this);

            base.Dispose(disposing);
        }

        #endregion
    }
}
