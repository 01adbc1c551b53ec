/*
 * Shows a portrait list of purchase items from PurchaseItemListViewModel, with a placeholder when
 * there is no data, an error banner and a refresh button. UpdateViewReferences finds the views,
 * looking up the error label and shadow inside the error box. CreateBindings then ties their
 * visibility and content to the view model. The recycler view gets its adapter before its
 * ItemsSource is bound to PurchaseItems.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.Runtime;
using Android.Widget;
using Android.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Google.Android.Material.FloatingActionButton;
using Torvitec.App.Core.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.DroidX.RecyclerView;
using Torvitec.App.Android.Activities;
using Torvitec.App.Android.Adapters;
using Torvitec.BleApp.Core.ViewModels;
using Torvitec.App.Core.Binding;
using MvvmCross.Base;

namespace Torvitec.BleApp.Android.Activities
{
    [Activity(ScreenOrientation = ScreenOrientation.SensorPortrait, Theme = "@style/AppTheme", Exported = false)]
    [Register("eu.torvitec.ast.telnotra.KeyProductValidationListActivity")]
    [MvxActivityPresentation]
    public class KeyProductValidationListActivity : BindingActivity<PurchaseItemListViewModel>
    {
        /// <summary>
        /// These properties are set in UpdateViewReferences, and CreateBindings relies on them
        /// having been found.
        /// </summary>
        protected FloatingActionButton RefreshData { get; set; }
        protected MvxRecyclerView KeyProductRecyclerView { get; set; }
        protected RelativeLayout ErrorBox { get; set; }
        protected TextView ErrorLabel { get; set; }
        protected ImageView ErrorShadow { get; set; }
        protected ViewGroup NoDataView { get; set; }
        protected ImageView NoDataImageView { get; set; }

        protected override int ContentLayout => Resource.Layout.activity_key_product_validation_list;

        public KeyProductValidationListActivity()
        {
        }

        public KeyProductValidationListActivity(IntPtr ptr, global::Android.Runtime.JniHandleOwnership ownership)
            : base(ptr, ownership)
        {
        }

        protected override void UpdateViewReferences()
        {
            // The base lookup runs first, before this screen's own views are resolved.
            base.UpdateViewReferences();

            RefreshData = SafeFindViewById<FloatingActionButton>(Resource.Id.btn_refresh);
            KeyProductRecyclerView = SafeFindViewById<MvxRecyclerView>(Resource.Id.recycler_view);
            NoDataView = SafeFindViewById<ViewGroup>(Resource.Id.nodata);
            NoDataImageView = SafeFindViewById<ImageView>(Resource.Id.nodataIcon);
            NoDataImageView = SafeFindViewById<ImageView>(Resource.Id.nodataIcon);
            ErrorBox = SafeFindViewById<RelativeLayout>(Resource.Id.list_error_box);
            // These two views are searched within ErrorBox rather than the whole activity, so the
            // error_message and list_shadow views inside the box are the ones bound. Both lookups
            // need ErrorBox to be non-null.
            ErrorLabel = ErrorBox.FindViewById<TextView>(Resource.Id.error_message);
            ErrorShadow = ErrorBox.FindViewById<ImageView>(Resource.Id.list_shadow);
        }

        protected override void CreateBindings()
        {
            var bindingSet = this.CreateBindingSet<KeyProductValidationListActivity, PurchaseItemListViewModel>();

            bindingSet
                .Bind(SupportActionBar)
                .For(bar => bar.Title)
                .To(vm => vm.Title);

            // NoData drives two opposite bindings. When true, the placeholder shows and, through
            // Not below, the list is hidden; when false, the list shows and the placeholder is
            // hidden.
            bindingSet
                .Bind(NoDataView)
                .For(v => v.BindVisible())
                .To(vm => vm.NoData);

            // The placeholder image is picked by drawable resource name from ImageName.
            bindingSet
                .Bind(NoDataImageView)
                .For(i => i.BindDrawableName())
                .To(vm => vm.ImageName);

            bindingSet
                .Bind(KeyProductRecyclerView)
                .For(v => v.BindVisible())
                .ByCombining(ValueCombiners.Not, vm => vm.NoData);

            bindingSet
                .Bind(ErrorLabel)
                .To(vm => vm.ErrorMessage);

            // The banner and its shadow both follow HasErrorMessage, so they appear and disappear
            // together.
            bindingSet
                .Bind(ErrorBox)
                .For(v => v.BindVisible())
                .To(vm => vm.HasErrorMessage);

            bindingSet
                .Bind(ErrorShadow)
                .For(v => v.BindVisible())
                .To(vm => vm.HasErrorMessage);

            // Tapping the floating button runs the command that triggers a refresh of the purchase
            // item validation info.
            bindingSet
                .Bind(RefreshData)
                .For(v => v.BindClick())
                .To(vm => vm.TriggerRefreshPurchaseItemValidationInfoCommand);

            // The adapter is given the activity's binding context so item views can bind against
            // it. It is set before the ItemsSource binding is applied.
            KeyProductRecyclerView.Adapter = new RecyclerAdapter(BindingContext);

            // TwoWay lets the recycler view's item source write back to PurchaseItems as well as
            // follow it.
            bindingSet
                .Bind(KeyProductRecyclerView)
                .For(v => v.ItemsSource)
                .To(vm => vm.PurchaseItems)
                .TwoWay();

            bindingSet.Apply();
        }
    }
}
