/*
 * Start-up activity for choosing a role: it binds a header, a caption and two buttons to a
 * SelectRoleViewModel, and passes each intent it receives to a template importer. The launch
 * intent arrives in OnCreate and any later intent delivered to the running instance arrives in
 * OnNewIntent. Both go through the same handler, so an import can be triggered at start or while
 * the screen is open. The options menu is inflated from a resource, and its items are mapped to
 * view-model commands.
 */
using System;
using System.Windows.Input;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Widget;
using Torvitec.App.Android.Activities;
using Torvitec.BlueControl.Android.Extensions;
using Torvitec.BlueControl.Android.TemplateImport;
using Torvitec.BlueControl.Core.Authorization.ViewModels;
using Torvitec.App.Core.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Torvitec.BlueControl.Android.Activities
{
    [Activity(MainLauncher = true, Theme = "@style/SplashTheme")]
    [Register("com.example.bluecontrol.SelectRoleActivity")]
    [MvxActivityPresentation]
    public class SelectRoleActivity : BindingActivity<SelectRoleViewModel>
    {
        protected override int ContentLayout => 2131493045;
        private TextView HeaderTitle { get; set; }
        private TextView Caption { get; set; }
        private Button OperatorButton { get; set; }
        private Button ServiceButton { get; set; }
        private TextView Version { get; set; }
        
        public SelectRoleActivity()
        {
        }

        /// <summary>
        /// Constructor the Android runtime uses when it wraps an existing Java peer; it only passes
        /// the handle and ownership to the base.
        /// </summary>
        public SelectRoleActivity(IntPtr ptr, global::Android.Runtime.JniHandleOwnership ownership)
            : base(ptr, ownership)
        {
        }

        protected override void OnCreate(global::Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);

            HandleIncomingIntent(Intent);
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);

            HandleIncomingIntent(intent);
        }

        private void HandleIncomingIntent(Intent intent)
        {
           // A new importer is made for every intent and given this activity's ContentResolver;
           // what happens to an intent that holds no template is decided inside ImportTemplate.
           var importer = new AndroidTemplateImportHandler(ContentResolver); 
           importer.ImportTemplate(intent);
        }

        protected override void SetupActionBar()
        {
            base.SetupActionBar();
            // Turns off the up arrow that the base setup may show, because there is no parent
            // screen above the launcher.
            this.SupportActionBar.SetDisplayHomeAsUpEnabled(false);
        }

        protected override void UpdateViewReferences()
        {
            base.UpdateViewReferences();

            HeaderTitle = SafeFindViewById<TextView>(2131296505);
            Caption = SafeFindViewById<TextView>(2131296502);
            OperatorButton = SafeFindViewById<Button>(2131296336);
            ServiceButton = SafeFindViewById<Button>(2131296337);
        }

        protected override void CreateBindings()
        {
            base.CreateBindings();

            SupportActionBar.SetUpCompanyBrandTitle();

            // Buttons are bound without For, so MvvmCross binds them by default to their click,
            // and a tap runs the command. Nothing takes effect until Apply.
            var bindingSet = this.CreateBindingSet<SelectRoleActivity, SelectRoleViewModel>(ViewModel);
            bindingSet.Bind(HeaderTitle)
                .To(vm => vm.HeaderTitle);
            
            bindingSet.Bind(Caption)
                .To(vm => vm.Caption);
            
            bindingSet.Bind(OperatorButton)
                .To(vm => vm.ProceedAsOperatorCommand);
            
            bindingSet.Bind(ServiceButton)
                .To(vm => vm.ProceedAsServiceEngineerCommand);

            bindingSet.Apply();
        }

        public override bool OnCreateOptionsMenu(global::Android.Views.IMenu menu)
        {
            MenuInflater.Inflate(2131558407, menu);
            return true;
        }

        public override bool OnOptionsItemSelected(global::Android.Views.IMenuItem item)
        {
            // An item ID not listed below leaves this null.
            ICommand selectedCommand = null;

            switch (item.ItemId)
            {
                case 2131296527:
                    selectedCommand = ViewModel.NavigateToImprintCommand;
                    break;

                case 2131296548:
                    selectedCommand = ViewModel.NavigateToLicenseInfoCommand;
                    break;
            }

            // Returns false both for unmapped items (null makes the comparison null, not true) and
            // for commands whose CanExecute is false, so the item counts as unhandled.
            if (selectedCommand?.CanExecute(null) != true)
            {
                return false;
            }

            selectedCommand.Execute(null);
            return true;
        }
        
    }
}
