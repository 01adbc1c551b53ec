/*
 * Shows a list of template items under a single header in an MVVM-bound RecyclerView, and lets the
 * user create, edit, export and delete templates. View references are looked up first, and the
 * bindings then connect the adapter, the floating action button, the empty view and the action bar
 * title to the view model. The view model's editing-mode and selection events rebuild the options
 * menu and swap the up indicator. While editing mode is active, a back press leaves editing mode
 * instead of closing the screen.
 */
using Android.App;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using AndroidX.AppCompat.App;
using Google.Android.Material.FloatingActionButton;
using Torvitec.App.Android.Adapters;
using Torvitec.App.Android.Templates.Selectors;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.App.Core.Converters;
using Torvitec.App.Core.Views.Selectors;
using Torvitec.BlueControl.Android.Extensions;
using Torvitec.BlueControl.Android.Views.ViewHolders;
using Torvitec.BlueControl.Core.Templating.ViewModels;
using Torvitec.BlueControl.Core.ViewModels.Headers;
using Torvitec.Core.Diagnostics;
using Torvitec.Core.Input;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Torvitec.BlueControl.Android.Activities
{
    /// <summary>
    /// Because orientation and screen-size changes are handled by the activity, rotating does not
    /// recreate it, so its bindings and event subscriptions stay in place.
    /// </summary>
    [Activity(
        Theme = "@style/AppTheme",
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    [Register("eu.obratix.customers.torvitec.bluecontrol.TemplateSelectionActivity")]
    [MvxActivityPresentation]
    public class TemplateSelectionActivity : ListBaseActivity<TemplateSelectionViewModel>
    {
        MvxRecyclerView _menuConceptRecyclerView;
        FloatingActionButton _addTemplateFab;
        View _emptyView;

        protected override int ContentLayout => Resource.Layout.activity_templateselection;

        int HeaderLayout => Resource.Layout.view_headerview;
        /// <summary>
        /// The base list activity reads this property, which stays null until UpdateViewReferences
        /// assigns the field.
        /// </summary>
        protected override MvxRecyclerView RecyclerView => _menuConceptRecyclerView;

        public TemplateSelectionActivity()
        {
            // Registers the instance for leak tracking; Dispose stops tracking it.
            LeakDetection.Default.Track(this);
        }

        /// <summary>
        /// Runtime constructor used when a managed wrapper is created for an existing Java
        /// instance.
        /// </summary>
        public TemplateSelectionActivity(System.IntPtr ptr, JniHandleOwnership ownership)
            : base(ptr, ownership)
        {
        }

        /// <summary>
        /// Menus are chosen in order. Outside editing mode, when templates can be edited, the
        /// template menu is used. Otherwise, when ShowContextMenu is set, the timer menu is used,
        /// for example during editing. In any other case the base class decides.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            if (!ViewModel.IsEditingMode && ViewModel.CanEditTemplates)
            {
                MenuInflater.Inflate(Resource.Menu.menu_templateselection, menu);
                return true;
            }

            if (ViewModel.ShowContextMenu)
            {
                MenuInflater.Inflate(Resource.Menu.menu_timer, menu);
                return true;
            }

            return base.OnCreateOptionsMenu(menu);
        }

        /// <summary>
        /// Each known item dispatches a view-model command through Commands. Unknown IDs, including
        /// the up button, fall through to the base class.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.action_timer_edit_timer:
                    Commands.Dispatch(ViewModel.StartEditingModeCommand);
                    return true;
                case Resource.Id.action_export:
                    Commands.Dispatch(ViewModel.ExportSelectedTemplatesCommand);
                    return true;
                case Resource.Id.action_timer_delete_timer:
                    Commands.Dispatch(ViewModel.DeleteSelectedTemplatesCommand);
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        protected override void UpdateViewReferences()
        {
            base.UpdateViewReferences();

            // Must run before CreateBindings, because the bindings target these fields.
            _menuConceptRecyclerView = SafeFindViewById<MvxRecyclerView>(Resource.Id.menuRecyclerView);
            _addTemplateFab = SafeFindViewById<FloatingActionButton>(Resource.Id.add_fab);
            _emptyView = FindViewById<View>(Resource.Id.empty_view);
        }

        protected override void CreateBindings()
        {
            base.CreateBindings();

            var set = this.CreateBindingSet<TemplateSelectionActivity, TemplateSelectionViewModel>(ViewModel);

            set.Bind(SupportActionBar).For(sab => sab.Title).To(v => v.Title);
            set.Bind(Adapter).For(r => r.ItemsSource).To(vm => vm.FilteredTemplates);
            // The converter adapts the single HeaderViewModel for the adapter's HeadersSource
            // collection.
            set.Bind(Adapter).For(m => m.HeadersSource).To(vm => vm.HeaderViewModel).WithConversion(new SingleItemListValueConverter());
            set.Bind(Adapter).For(m => m.ItemClick).To(vm => vm.ItemClickResultCommand);

            set.Bind(_addTemplateFab).For(f => f.BindClick()).To(vm => vm.OpenNewTemplateViewCommand);
            set.Bind(_addTemplateFab).For(v => v.BindVisible()).To(vm => vm.CanCreateTemplate);

            // IsEmpty and HasContent are bound separately, so the empty view and the list can each
            // be shown or hidden on its own.
            set.Bind(_emptyView).For(v => v.BindVisible()).To(vm => vm.IsEmpty);
            set.Bind(_menuConceptRecyclerView).For(v => v.BindVisible()).To(vm => vm.HasContent);

            set.Apply();

            // Subscribed after the bindings are applied and removed again in Dispose.
            ViewModel.EditingModeChanged += OnEditingModeChanged;
            ViewModel.SelectedItemsChanged += OnSelectedItemsChanged;
        }

        /// <summary>
        /// Pairs each item view-model type with its view holder and layout. Template rows use the
        /// view holder's default layout, and the header uses HeaderLayout.
        /// </summary>
        protected override ViewMappingCollection<ViewHolderMapping> NewViewMappingCollection()
        {
            return new ViewMappingCollection<ViewHolderMapping>
            {
                new ViewHolderMapping<TemplateItemViewModel, TemplateSelectionViewHolder>(TemplateSelectionViewHolder.DefaultLayout),
                new ViewHolderMapping<HeaderViewModel, HeaderViewHolder>(HeaderLayout)
            };
        }

        protected override void Dispose(bool disposing)
        {
            // Removing the handlers means the view model no longer keeps a reference to this
            // activity once it is disposed.
            ViewModel.EditingModeChanged -= OnEditingModeChanged;
            ViewModel.SelectedItemsChanged -= OnSelectedItemsChanged;

            base.Dispose(disposing);
            LeakDetection.Default.StopTracking(this);
        }

        void OnSelectedItemsChanged(object sender, int e)
        {
            // Forces OnCreateOptionsMenu to run again, so the menu reflects the current selection.
            InvalidateOptionsMenu();
        }

        void OnEditingModeChanged(object sender, bool e)
        {
            InvalidateOptionsMenu();
            SetupBackButton();
        }

        /// <summary>
        /// Editing mode shows a close indicator in place of the back arrow.
        /// </summary>
        void SetupBackButton()
        {
            if (ViewModel.IsEditingMode)
            {
                SupportActionBar.SetUpAsCloseIndicator();
                return;
            }

            SupportActionBar.SetUpBackIndicator();
        }

        public override void OnBackPressed()
        {
            // In editing mode, back aborts editing and keeps the activity open.
            if (ViewModel.IsEditingMode)
            {
                Commands.Dispatch(ViewModel.AbortEditingModeCommand);
                return;
            }

            base.OnBackPressed();
        }
    }
}
