/*
 * Shows a screen with an action bar title and a block of text listing supported controls, both
 * bound from SupportedControlsViewModel. The text view is looked up in UpdateViewReferences, and
 * CreateBindings binds it along with the action bar.
 */
using System;
using AndroidX.AppCompat.Widget;
using Torvitec.App.Android.Activities;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.BlueControl.Core.ViewModels;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Binding.BindingContext;
using Android.App;
using Android.Runtime;
using AndroidX.AppCompat.App;
using Android.Widget;

namespace Torvitec.BlueControl.Android.Activities
{
    [Activity(Theme = "@style/AppTheme")]
    [Register("com.example.customers.torvitec.bluecontrol.SupportedControlsActivity")]
    [MvxActivityPresentation]
    public class SupportedControlsActivity : BindingActivity<SupportedControlsViewModel>
    {
        private TextView _supportedControlsText;

        protected override int ContentLayout => Resource.Layout.SupportedControlsView;

        public SupportedControlsActivity()
        {
        }

        /// <summary>
        /// The Android runtime calls this constructor when it wraps an existing Java object;
        /// transfer says who owns the JNI handle.
        /// </summary>
        public SupportedControlsActivity(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        protected override void UpdateViewReferences()
        {
            _supportedControlsText = SafeFindViewById<TextView>(Resource.Id.SupportedControls_Text_SupportedControls);
        }

        protected override void CreateBindings()
        {
            var set = this.CreateBindingSet<SupportedControlsActivity, SupportedControlsViewModel>(ViewModel);

            // No binding mode is given here, so the binding framework's default mode applies to
            // the title.
            set.Bind(SupportActionBar)
               .For(bar => bar.Title)
               .To(vm => vm.Title);

            set.Bind(_supportedControlsText)
                .For(t => t.Text)
                .To(vm => vm.SupportedControlsText);

            set.Apply();
        }
    }
}
