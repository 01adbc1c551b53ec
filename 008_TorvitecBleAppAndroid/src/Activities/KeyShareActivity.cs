/*
 * Shows a screen for sharing a key with a contact and binds its views to KeyShareViewModel: an
 * address-book button, a contact field with an inline error, and two share buttons. View lookup in
 * UpdateViewReferences must precede CreateBindings, which binds the views it finds.
 */
using System;
using Android.App;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Widget;
using Android.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Commands;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Google.Android.Material.TextField;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.App.Android.Activities;
using Torvitec.BleApp.Core.ViewModels;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Base;

namespace Torvitec.BleApp.Android.Activities
{
    [Activity(Theme = "@style/AppTheme", Exported = false)]
    [Register("eu.torvitec.ast.telnotra.KeyShareActivity")]
    [MvxActivityPresentation]
    public class KeyShareActivity : BindingActivity<KeyShareViewModel>
    {
        /// <summary>
        /// This property is set together with the private fields below in UpdateViewReferences.
        /// </summary>
        protected ImageButton AddressBookButton { get; set; }

        private TextInputLayout ContactContainer;
        private EditText Contact;
        private Button ShareKey;
        private Button PasswordOptional;

        protected override int ContentLayout => Resource.Layout.activity_key_share;

        public KeyShareActivity()
        {
        }

        public KeyShareActivity(IntPtr ptr, global::Android.Runtime.JniHandleOwnership ownership)
            : base(ptr, ownership)
        {
        }

        protected override void UpdateViewReferences()
        {
            AddressBookButton = SafeFindViewById<ImageButton>(Resource.Id.key_invite_buttonAddressBook);
            ContactContainer = SafeFindViewById<TextInputLayout>(Resource.Id.key_invite_contactEmail);
            Contact = SafeFindViewById<EditText>(Resource.Id.key_invite_contactEmail_input);
            ShareKey = SafeFindViewById<Button>(Resource.Id.key_invite_search);
            PasswordOptional = SafeFindViewById<Button>(Resource.Id.key_invite_congrats);
        }

        protected override void CreateBindings()
        {
            var bindingSet = this.CreateBindingSet<KeyShareActivity, KeyShareViewModel>();

            bindingSet
                .Bind(SupportActionBar)
                .For(bar => bar.Title)
                .To(vm => vm.Title);

            bindingSet
                .Bind(AddressBookButton)
                .For(v => v.BindClick())
                .To(vm => vm.ChooseContactFromAddressBookCommand);

            // ErrorEnabled follows HasErrorMessage, so the layout's error area is shown only while
            // Contact carries a message. The next binding supplies that message's text.
            bindingSet
                .Bind(ContactContainer)
                .For(v => v.ErrorEnabled)
                .To(vm => vm.Contact.HasErrorMessage);

            bindingSet
                .Bind(ContactContainer)
                .For(v => v.Error)
                .To(vm => vm.Contact.ErrorMessage);

            // TwoWay makes typed text update Contact.Value, and changes made in the view model
            // appear in the field.
            bindingSet
                .Bind(Contact)
                .To(vm => vm.Contact.Value)
                .TwoWay();

            // The button held in ShareKey runs the view model's ShareWithTwoFactor, while
            // PasswordOptional below runs the view model's ShareKey. The field names and the
            // command names cross, so keep this in mind when changing either one.
            bindingSet
                .Bind(ShareKey)
                .For(v => v.BindClick())
                .To(vm => vm.ShareWithTwoFactor);

            bindingSet
                .Bind(PasswordOptional)
                .For(v => v.BindClick())
                .To(vm => vm.ShareKey);

            bindingSet.Apply();
        }
    }
}
