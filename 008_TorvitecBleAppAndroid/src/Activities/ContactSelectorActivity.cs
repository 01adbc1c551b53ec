/*
 * Shows the device's address-book contacts as a searchable list bound to ContactSelectorViewModel.
 * View references are resolved first; then bindings tie the action bar title, list items, item
 * clicks and error text to the view model, and each search box change is written to SearchQuery.
 * Contacts are loaded only while CanUseAddressBook is true. OnCreate either starts a load or
 * starts a permission check and then watches CanUseAddressBook, so a later grant starts the load.
 * OnResume tries again each time the activity comes back to the foreground.
 */
using Android.Runtime;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using SearchView = AndroidX.AppCompat.Widget.SearchView;
using Torvitec.App.Android.Activities;
using Torvitec.App.Android.Adapters;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.BleApp.Core.ViewModels.Contacts;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.WeakSubscription;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using static AndroidX.AppCompat.Widget.SearchView;
using Task = System.Threading.Tasks.Task;
using TaskExtensions = Torvitec.Core.Threading.Tasks.TaskExtensions;

namespace Torvitec.BleApp.Android.Activities
{
    [MvxActivityPresentation]
    [global::Android.App.Activity(Theme = "@style/AppTheme", Exported = false)]
    [Register("eu.obratix.customers.torvitec.bleapp.ContactSelectorActivity")]
    public class ContactSelectorActivity : BindingActivity<ContactSelectorViewModel>
    {
        public ContactSelectorActivity()
        {
        }

        public ContactSelectorActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected override int ContentLayout => Resource.Layout.activity_contact_selector;

        #region --- Binding

        /// <summary>
        /// Holds the weak property-changed subscription made in OnCreate, so it stays referenced
        /// for as long as the activity lives.
        /// </summary>
        private IDisposable _canUseAddressBookPropertyChangedSubscription;

        private SearchView ContactSearch { get; set; }

        public MvxRecyclerView ContactsRecyclerView { get; private set; }

        protected TextView FailureMessage { get; set; }

        protected override void UpdateViewReferences()
        {
            base.UpdateViewReferences();
            ContactSearch = this.SafeFindViewById<SearchView>(Resource.Id.contact_search);
            ContactsRecyclerView = this.SafeFindViewById<MvxRecyclerView>(Resource.Id.contacts_recycler_view);
            FailureMessage = this.FindViewById<TextView>(Resource.Id.failure_message);
        }

        protected override void CreateBindings()
        {
            var set = this.CreateBindingSet<ContactSelectorActivity, ContactSelectorViewModel>(ViewModel);
            set.Bind(SupportActionBar).For(bar => bar.Title).To(vm => vm.Title);

            // The adapter is set before the ItemsSource binding is applied, so the bound contacts
            // reach this adapter, which shares the activity's binding context.
            ContactsRecyclerView.Adapter = new RecyclerAdapter(BindingContext);

            set.Bind(ContactsRecyclerView).For(a => a.ItemsSource).To(vm => vm.Contacts);
            set.Bind(ContactsRecyclerView).For(m => m.ItemClick).To(vm => vm.ContactCellClickCommand);

            // BindVisible shows the failure text only while HasError is true. The next binding
            // supplies its wording.
            set.Bind(FailureMessage).For(v => v.BindVisible()).To(vm => vm.HasError);
            set.Bind(FailureMessage).For(v => v.Text).To(vm => vm.ErrorMessage);

            // None of the bindings above take effect until Apply runs.
            set.Apply();

            // Each keystroke sets SearchQuery on the view model. The list changes only through the
            // Contacts binding.
            ContactSearch.QueryTextChange += OnSearchQueryChanged;
        }

        void OnSearchQueryChanged(object sender, QueryTextChangeEventArgs e) => ViewModel.SearchQuery = e.NewText;

        #endregion --- Binding

        #region --- Lifecycle

        protected override void OnCreate(global::Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);

            // if this is already set when navigating back, the address book will be loaded
            if (!TryLoadContacts())
            {
                // This runs only when the address book can't be used yet. The check task is handed
                // to InterceptFailures and not awaited. OnResume, which follows OnCreate, also
                // tries loading again.
                TaskExtensions.InterceptFailures(ViewModel.CheckPermissionsAsync());
            }

            // Only changes to the CanUseAddressBook property reach the handler. A change to true
            // starts a load.
            _canUseAddressBookPropertyChangedSubscription = new MvxNamedNotifyPropertyChangedEventSubscription<bool>(ViewModel, nameof(ViewModel.CanUseAddressBook), OnCanUseAddressBookPropertyChanged);
        }

        protected override void OnResume()
        {
            // On a first start with access already granted, both OnCreate and this call start a
            // load.
            base.OnResume();

            // try loading contacts again if we are back from the system settings
            TryLoadContacts();
        }

        private void OnCanUseAddressBookPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // we need permissions
            if (!ViewModel.CanUseAddressBook) return;

            TryLoadContacts();
        }

        /// <summary>
        /// Loads the device's address book, unless we don't have permissions
        /// </summary>
        /// <returns>true if set up call was started</returns>
        private bool TryLoadContacts()
        {
            if (ViewModel.CanUseAddressBook)
            {
                // The load task isn't awaited, so the true returned below means only that loading
                // has started, not that it finished.
                TaskExtensions.InterceptFailures(ViewModel.DoLoadContactsFromAddressBookAsync());
                return true;
            }

            return false;
        }

        #endregion --- Lifecycle
    }
}
