/*
 * Shows a non-dismissable dialog that presents one permission: a title, a description, an image
 * chosen by drawable name, skip and grant buttons, and a horizontal strip of state bubbles. Both
 * constructors make the same leak-detection call, so the instance is handled the same way however
 * it is created. OnCreate turns off the toolbar and outside-touch dismissal. UpdateViewReferences
 * runs the base lookups before finding this layout's views. CreateBindings gives the bubble list
 * its adapter and layout manager before binding its items, then applies every binding at once.
 */
using System;
using Microsoft.Extensions.Logging;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using Torvitec.App.Android.Activities;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.BleApp.Android.Views.RecyclerViewHelper;
using Torvitec.App.Core.ViewModels;
using Torvitec.Core.Diagnostics;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.DroidX.RecyclerView.ItemTemplates;

namespace Torvitec.BleApp.Android.Activities
{
    [Activity(Exported = false, Theme = "@style/AppTheme.Dialog")]
    [Register("eu.torvitec.ast.telnotra.ProminentPermissionsDisclosureActivity")]
    [MvxActivityPresentation]
    public class ProminentPermissionsDisclosureActivity : BindingActivity<ProminentPermissionDisclosureViewModel>
    {
        protected override int ContentLayout => Resource.Layout.ProminentPermissionDisclosure;

        public ProminentPermissionsDisclosureActivity()
        {
            // The Java-handle constructor below makes the same call, so neither creation path is
            // left out.
            LeakDetection.Default.StopTracking(this);
        }

        public ProminentPermissionsDisclosureActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            LeakDetection.Default.StopTracking(this);
        }

        protected ImageView Image { get; set; }

        protected TextView Title { get; set; }

        protected TextView Description { get; set; }

        protected Button SkipButton { get; set; }

        protected Button GrantButton { get; set; }

        protected TextView State { get; set; }

        protected MvxRecyclerView BubblesRecyclerView { get; set; }

        /// <summary>
        /// The toolbar flag must be set before base.OnCreate builds the screen; that is why it
        /// comes first.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            // disable standard toolbar for dialogs
            HasToolbar = false;

            base.OnCreate(bundle);

            // on dialogs: don't finish dialog when screen outside of dialog gets touched.
            SetFinishOnTouchOutside(false);
        }

        protected override void UpdateViewReferences()
        {
            // The base class does its own lookups first; this method then adds the dialog-specific
            // views.
            base.UpdateViewReferences();
            Title = SafeFindViewById<TextView>(Resource.Id.TextViewTitle);
            Description = SafeFindViewById<TextView>(Resource.Id.PermissionDescriptionTextView);
            Image = SafeFindViewById<ImageView>(Resource.Id.PermissionImageView);
            SkipButton = SafeFindViewById<Button>(Resource.Id.SkipPermissionButton);
            GrantButton = SafeFindViewById<Button>(Resource.Id.GrantPermissionButton);
            // The bubble list must be found here because CreateBindings sets its adapter and
            // layout manager directly.
            BubblesRecyclerView = SafeFindViewById<MvxRecyclerView>(Resource.Id.bubblesRecyclerView);
        }

        protected override void CreateBindings()
        {
            var set = this.CreateBindingSet<ProminentPermissionsDisclosureActivity, ProminentPermissionDisclosureViewModel>(ViewModel);
            set.Bind(Title).To(vm => vm.Title);
            set.Bind(Description).To(vm => vm.Description);
            // The image is resolved from a drawable resource name held in ImageName, so changing
            // that string swaps the picture.
            set.Bind(Image).For(i => i.BindDrawableName()).To(vm => vm.ImageName);
            // With no For(...), MvvmCross binds a Button's default target, which is its Click, so
            // the two buttons run SkipCommand and GrantCommand.
            set.Bind(SkipButton).To(vm => vm.SkipCommand);
            set.Bind(GrantButton).To(vm => vm.GrantCommand);
            // The skip button's visibility follows Skippable, so when Skippable is false the user
            // can only grant.
            set.Bind(SkipButton).For(b => b.BindVisible()).To(vm => vm.Skippable);

            // The adapter is given this activity's BindingContext, so the bubble item views bind
            // in that context; it is attached before ItemsSource is bound.
            BubblesRecyclerView.Adapter = new RecyclerAdapter(BindingContext);
            var layoutManager = new MvxGuardedLinearLayoutManager(this);
            // Horizontal orientation lays the bubbles out side by side in a single row.
            layoutManager.Orientation = AndroidX.RecyclerView.Widget.LinearLayoutManager.Horizontal;
            BubblesRecyclerView.SetLayoutManager(layoutManager);

            // Each item in StateBubbleViewModelList becomes one bubble; changes to the collection
            // reach the adapter through this binding.
            set.Bind(BubblesRecyclerView).For(a => a.ItemsSource).To(vm => vm.StateBubbleViewModelList);

            set.Apply();
        }
    }
}
