/*
 * Shows a header row for an access-level group: a summary line, an icon and a keys caption, all
 * bound from a UserAccessLevelHeaderViewModel. UpdateViewReferences looks up the views, and
 * CreateBindings binds each one to a single view model property.
 */
using System;
using Android.Runtime;
using Android.Widget;
using Torvitec.App.Android.Views.ViewHolders;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.BleApp.Core.ViewModels;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using View = Android.Views.View;

namespace Torvitec.BleApp.Android.Views.ViewHolders
{
    public class UserAccessLevelViewHolder : BaseViewHolder<UserAccessLevelHeaderViewModel>
    {
        private TextView? SummaryView { get; set; }
        private ImageView? Icon { get; set; }
        private TextView? Keys { get; set; }

        public UserAccessLevelViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView, context)
        {
        }

        public UserAccessLevelViewHolder(IntPtr handle, JniHandleOwnership ownership) : base(handle,
            ownership)
        {
        }

        /// <summary>
        /// Title and Icon are framework ids, while keys is the app's own id, so the header layout
        /// must declare all three.
        /// </summary>
        protected override void UpdateViewReferences()
        {
            SummaryView = FindViewById<TextView>(Android.Resource.Id.Title);
            Icon = FindViewById<ImageView>(Android.Resource.Id.Icon);
            Keys = FindViewById<TextView>(Resource.Id.keys);
        }

        protected override void CreateBindings()
        {
            IMvxBindingContextOwner owner = this;

            MvxFluentBindingDescriptionSet<UserAccessLevelViewHolder, UserAccessLevelHeaderViewModel> set =
                this.CreateBindingSet<UserAccessLevelViewHolder, UserAccessLevelHeaderViewModel>(ViewModel);
            set.Bind(SummaryView).To(vm => vm.Summary);
            // The view model supplies a drawable name as a string, and BindDrawableName turns it
            // into the image. The `!` only silences the nullable warning; it does not check that
            // the view was found.
            set.Bind(Icon!).For(i => i.BindDrawableName()).To(vm => vm.IconName);
            set.Bind(Keys).To(vm => vm.KeysHeader);

            set.Apply();
        }
    }
}
