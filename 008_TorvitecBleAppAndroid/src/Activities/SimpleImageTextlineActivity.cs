/*
 * Activity that shows the title and image-text cells of SimpleImageTextlineOverviewViewModel in a
 * recycler view, with a search box whose text is written to the view model's SearchQuery.
 * UpdateViewReferences finds the views first, and CreateBindings then binds the toolbar title, the
 * list source and the item click, and hooks the search box.
 */
using System.Diagnostics.CodeAnalysis;
using Android.App;
using Android.Runtime;
using Android.Widget;
using Google.Android.Material.AppBar;
using Torvitec.App.Android.Activities;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.App.Core.ViewModels.SimpleImageTextline;
using Torvitec.BleApp.Android.Views.RecyclerViewHelper;
using AndroidX.AppCompat.Widget;
using SearchView = AndroidX.AppCompat.Widget.SearchView;
using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using static AndroidX.AppCompat.Widget.SearchView;

namespace Torvitec.BleApp.Android.Activities
{
    /// <summary>
    /// Applicable to simple views with Title and an ImagetextlineCollection.
    /// </summary>
    [MvxActivityPresentation]
    [Activity(Theme = "@style/AppTheme", Exported = false)]
    [Register("eu.torvitec.ast.telnotra.SimpleImageTextlineActivity")]
    public class SimpleImageTextlineActivity : BindingActivity<SimpleImageTextlineOverviewViewModel>
    {
        public SimpleImageTextlineActivity()
        {
        }

        public SimpleImageTextlineActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// This layout must contain the simple_search_view, simple_image_textline_recycler_view and
        /// errorTextLabel ids looked up below.
        /// </summary>
        protected override int ContentLayout => Resource.Layout.activity_simple_image_textline;
        private SearchView? SearchView { get; set; }
        public MvxRecyclerView ImageTextLineRecyclerView { get; private set; }

        [SuppressMessage("ReSharper", "RedundantTypeArgumentsOfMethod", Justification = "Android class library has wrong nullable information.")]
        protected TextView FailureMessage { get; set; }

        protected override void UpdateViewReferences()
        {
            // The base lookup runs first, then this screen's own views.
            base.UpdateViewReferences();

            SearchView = SafeFindViewById<SearchView>(Resource.Id.simple_search_view);
            ImageTextLineRecyclerView = SafeFindViewById<MvxRecyclerView>(Resource.Id.simple_image_textline_recycler_view);
            // FailureMessage uses plain FindViewById instead of SafeFindViewById.
            FailureMessage = FindViewById<TextView>(Resource.Id.errorTextLabel);
        }

        protected override void CreateBindings()
        {
            MvxFluentBindingDescriptionSet<SimpleImageTextlineActivity, SimpleImageTextlineOverviewViewModel> bindings = this.CreateBindingSet<SimpleImageTextlineActivity, SimpleImageTextlineOverviewViewModel>(ViewModel);
            bindings.Bind(SupportActionBar).For(bar => bar.Title).To(vm => vm.Title);

            // The adapter gets the activity's binding context and is set before ItemsSource is
            // bound, so bound items are rendered through it.
            ImageTextLineRecyclerView.Adapter = new RecyclerAdapter(BindingContext);
            // The list shows SearchedSimpleImageTextLineCells, not an unfiltered collection.
            bindings.Bind(ImageTextLineRecyclerView).For(a => a.ItemsSource).To(vm => vm.SearchedSimpleImageTextLineCells);
            // A tapped cell is passed to the view model's SimpleImageTextlineCellClicked command.
            bindings.Bind(ImageTextLineRecyclerView).For(m => m.ItemClick).To(vm => vm.SimpleImageTextlineCellClicked);

            bindings.Apply();

            // Hooked after bindings are applied; every change in the search text raises
            // OnSearchQueryChanged.
            SearchView.QueryTextChange += OnSearchQueryChanged;
        }

        /// <summary>
        /// Passes e.NewText unchanged, including an empty string when the search box is cleared.
        /// </summary>
        private void OnSearchQueryChanged(object sender, QueryTextChangeEventArgs e)
        {
            ViewModel.SearchQuery = e.NewText;
        }

        protected override void OnResume()
        {
            base.OnResume();
        }
    }
}
