/*
 * Lists templates available for import in a recycler view with a header row, and lets the user
 * pick items and import them or abort. NewViewMappingCollection tells the list base class which
 * view holder renders each item view model type. CreateBindings connects the adapter's items,
 * header and item clicks, plus the import button, to the view model. The back button is routed to
 * AbortCommand instead of the default handling.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.Runtime;
using Android.Widget;
using MvvmCross.DroidX.RecyclerView;
using AndroidX.RecyclerView.Widget;
using Torvitec.App.Android.Adapters;
using Torvitec.App.Android.Templates.Selectors;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.App.Core.Views.Selectors;
using Torvitec.BlueControl.Android.Views.ViewHolders;
using Torvitec.BlueControl.Core.Templating.ViewModels;
using Torvitec.BlueControl.Core.ViewModels.Headers;
using Torvitec.Core.Input;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Torvitec.App.Core.Converters;
using MvvmCross.Binding.BindingContext;

namespace Torvitec.BlueControl.Android.Activities
{
    /// <summary>
    /// Because orientation and screen size changes are declared as handled here, rotating the
    /// device does not restart the activity, so the list keeps its state.
    /// </summary>
    [Activity(Theme = "@style/AppTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    [Register("com.example.customers.torvitec.bluecontrol.TemplateImportSelectionActivity")]
    [MvxActivityPresentation]
    public class TemplateImportSelectionActivity : ListBaseActivity<TemplateImportSelectionViewModel>
    {
        private MvxRecyclerView _recyclerView;
        private Button _importTemplatesButton;

        /// <summary>
        /// This is the layout for the header row, used by the HeaderViewModel mapping below.
        /// </summary>
        private int _HeaderLayout => Resource.Layout.HeaderView;

        protected override int ContentLayout => Resource.Layout.TemplateImportSelectionView;

        public TemplateImportSelectionActivity()
        {
        }

        public TemplateImportSelectionActivity(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Each mapping pairs an item view model type with a view holder type and a layout.
        /// TemplateItemViewModel rows use TemplateSelectionViewHolder.DefaultLayout, and
        /// HeaderViewModel rows use the HeaderView layout.
        /// </summary>
        protected override ViewMappingCollection<ViewHolderMapping> NewViewMappingCollection()
        {
            ViewMappingCollection<ViewHolderMapping> templateMappings = new ViewMappingCollection<ViewHolderMapping>
            {
                new ViewHolderMapping<TemplateItemViewModel, TemplateSelectionViewHolder>(TemplateSelectionViewHolder.DefaultLayout),
                new ViewHolderMapping<HeaderViewModel, HeaderViewHolder>(_HeaderLayout)
            };

            return templateMappings;
        }

        /// <summary>
        /// Hands the base class the recycler view found in UpdateViewReferences; the field is null
        /// until that lookup has run.
        /// </summary>
        protected override MvxRecyclerView RecyclerView => _recyclerView;

        protected override void UpdateViewReferences()
        {
            base.UpdateViewReferences();

            _recyclerView = SafeFindViewById<MvxRecyclerView>(Resource.Id.templateSelection_RecyclerView);
            _importTemplatesButton = SafeFindViewById<Button>(Resource.Id.templateSelection_Button_import);
        }

        protected override void CreateBindings()
        {
            base.CreateBindings();

            var set = this.CreateBindingSet<TemplateImportSelectionActivity, TemplateImportSelectionViewModel>(ViewModel);

            set.Bind(SupportActionBar)
                .For(sab => sab.Title)
                .To(v => v.Title);

            set.Bind(Adapter)
               .For(r => r.ItemsSource)
               .To(vm => vm.TemplateItemViewModels);

            // The single HeaderViewModel is passed through SingleItemListValueConverter before it
            // reaches the adapter's HeadersSource.
            set.Bind(Adapter)
                .For(m => m.HeadersSource)
                .To(vm => vm.HeaderViewModel)
                .WithConversion(new SingleItemListValueConverter());

            set.Bind(Adapter)
                .For(m => m.ItemClick)
                .To(vm => vm.ItemClickResultCommand);

            // No target property is named, so this uses MvvmCross's default binding for a Button,
            // which is its Click event.
            set.Bind(_importTemplatesButton)
                .To(vm => vm.ImportTemplatesCommand);

            // The button is disabled whenever CanImportTemplates is false.
            set.Bind(_importTemplatesButton)
                .For(b => b.Enabled)
                .To(vm => vm.CanImportTemplates);

            set.Apply();
        }

        /// <summary>
        /// Back presses dispatch AbortCommand with a null parameter, and base.OnBackPressed is not
        /// called. The activity is therefore not finished here; whether it closes depends on what
        /// the command does.
        /// </summary>
        public override void OnBackPressed() => ViewModel.AbortCommand.Dispatch(null);
    }
}
