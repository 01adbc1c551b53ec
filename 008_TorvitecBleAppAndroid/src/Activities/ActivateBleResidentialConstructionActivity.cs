/*
 * Shows an informational dialog backed by ActivateBleResidentialConstructionInfoViewModel. The
 * activity finds its title, message, image and cancel button, then binds them to the view model.
 * The cancel button runs CancelCommand, and the image is chosen by drawable name from ImageName.
 */
using System;

using Android.App;
using Android.Runtime;
using Android.Widget;

using Torvitec.App.Android.Activities;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.BleApp.Core.ViewModels;

using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Torvitec.BleApp.Android.Activities
{
    /// <summary>
    /// The Dialog variant of the app theme makes this activity appear as a dialog window instead of
    /// a full screen.
    /// </summary>
    [Activity(Theme = "@style/AppTheme.Dialog", Exported = false)]
    [Register("eu.torvitec.ast.telnotra.ActivateBleResidentialConstructionActivity")]
    [MvxActivityPresentation]
    public class ActivateBleResidentialConstructionActivity : BaseDialogActivity<ActivateBleResidentialConstructionInfoViewModel>
    {
        protected override int ContentLayout => Resource.Layout.activate_ble_residential_construction;

        protected Button CancelButton { get; set; }
        protected TextView DialogTitle { get; set; }
        protected TextView DialogMessage { get; set; }
        protected ImageView HintImage { get; set; }

        public ActivateBleResidentialConstructionActivity() { }
        public ActivateBleResidentialConstructionActivity(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        protected override void UpdateViewReferences()
        {
            // These IDs must exist in the activate_ble_residential_construction layout, because
            // CreateBindings binds directly to the views assigned here.
            CancelButton = FindViewById<Button>(Resource.Id.neg_button);
            DialogTitle = FindViewById<TextView>(Resource.Id.dialog_title);
            DialogMessage = FindViewById<TextView>(Resource.Id.dialog_message);
            HintImage = FindViewById<ImageView>(Resource.Id.image);
        }

        protected override void CreateBindings()
        {
            var set = this.CreateBindingSet<ActivateBleResidentialConstructionActivity, ActivateBleResidentialConstructionInfoViewModel>(ViewModel);

            // Without For, MvvmCross binds to the view's default target property, which for a
            // TextView is its Text.
            set.Bind(DialogTitle).To(vm => vm.Title);
            set.Bind(DialogMessage).To(vm => vm.Message);
            set.Bind(CancelButton).For(v => v.BindClick()).To(vm => vm.CancelCommand);
            // BindDrawableName treats ImageName as a drawable resource name, so the image changes
            // whenever ImageName changes.
            set.Bind(HintImage).For(v => v.BindDrawableName()).To(vm => vm.ImageName);

            set.Apply();
        }
    }
}
