/*
 * Activity for editing one template, whose menus are shown as a list in a recycler view with a
 * single header row above them. Data reaches the list through bindings to TemplateBaseViewModel.
 * Search text goes to the view model through an event handler instead, and options-menu actions
 * reach it through Commands.Dispatch. The options menu is built in code from the view model's
 * flags when it is created. Back is routed to the discard-changes command. The parameterless
 * constructor registers the instance with leak detection, and Dispose unregisters it after the
 * search handler has been removed.
 */
using System;
using AndroidX.AppCompat.Widget;
using Android.App;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Torvitec.App.Android.Activities;
using Torvitec.App.Android.Adapters;
using Torvitec.BlueControl.Android.Extensions;
using Torvitec.BlueControl.Android.Views.ViewHolders;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.BlueControl.Core.Menus.Concept.ViewModels;
using Torvitec.BlueControl.Core.Templating.ViewModels;
using static Torvitec.BlueControl.Core.Localization.Strings;
using Torvitec.BlueControl.Core.Templating;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.App.Android.Templates.Selectors;
using MvvmCross.DroidX.RecyclerView;
using Torvitec.App.Core.Views.Selectors;
using Torvitec.App.Android;
using Torvitec.BlueControl.Core;
using Torvitec.Core.Diagnostics;
using Torvitec.Core.Input;
using Torvitec.App.Core.Converters;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using SearchView = AndroidX.AppCompat.Widget.SearchView;

namespace Torvitec.BlueControl.Android.Activities
{
    [Activity(Theme = "@style/AppTheme", LaunchMode = LaunchMode.SingleTop)]
    [Register("com.example.bluecontrol.TemplateConfigurationActivity")]
    [MvxActivityPresentation]
    public class TemplateConfigurationActivity : ListBaseActivity<TemplateBaseViewModel>
    {
        /// <summary>
        /// IDs given to the items created in OnCreateOptionsMenu and matched again in
        /// OnOptionsItemSelected. They must stay distinct from one another, or a tap would run the
        /// wrong command.
        /// </summary>
        private const int MenuItemScanGateInfo = 1;
        private const int MenuItemExportTemplate = 2;
        private const int MenuItemDeleteTemplate = 3;
        
        private Button CreateTemplateButton { get; set; }
        private SearchView MenuSearch { get; set; }
        
        public TemplateConfigurationActivity()
        {
            LeakDetection.Default.Track(this);
        }

        protected TemplateConfigurationActivity(IntPtr ptr, global::Android.Runtime.JniHandleOwnership ownership) : base(ptr, ownership)
        {
        }

        protected override int ContentLayout => 2131493049;

        private int CellLayout => 2131492938;

        /// <summary>
        /// Looked up by ID on every read of the property, not cached in UpdateViewReferences.
        /// </summary>
        protected override MvxRecyclerView RecyclerView => SafeFindViewById<MvxRecyclerView>(2131296570);

        protected override void UpdateViewReferences()
        {
            base.UpdateViewReferences();
            
            MenuSearch = SafeFindViewById<SearchView>(2131296769);
            CreateTemplateButton = base.SafeFindViewById<Button>(2131296404);
        }
        
        protected override void CreateBindings()
        {
            base.CreateBindings();
            
            var bindingSet = this.CreateBindingSet<TemplateConfigurationActivity, TemplateBaseViewModel>(ViewModel);
            bindingSet.Bind(SupportActionBar)
                .For(sab => sab.Title)
                .To(v => v.Title);
            
            
            SupportActionBar.SetUpAsCloseIndicator();
            
            bindingSet.Bind(Adapter)
                .For(a => a.ItemsSource)
                .To(vm => vm.Menus);
            
            // The adapter takes its headers as a collection, so the converter wraps the single
            // HeaderViewModel value into one before it is passed on.
            bindingSet.Bind(Adapter)
                .For(a => a.HeadersSource)
                .To(vm => vm.HeaderViewModel)
                .WithConversion(new SingleItemListValueConverter(), null);
            
            bindingSet.Bind(CreateTemplateButton)
                .To(vm => vm.CreateTemplateCommand);
            
            // OneTime reads ButtonText only once, when the bindings are applied, so later changes
            // do not reach the button. Visibility is bound OneWay, so it follows the view model
            // every time ButtonVisibility changes.
            bindingSet.Bind(CreateTemplateButton)
                .For(b => b.Text)
                .To(vm => vm.ButtonText)
                .OneTime();
            
            bindingSet.Bind(CreateTemplateButton)
                .For("Visible")
                .To(vm => vm.ButtonVisibility)
                .OneWay();
            
            // Search is connected through an event, not a binding; Dispose removes this
            // subscription again.
            MenuSearch.QueryTextChange += OnSearchQueryChanged;
            
            bindingSet.Apply();
        }
        
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // Export is always added. Scan and delete appear only if their flags are true at the
            // moment the menu is built; a later change to a flag shows only once the menu is
            // created again.
            menu.Add(0, MenuItemExportTemplate, 0, TemplateExportTitle);
            
            if (ViewModel.CanScanGateInfo)
            {
                menu.Add(0, MenuItemScanGateInfo, 0, ActionScanGateInfo);
            }
            
            if (ViewModel.CanDeleteTemplate)
            {
                menu.Add(0, MenuItemDeleteTemplate, 0, TemplateDeleteTitle);
            }
            
            return base.OnCreateOptionsMenu(menu);
        }
        
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Each command is dispatched with a null parameter, and true marks the item as
            // handled. Any other ID, such as the close indicator, goes to the base implementation.
            switch (item.ItemId)
            {
                case MenuItemScanGateInfo:
                    Commands.Dispatch(ViewModel.OpenGateInfoCodeScannerCommand, null);
                    return true;
                
                case MenuItemExportTemplate:
                    Commands.Dispatch(ViewModel.ShareTemplateCommand, null);
                    return true;
                
                case MenuItemDeleteTemplate:
                    Commands.Dispatch(ViewModel.DeleteTemplateCommand, null);
                    return true;
                
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }
        
        private void OnSearchQueryChanged(object sender, SearchView.QueryTextChangeEventArgs e)
        {
            // Runs on every change of the text, so clearing the field sets SearchQuery to an empty
            // string.
            ViewModel.SearchQuery = e.NewText;
        }
        
        protected override ViewMappingCollection<ViewHolderMapping> NewViewMappingCollection()
        {
            // The six menu view-model types share CellLayout and MenuItemViewHolder, while the
            // header has its own holder and layout. A list item of a type not mapped here has no
            // view holder to display it.
            var viewHolderMappings = new ViewMappingCollection<ViewHolderMapping>
            {
                new ViewHolderMapping<ClockMenuViewModel, MenuItemViewHolder>(CellLayout),
                new ViewHolderMapping<YearMenuViewModel, MenuItemViewHolder>(CellLayout),
                new ViewHolderMapping<ListMenuViewModel, MenuItemViewHolder>(CellLayout),
                new ViewHolderMapping<DayMonthMenuViewModel, MenuItemViewHolder>(CellLayout),
                new ViewHolderMapping<NumericMenuViewModel, MenuItemViewHolder>(CellLayout),
                new ViewHolderMapping<ManualControlViewModel, MenuItemViewHolder>(CellLayout),
                
                new ViewHolderMapping<TemplateConfigurationHeaderViewModel, TemplateConfigurationHeaderViewHolder>(TemplateConfigurationHeaderViewHolder.DefaultLayout),
            };

            return viewHolderMappings;
        }
        
        protected override void Dispose(bool disposing)
        {
            // Removes the handler added in CreateBindings, so the search view no longer points
            // back to this activity before disposal continues.
            MenuSearch.QueryTextChange -= OnSearchQueryChanged;
            
            base.Dispose(disposing);
            
            LeakDetection.Default.StopTracking(this);
        }

        protected override void SetupRecyclerView()
        {
            base.SetupRecyclerView();
            // Runs after the base setup, so the divider is added to a recycler view the base has
            // already configured.
            RecyclerView.SetSimpleDivider(2131099734, 1);
        }

        public override void OnBackPressed()
        {
            // The base is not called, so Back does not close the activity on its own; leaving the
            // screen is left to DiscardChangesCommand.
            Commands.Dispatch(ViewModel.DiscardChangesCommand, null);
        }
    }
}
