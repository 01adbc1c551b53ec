/*
 * Presents an alert view model as a dialog-themed activity built from the activity_alert layout.
 * UpdateViewReferences fills the three view properties, and CreateBindings then ties them to the
 * view model, so the bindings rely on those properties already being set. The OK button is bound
 * to the view model's CancelCommand; there is no separate confirm command.
 */
using Android.App;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Torvitec.App.Android.Activities;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.BlueControl.Android.Binding.BindingContext;
using Torvitec.BlueControl.Core.Views.Alert;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Torvitec.BlueControl.Android.Activities
{
    [Activity(Theme = "@style/AppTheme.Dialog")]
    [Register("eu.obratix.customers.torvitec.bluecontrol.AlertActivity")]
    [MvxActivityPresentation]
    public class AlertActivity : BaseDialogActivity<AlertViewModel>
    {
        private Button OkButton { get; set; }

        private TextView DialogTitle { get; set; }

        private TextView MessageText { get; set; }

        protected override int ContentLayout => Resource.Layout.activity_alert;

        protected override void UpdateViewReferences()
        {
            base.UpdateViewReferences();

            OkButton = SafeFindViewById<Button>(Resource.Id.activity_alert_ok_button);
            DialogTitle = SafeFindViewById<TextView>(Resource.Id.activity_alert_title_text_view);
            MessageText = SafeFindViewById<TextView>(Resource.Id.activity_alert_message_text_view);
        }

        protected override void CreateBindings()
        {
            base.CreateBindings();

            // Each binding is one-way, so the title and message follow the view model and nothing
            // is written back from the views.
            this.CreateBindingSet<AlertActivity, AlertViewModel>()
                .Bind(OkButton)
                    .To(vm => vm.CancelCommand)
                    .OneWay()
                .Bind(DialogTitle)
                    .To(vm => vm.DialogTitle)
                    .OneWay()
                .Bind(MessageText)
                    .To(vm => vm.Message)
                    .OneWay()
                .Apply();
        }
    }
}
