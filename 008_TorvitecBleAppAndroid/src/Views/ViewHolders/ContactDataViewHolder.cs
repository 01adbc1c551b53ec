/*
 * Fills one contact-detail cell with a text value and an icon picked from the entry's type by
 * ContactEntryTypeAndroidResourceConverter.
 */
using System;

using Android.Views;
using Android.Widget;

using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;

using Torvitec.App.Android.Views.ViewHolders;
using Torvitec.BleApp.Core.ViewModels.Contacts;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.BleApp.Android.Converters;
using MvvmCross.Platforms.Android.Binding;

namespace Torvitec.BleApp.Android.Views.ViewHolders
{
    public class ContactDataViewHolder : BaseViewHolder<ContactDetailCellViewModel>
    {
        private ImageView Icon { get; set; }
        private TextView Data { get; set; }

        public ContactDataViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView, context) { }

        /// <summary>
        /// The Android runtime uses this constructor when it has to wrap an existing Java-side
        /// holder.
        /// </summary>
        public ContactDataViewHolder(IntPtr handle, global::Android.Runtime.JniHandleOwnership ownership) : base(handle, ownership) { }

        protected override void UpdateViewReferences()
        {
            Icon = FindViewById<ImageView>(Resource.Id.icon_view);
            Data = FindViewById<TextView>(Resource.Id.horizontal_list_data_title);
        }

        protected override void CreateBindings()
        {
            var set = this.CreateBindingSet<ContactDataViewHolder, ContactDetailCellViewModel>();

            // OneWay fixes the direction from the view model to the view. The converter maps
            // ContactEntryType to a drawable name, and BindDrawableName then applies that name to
            // the ImageView.
            set.Bind(Icon).For(v => v.BindDrawableName()).To(vm => vm.ContactEntryType).WithConversion(new ContactEntryTypeAndroidResourceConverter()).OneWay();
            // This binds to the TextView's default target, which is its text.
            set.Bind(Data).To(vm => vm.Data);

            set.Apply();
        }
    }
}
