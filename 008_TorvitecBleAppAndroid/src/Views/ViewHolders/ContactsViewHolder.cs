/*
 * Binds one row of the contact list to a ContactSelectorCellViewModel. UpdateViewReferences finds
 * the icon and name views in the row's item view, and CreateBindings then binds the contact's name
 * and photo to them.
 */
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Torvitec.App.Android.Views.ViewHolders;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.BleApp.Core.ViewModels.Contacts;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using System;

namespace Torvitec.BleApp.Android.Views.ViewHolders
{
    public class ContactsViewHolder : BaseViewHolder<ContactSelectorCellViewModel>
    {
        #region --- Binding

        ImageView Icon { get; set; }
        TextView Name { get; set; }

        public ContactsViewHolder(View itemView, IMvxAndroidBindingContext context)
            : base(itemView, context)
        {
        }

        /// <summary>
        /// The runtime calls this constructor when it wraps an existing Java object, so it does no
        /// setup of its own.
        /// </summary>
        public ContactsViewHolder(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership)
        {
        }

        protected override void UpdateViewReferences()
        {
            Icon = FindViewById<ImageView>(Resource.Id.contact_icon);
            Name = FindViewById<TextView>(Resource.Id.contact_name);
        }

        protected override void CreateBindings()
        {
            var set = this.CreateBindingSet<ContactsViewHolder, ContactSelectorCellViewModel>(ViewModel);
            // With no For, the TextView's default target receives Name.
            set.Bind(Name).To(vm => vm.Name);

            // UriImage is a named custom binding target given as a string, so the compiler cannot
            // check it. Photo reaches the ImageView only if that target is registered.
            set.Bind(Icon).For("UriImage").To(vm => vm.Photo);

            set.Apply();
        }

        #endregion --- Binding
    }
}
