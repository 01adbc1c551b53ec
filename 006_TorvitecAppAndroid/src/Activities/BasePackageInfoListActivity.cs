/*
 * Abstract activity that lists packages in a recycler view with a title in the action bar. Each
 * PackageInfoViewModel item is drawn with the cell_packageinfo layout and a PackageInfoViewHolder,
 * and a vertical divider separates the rows. Tapping a row runs the view model's
 * ItemSelectedCommand.
 */
using System;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.AppBar;
using Torvitec.App.Android.Adapters;
using Torvitec.App.Android.Bindings;
using Torvitec.App.Android.Templates.Selectors;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.App.Core.ViewModels;
using Torvitec.App.Core.Views.Selectors;
using MvvmCross.DroidX.RecyclerView;

namespace Torvitec.App.Android.Activities
{
    public abstract class BasePackageInfoListActivity : BindingActivity<PackageInfoListViewModel>
    {
        protected MvxRecyclerView? RecyclerView { get; set; }
        protected MaterialToolbar? Toolbar { get; set; }

        protected BasePackageInfoListActivity()
        {
        }

        protected BasePackageInfoListActivity(IntPtr ptr, global::Android.Runtime.JniHandleOwnership ownership) : base(ptr, ownership)
        {
        }

        protected override void UpdateViewReferences()
        {
            RecyclerView = this.SafeFindViewById<MvxRecyclerView>(global::Android.Resource.Id.List);
            Toolbar = this.SafeFindViewById<MaterialToolbar>(Resource.Id.toolbar);
        }

        protected override void CreateBindings()
        {
            // The adapter shares the activity's BindingContext. Its template selector maps
            // PackageInfoViewModel items to the package cell layout and view holder.
            var adapter = new RecyclerAdapter(BindingContext)
            {
                ItemTemplateSelector = new DefaultViewModelItemTemplateSelector(
                    new ViewMappingCollection<ViewHolderMapping>
                    {
                        new ViewHolderMapping<PackageInfoViewModel, Views.ViewHolders.PackageInfoViewHolder>(
                            Resource.Layout.cell_packageinfo
                        )
                    })
            };

            // The adapter is attached before Apply because the recycler view's ItemsSource and
            // ItemClick bindings act on its adapter.
            RecyclerView.SetAdapter(adapter);

            // Draws a divider between rows along the vertical axis.
            var itemDecoration = new DividerItemDecoration(this, DividerItemDecoration.Vertical);

            RecyclerView.AddItemDecoration(itemDecoration);

            var bindingSet = this.CreateBindingSet<BasePackageInfoListActivity, PackageInfoListViewModel>(ViewModel);

            bindingSet.Bind(SupportActionBar)
                .For(t => t.Title)
                .To(vm => vm.Title);

            bindingSet.Bind(RecyclerView)
                .For(v => v.ItemsSource)
                .To(vm => vm.Packages);

            bindingSet.Bind(RecyclerView)
                .For(v => v.ItemClick)
                .To(vm => vm.ItemSelectedCommand);

            bindingSet.Apply();
        }
    }
}
