/*
 * Shows a dialog with the detailed information and warning text of an item, with an OK button that
 * runs the view model's cancel command. The dialog window's size depends on the screen orientation
 * when it is created, and views are looked up before the one-way bindings are applied.
 */
using Acr.UserDialogs;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Torvitec.App.Android.Activities;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.BlueControl.Core.ServiceAndMaintenance;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Torvitec.BlueControl.Android.Activities
{
  [Activity(Theme = "@style/AppTheme.DialogPadded")]
  [Register("eu.example.customers.torvitec.bluecontrol.DetailedInformationActivity")]
  [MvxActivityPresentation]
    public class DetailedInformationActivity : BaseDialogActivity<DetailedInformationViewModel>
    {
        private Button OkButton { get; set; }
        private TextView DialogTitle { get; set; }
        private TextView Warning { get; set; }
        private TextView Information { get; set; }

        protected override int ContentLayout => Resource.Layout.dialog_detailedinformation;


        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // In landscape the dialog fills the whole screen so the text has more height, while in
            // portrait it spans the width and only grows as tall as its content.
            if (Resources.Configuration.Orientation == global::Android.Content.Res.Orientation.Landscape)
            {
                Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            }
            else
            {
                Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            }
        }

        protected override void UpdateViewReferences()
        {
            // The base lookup runs first so the views it resolves are set before this class adds
            // its own.
            base.UpdateViewReferences();

            OkButton = SafeFindViewById<Button>(Resource.Id.OkButton);
            DialogTitle = SafeFindViewById<TextView>(Resource.Id.DialogTitle);
            Warning = SafeFindViewById<TextView>(Resource.Id.Warning);
            Information = SafeFindViewById<TextView>(Resource.Id.Information);
        }

        protected override void CreateBindings()
        {
            base.CreateBindings();

            var set = this.CreateBindingSet<DetailedInformationActivity, DetailedInformationViewModel>(ViewModel);

            // The OK button has no confirm action and simply runs the cancel command to close the
            // dialog.
            set.Bind(OkButton).To(vm => vm.CancelCommand).OneWay();
            // The warning and its sub-warning come from the view model as one combined text.
            set.Bind(Warning).To(vm => vm.WarningAndSubwarning).OneWay();
            set.Bind(Information).To(vm => vm.DetailedInformation).OneWay();

            set.Apply();
        }
    }
}
