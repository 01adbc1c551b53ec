/*
 * Lists in-app messages in a portrait page backed by InAppMessageListViewModel. Busy, empty-list
 * and error overlays show or hide according to flags on the view model. CreateBindings builds a
 * RecyclerAdapter over the activity's binding context, attaches it to the recycler view and binds
 * the message collection as its items source. It also binds a floating button to the refresh
 * command. Each time the activity resumes, OnPostResume dispatches that same command and asks the
 * adapter to redraw, so the list is requested again on every return to the page.
 */
using System;
using System.Linq.Expressions;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.FloatingActionButton;
using Torvitec.App.Android.Activities;
using Torvitec.App.Android.Adapters;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.App.Core.ViewModels.InAppMessage;
using Torvitec.Core.Input;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.DroidX.SwipeRefreshLayout;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Torvitec.BleApp.Android.Activities
{
    [MvxActivityPresentation]
    [Register("eu.torvitec.ast.telnotra.InAppMessageListActivity")]
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/AppTheme", Exported = false)]
    public class InAppMessageListActivity : BindingActivity<InAppMessageListViewModel>
    {
        /// <summary>
        /// Created in CreateBindings and kept so OnPostResume can notify it of changes; it stays
        /// null until then.
        /// </summary>
        private RecyclerAdapter _adapter;

        public InAppMessageListActivity()
        {

        }

        public InAppMessageListActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {

        }

        protected override int ContentLayout => Resource.Layout.InAppMessageListPage;

        protected MvxRecyclerView InAppMessageRecyclerView { get; private set; }
        protected TextView FailureMessage { get; set; }
        protected RelativeLayout ErrorBox { get; set; }
        protected TextView ErrorLabel { get; set; }
        protected ImageView ErrorShadow { get; set; }
        protected ProgressBar BusyIndicator { get; set; }
        protected View BusyMask { get; set; }
        protected TextView BusyLabel { get; set; }
        protected ViewGroup NoDataView { get; set; }
        protected ImageView NoDataImageView { get; set; }
        protected FloatingActionButton RefreshInAppMessages { get; set; }

        protected override void UpdateViewReferences()
        {
            base.UpdateViewReferences();

            NoDataView = SafeFindViewById<ViewGroup>(Resource.Id.no_data_container);
            NoDataImageView = FindViewById<ImageView>(Resource.Id.no_data_image_view);
            BusyIndicator = SafeFindViewById<ProgressBar>(global::Android.Resource.Id.Progress);
            BusyMask = SafeFindViewById<View>(global::Android.Resource.Id.Mask);
            BusyLabel = SafeFindViewById<TextView>(Resource.Id.busy_message_label);
            ErrorBox = SafeFindViewById<RelativeLayout>(Resource.Id.error_message_container);
            // The error label and the shadow are searched inside the error container, not the
            // whole page, so ErrorBox has to be found first.
            ErrorLabel = ErrorBox.FindViewById<TextView>(Resource.Id.error_message_label);
            ErrorShadow = ErrorBox.FindViewById<ImageView>(Resource.Id.error_message_shadow);
            InAppMessageRecyclerView = FindViewById<MvxRecyclerView>(Resource.Id.inapp_message_recycler_view);
            RefreshInAppMessages = SafeFindViewById<global::Google.Android.Material.FloatingActionButton.FloatingActionButton>(Resource.Id.fab_refresh_inapp_messages);
        }

        protected override void CreateBindings()
        {
            var set = this.CreateBindingSet<InAppMessageListActivity, InAppMessageListViewModel>(ViewModel);

            set.Bind(SupportActionBar).For(bar => bar.Title).To(vm => vm.Title);
            // The single Busy flag shows or hides the spinner, the mask and the busy label
            // together.
            set.Bind(BusyIndicator).For(v => v.BindVisible()).To(vm => vm.Busy);
            set.Bind(BusyMask).For(v => v.BindVisible()).To(vm => vm.Busy);
            set.Bind(BusyLabel).For(v => v.BindVisible()).To(vm => vm.Busy);
            set.Bind(NoDataView).For(v => v.BindVisible()).To(vm => vm.NoData);
            set.Bind(NoDataImageView).For(i => i.BindDrawableName()).To(vm => vm.ImageName);
            set.Bind(ErrorLabel).To(vm => vm.ErrorMessage);
            // ErrorBox and ErrorShadow share HasErrorMessage, so they appear and disappear
            // together, while ErrorLabel carries the message text.
            set.Bind(ErrorBox).For(v => v.BindVisible()).To(vm => vm.HasErrorMessage);
            set.Bind(ErrorShadow).For(v => v.BindVisible()).To(vm => vm.HasErrorMessage);

            // The adapter is built over the activity's binding context and attached before
            // ItemsSource is bound, so the bound message collection is delivered to this adapter.
            _adapter = new RecyclerAdapter(BindingContext);

            InAppMessageRecyclerView.Adapter = _adapter;
            set.Bind(InAppMessageRecyclerView).For(a => a.ItemsSource).To(vm => vm.InAppMessages);
            // A tap on the floating button runs the same refresh command that OnPostResume
            // dispatches.
            set.Bind(RefreshInAppMessages).For(v => v.BindClick()).To(vm => vm.TriggerRefreshInAppMessagesCommand);

            set.Apply();
        }

        protected override void OnPostResume()
        {
            base.OnPostResume();
            // The refresh runs on every resume, including the first one after the activity is
            // created, and not only when the button is pressed.
            ViewModel.TriggerRefreshInAppMessagesCommand.Dispatch();
            // The null-conditional skips the redraw if CreateBindings has not created the adapter
            // yet; otherwise the adapter is told that all its items may have changed.
            _adapter?.NotifyDataSetChanged();
        }
    }
}
