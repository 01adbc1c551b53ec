/*
 * Shows the signed-in user's account screen and wires its views to an AccountViewModel through
 * MvvmCross bindings. The activity looks up its views and stores them in properties, and
 * CreateBindings then uses those properties to push view-model text into the screen and to route
 * taps to view-model commands. Both steps depend on the same properties, so those properties must
 * be assigned before the bindings are built. A toolbar menu adds a logout entry whose selection is
 * passed to the view model's LogoutCommand.
 */
using System;
using System.Windows.Input;

using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Torvitec.App.Android.Activities;
using Torvitec.App.Core.Binding;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.BleApp.Core.ViewModels;

using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Torvitec.BleApp.Android.Activities
{
    /// <summary>
    /// SensorPortrait keeps the screen in portrait but lets it flip upside down with the device,
    /// and Exported = false means other apps cannot start this activity.
    /// </summary>
    [Activity(ScreenOrientation = global::Android.Content.PM.ScreenOrientation.SensorPortrait, Theme = "@style/AppTheme", Exported = false)]
    [Register("eu.torvitec.ast.telnotra.AccountActivity")]
    [MvxActivityPresentation]
    public class AccountActivity : BindingActivity<AccountViewModel>
    {
        protected override int ContentLayout { get { return Resource.Layout.activity_account; } }

        protected TextView Email { get; set; }
        protected View ChangePasswordButton { get; set; }
        protected View ChangeMobileNumberButton { get; set; }
        protected View ChangeEmailButton { get; set; }
        protected View BackupStateCell { get; set; }
        protected View DeleteAccountCell { get; set; }
        protected TextView BackupDateTime { get; set; }
        protected TextView BackupDevice { get; set; }
        protected TextView BackupState { get; set; }
        protected TextView MobileNumber { get; set; }
        protected ImageView BackupIcon { get; set; }
        protected ProgressBar BackupBusyIndicator { get; set; }

        public AccountActivity() { }
        /// <summary>
        /// Android calls this constructor when it wraps an existing Java object, and the handle
        /// ownership is handed straight to the base class.
        /// </summary>
        public AccountActivity(IntPtr ptr, global::Android.Runtime.JniHandleOwnership ownership) : base(ptr, ownership) { }

        /// <summary>
        /// Each ID passed here has to exist in the activity_account layout, otherwise the matching
        /// property will hold no usable view for the bindings below.
        /// </summary>
        protected override void UpdateViewReferences()
        {
            Email = SafeFindViewById<TextView>(Resource.Id.email);

            ChangePasswordButton = SafeFindViewById<View>(Resource.Id.change_password);
            BackupDateTime = SafeFindViewById<TextView>(Resource.Id.backup_date_time);
            BackupDevice = SafeFindViewById<TextView>(Resource.Id.backup_device);
            BackupStateCell = SafeFindViewById<View>(Resource.Id.backup_state_cell);
            DeleteAccountCell = SafeFindViewById<View>(Resource.Id.delete_acc);
            BackupState = SafeFindViewById<TextView>(Resource.Id.backup_state);
            BackupIcon = SafeFindViewById<ImageView>(Resource.Id.backup_icon);
            BackupBusyIndicator = SafeFindViewById<ProgressBar>(Resource.Id.backup_busy);
            MobileNumber = SafeFindViewById<TextView>(Resource.Id.mobile_number);
            ChangeMobileNumberButton = SafeFindViewById<View>(Resource.Id.change_mobile_number);
            ChangeEmailButton = SafeFindViewById<View>(Resource.Id.change_email);
        }

        protected override void CreateBindings()
        {
            // Every binding is collected in this set and only takes effect when Apply runs at the
            // end.
            var set = this.CreateBindingSet<AccountActivity, AccountViewModel>(ViewModel);

            set.Bind(SupportActionBar)
               .For(bar => bar.Title)
               .To(vm => vm.Title);

            set.Bind(Email).For(v => v.Text).To(vm => vm.UserEmail);

            set.Bind(BackupDateTime).For(v => v.Text).To(vm => vm.BackupDateTime);
            set.Bind(BackupDevice).For(v => v.Text).To(vm => vm.BackupDevice);
            set.Bind(BackupState).For(v => v.Text).To(vm => vm.BackupState);
            set.Bind(MobileNumber).For(v => v.Text).To(vm => vm.MobileNumber);

            // BindClick routes taps on these views to the named commands.
            set.Bind(BackupStateCell).For(v => v.BindClick()).To(vm => vm.TriggerBackupCommand);
            set.Bind(DeleteAccountCell).For(v => v.BindClick()).To(vm => vm.DeleteAccountCommand);
            set.Bind(ChangePasswordButton).For(v => v.BindClick()).To(vm => vm.OpenChangePasswordCommand);
            set.Bind(ChangeMobileNumberButton).For(v => v.BindClick()).To(vm => vm.OpenChangeMobileNumberCommand);
            set.Bind(ChangeEmailButton).For(v => v.BindClick()).To(vm => vm.OpenChangeEmailCommand);

            // The icon and the spinner read the same flag with opposite sense, so only one of them
            // shows. For example, BackupIsBusy = true hides the icon and shows the progress bar.
            set.Bind(BackupIcon).For(v => v.BindVisible()).ByCombining(ValueCombiners.Not, vm => vm.BackupIsBusy);
            set.Bind(BackupBusyIndicator).For(v => v.BindVisible()).To(vm => vm.BackupIsBusy);

            set.Apply();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.menu_account, menu);
            return true;
        }

        /// <summary>
        /// A selection is consumed only when it maps to a command that can currently execute.
        /// Unknown items, or LogoutCommand returning false from CanExecute, both return false.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            ICommand cmd = null;

            switch (item.ItemId)
            {
                case Resource.Id.logout: cmd = ViewModel.LogoutCommand; break;
            }

            if (cmd?.CanExecute(null) == true)
            {
                cmd.Execute(null);
                return true;
            }

            return false;
        }
    }
}
