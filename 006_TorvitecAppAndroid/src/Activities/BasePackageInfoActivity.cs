/*
 * Abstract activity that shows one package's title and license, with a menu item that opens the
 * project URL. CreateBindings always binds the text view to LicenseText. If the view model has a
 * license URL, the web view loads that URL. Otherwise the web view also gets LicenseText, and
 * IsHtmlLicenseText decides which of the two views is visible. The menu item is bound separately
 * in OnCreateOptionsMenu, because it exists only after the menu is inflated.
 */
using System;
using System.Windows.Input;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using Google.Android.Material.AppBar;
using Torvitec.App.Android.Bindings;
using Torvitec.App.Android.Views;
using Torvitec.App.Core.Binding;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.App.Core.Converters;
using Torvitec.App.Core.ViewModels;
using JetBrains.Annotations;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views;

namespace Torvitec.App.Android.Activities
{
    public abstract class BasePackageInfoActivity : BindingActivity<PackageInfoViewModel>
    {
        protected IMenuItem OpenProjectUrlMenuItem { get; set; }

        protected TextView LicenseTextView { get; set; }
        protected MaterialToolbar Toolbar { get; set; }
        protected BindableWebView WebView { get; set; }

        /// <summary>
        /// Passed to the EmptyStringConverter for the license text view. Subclasses can override it
        /// to give their own placeholder. The default is empty.
        /// </summary>
        [NotNull]
        protected virtual string PlaceholderLicense { [ContractAnnotation("=> notnull")] get; } = string.Empty;

        protected BasePackageInfoActivity()
        {
        }

        protected BasePackageInfoActivity(IntPtr ptr, global::Android.Runtime.JniHandleOwnership ownership)
            : base(ptr, ownership)
        {
        }

        /// <summary>
        /// Inflates the packageinfo menu and binds the item's enabled state to HasProjectUrl. The
        /// result of the base call is ignored, and true is always returned so the menu is shown.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            base.OnCreateOptionsMenu(menu);

            MenuInflater.Inflate(Resource.Menu.packageinfo, menu);
            OpenProjectUrlMenuItem = menu.FindItem(Resource.Id.open_project_url);

            var set = this.CreateBindingSet<BasePackageInfoActivity, PackageInfoViewModel>(ViewModel);

            set.Bind(OpenProjectUrlMenuItem)
                .For(PropertyBindings.MenuItemEnabled)
                .To(vm => vm.HasProjectUrl);

            set.Apply();

            return true;
        }

        /// <summary>
        /// This override does not call the base method, so a MenuItemBindingSet from
        /// BindingActivity never sees item selections here.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            ICommand? command = null;

            if (item.ItemId == Resource.Id.open_project_url)
            {
                command = ViewModel.OpenProjectUrlCommand;
            }
            else if (item.ItemId == global::Android.Resource.Id.Home)
            {
                // The toolbar's up arrow arrives as the platform Home id and simply closes this
                // activity.
                Finish();
                return true;
            }

            // Unknown items leave command null. A command that cannot execute also falls through.
            // Both return false, so normal menu processing continues.
            if (command is not null && command.CanExecute(null))
            {
                command.Execute(null);
                return true;
            }

            return false;
        }

        protected override void UpdateViewReferences()
        {
            LicenseTextView = this.SafeFindViewById<TextView>(global::Android.Resource.Id.Text1);
            Toolbar = this.SafeFindViewById<MaterialToolbar>(Resource.Id.toolbar);
        }

        protected override void CreateBindings()
        {
            // Built before the bindings so it can take PlaceholderLicense, which a subclass may
            // override.
            var emptyStringConverter = new EmptyStringConverter(PlaceholderLicense);

            var bindingSet = this.CreateBindingSet<BasePackageInfoActivity, PackageInfoViewModel>(ViewModel);

            bindingSet.Bind(SupportActionBar).For(t => t.Title).To(vm => vm.Title).OneWay();
            bindingSet.Bind(LicenseTextView)
                .For(v => v.Text)
                .To(vm => vm.LicenseText)
                .WithConversion(emptyStringConverter)
                .OneWay();

            // HasLicenseUrl is read only once, when the bindings are created. If it changes later,
            // the activity does not switch between URL mode and text mode.
            if (ViewModel.HasLicenseUrl)
            {
                bindingSet.Bind(WebView)
                    .For(v => v.RequestUrl)
                    .To(vm => vm.LicenseUrl);
            }
            else
            {
                bindingSet.Bind(WebView)
                    .For(v => v.Text)
                    .To(vm => vm.LicenseText);

                // Not inverts IsHtmlLicenseText. When it is true only the web view is visible, and
                // when it is false only the text view is.
                bindingSet.Bind(LicenseTextView)
                    .For(LicenseTextView.BindVisible())
                    .ByCombining(ValueCombiners.Not, vm => vm.IsHtmlLicenseText);

                bindingSet.Bind(WebView)
                    .For(WebView.BindVisible())
                    .To(vm => vm.IsHtmlLicenseText);
            }

            bindingSet.Apply();
        }
    }
}
