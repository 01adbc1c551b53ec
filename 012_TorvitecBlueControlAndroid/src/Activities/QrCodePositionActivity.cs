/*
 * Shows a dialog with an illustration and a description of where a QR code sits, and closes
 * through the view model's cancel command. UpdateViewReferences looks up the three views and
 * stores them in properties. CreateBindings then binds those properties, so it relies on the
 * lookup having run first.
 */
using Android.App;
using Android.Runtime;
using Android.Widget;
using Torvitec.App.Android.Activities;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.BlueControl.Android.Converters;
using Torvitec.BlueControl.Core.DataCodes.Scanning;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;
using MvvmCross.Binding.BindingContext;

namespace Torvitec.BlueControl.Android.Activities
{
    [Activity(Theme = "@style/AppTheme.Dialog")]
    [Register("com.example.customers.torvitec.bluecontrol.QrCodePositionActivity")]
    [MvxActivityPresentation]
    public class QrCodePositionActivity : BaseDialogActivity<QrCodePositionViewModel>
    {
        private Button OkButton { get; set; }
        private TextView Description { get; set; }
        private ImageView Illustration { get; set; }

        protected override int ContentLayout => Resource.Layout.QrCodePositionView;

        protected override void UpdateViewReferences()
        {
            base.UpdateViewReferences();

            Illustration = SafeFindViewById<ImageView>(Resource.Id.qrCodePosition_ImageView_illustration);
            Description = SafeFindViewById<TextView>(Resource.Id.qrCodePosition_TextView_description);
            OkButton = SafeFindViewById<Button>(Resource.Id.qrCodePosition_Button_okButton);
        }

        protected override void CreateBindings()
        {
            base.CreateBindings();

            var set = this.CreateBindingSet<QrCodePositionActivity, QrCodePositionViewModel>(ViewModel);

            // The QrCodePositionType value goes through QrCodePositionTypeToImageConverter to get
            // a drawable resource id, and BindDrawableId loads the image for that id. OneWay means
            // changes flow only from the view model to the image.
            set.Bind(Illustration)
                .For(v => v.BindDrawableId())
                .To(vm => vm.QrCodePositionType)
                .WithConversion<QrCodePositionTypeToImageConverter>()
                .OneWay();

            set.Bind(Description)
                .To(vm => vm.Description)
                .OneWay();

            // The OK button triggers CancelCommand, so confirming the dialog runs the same command
            // as cancelling it.
            set.Bind(OkButton)
                .For(p => p.BindClick())
                .To(vm => vm.CancelCommand)
                .OneWay();

            // None of the bindings declared above take effect until Apply is called.
            set.Apply();
        }
    }
}
