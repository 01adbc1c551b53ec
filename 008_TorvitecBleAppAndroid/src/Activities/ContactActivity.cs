/*
 * Shows one contact's photo, title and list of data entries, all taken from ContactDetailViewModel
 * through bindings. UpdateViewReferences finds the list and image views, and CreateBindings wires
 * them to the view model. The back key goes to the view model's cancel command, and OnDestroy
 * releases the list.
 */
using System;
using Torvitec.BleApp.Core.ViewModels.Contacts;
using Torvitec.App.Android.Adapters;
using Torvitec.App.Android.Activities;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.Core.Diagnostics;
using Torvitec.Core.Input;

using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Widget;

using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;

using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Torvitec.BleApp.Android.Activities
{
    [MvxActivityPresentation]
    [Register("eu.torvitec.ast.telnotra.ContactActivity")]
    [Activity(Theme = "@style/AppTheme", Exported = false)]
    public class ContactActivity : BindingActivity<ContactDetailViewModel>
    {
        protected override int ContentLayout => Resource.Layout.activity_contact;

        public MvxRecyclerView ContactDataRecyclerView { get; private set; }

        public ImageView ContactPhoto { get; set; }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
        }

        /// <summary>
        /// Both constructors remove the new instance from LeakDetection's tracking.
        /// </summary>
        public ContactActivity()
        {
            LeakDetection.Default.StopTracking(this);
        }

        public ContactActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            LeakDetection.Default.StopTracking(this);
        }

        protected override void UpdateViewReferences()
        {
            base.UpdateViewReferences();

            ContactDataRecyclerView = SafeFindViewById<MvxRecyclerView>(Resource.Id.Contact_Data_List_Recycler_View);
            ContactPhoto = SafeFindViewById<ImageView>(Resource.Id.Contact_Photo);
        }

        protected override void CreateBindings()
        {
            var set = this.CreateBindingSet(ViewModel);
            set.Bind(SupportActionBar).For(bar => bar.Title).To(vm => vm.Title);

            // The adapter is built on this activity's BindingContext and set before ItemsSource is
            // bound, so the ContactData items go through it. This line throws if
            // UpdateViewReferences did not find the list.
            ContactDataRecyclerView.Adapter = new RecyclerAdapter(BindingContext);
            set.Bind(ContactDataRecyclerView).For(a => a.ItemsSource).To(vm => vm.ContactData);
            set.Bind(ContactDataRecyclerView).For(m => m.ItemClick).To(vm => vm.ContactDataCellClickCommand);

            // UriImage is a custom target named by a string, so a typo here is not caught at
            // compile time.
            set.Bind(ContactPhoto).For("UriImage").To(vm => vm.Photo);

            set.Apply();
        }

        public override void OnBackPressed()
        {
            // Base is not called, so the default back handling does not run; the key only
            // dispatches CancelCommand with a null parameter.
            Commands.Dispatch(ViewModel.CancelCommand, null);
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();

            // The null-conditional covers a list that was never found. Nulling the property
            // afterwards stops later code from using the disposed view.
            ContactDataRecyclerView?.Dispose();
            ContactDataRecyclerView = null;
        }
    }
}
