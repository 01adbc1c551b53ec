/*
 * Shows the Bluetooth devices in range and binds its views to DiscoverDevicesInRangeViewModel
 * through MvvmCross. UpdateViewReferences looks up the views, and the bindings in CreateBindings
 * then use those fields. NewViewMappingCollection tells the adapter which view holder and layout
 * draws each item view model type. These types are labels, real devices, mock devices and the
 * header. An options menu item shows ShouldDisplayMocks as its checked state, and tapping it
 * dispatches the command that toggles it.
 */
using Android.App;
using Android.Widget;
using MvvmCross.Binding.Combiners;

using AndroidX.AppCompat.App;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.DroidX.RecyclerView;
using Android.Views;

using MvvmCross.Platforms.Android.Presenters.Attributes;
using Torvitec.BlueControl.Core.Discovery;
using Torvitec.BlueControl.Android.Views.ViewHolders;
using Torvitec.BlueControl.Core.ViewModels.Headers;
using Torvitec.BlueControl.Core.ViewModels.ListItems;
using SAL.BlueConnect.API.Devices.BluetoothDevice.Interfaces;
using AndroidX.CoordinatorLayout.Widget;
using Torvitec.App.Core.Views.Selectors;
using Android.Runtime;
using Torvitec.App.Android.Templates.Selectors;
using Torvitec.Core.Input;
using Torvitec.App.Core.Binding;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.App.Android.Adapters;
using System;
using Torvitec.Core.Diagnostics;

namespace Torvitec.BlueControl.Android.Activities
{
    [MvxActivityPresentation]
    [Activity(Theme = "@style/AppTheme")]
    [Register("com.example.customers.torvitec.bluecontrol.DiscoverDevicesInRangeActivity")]
	public class DiscoverDevicesInRangeActivity : ListBaseActivity<DiscoverDevicesInRangeViewModel>
    {
        /// <summary>
        /// Backing field for the RecyclerView override. It stays null until UpdateViewReferences
        /// assigns it.
        /// </summary>
        protected MvxRecyclerView _recyclerView;

        /// <summary>
        /// Layout used for the HeaderViewModel mapping in NewViewMappingCollection.
        /// </summary>
        int HeaderLayout => Resource.Layout.header_in_range;

        protected View LoadingView { get; set; }
        protected ProgressBar ToolbarActivityIndicator { get; set; }

        protected ViewGroup BluetoothErrorContainer { get; set; }
        protected TextView BluetoothError { get; set; }
        protected TextView BluetoothErrorDescription { get; set; }
        protected Button BluetoothErrorButton { get; set; }

        protected IMenuItem ToggleMenuItem { get; set; }

        protected override MvxRecyclerView RecyclerView => _recyclerView;

        protected override int ContentLayout => Resource.Layout.activity_discover_devices_in_range;

        /// <summary>
        /// Only this parameterless constructor registers the instance with LeakDetection. The
        /// JNI-handle constructor below, used when Android wraps an existing Java object, does not.
        /// </summary>
        public DiscoverDevicesInRangeActivity() { LeakDetection.Default.Track(this); }
        public DiscoverDevicesInRangeActivity(IntPtr ptr, JniHandleOwnership ownership) : base(ptr, ownership) { }

        protected override void UpdateViewReferences()
        {
            base.UpdateViewReferences();
            // Each lookup goes through SafeFindViewById, and the result is kept in a property so
            // the bindings can target it.
            LoadingView = SafeFindViewById<View>(Resource.Id.Loading);
            ToolbarActivityIndicator = SafeFindViewById<ProgressBar>(Resource.Id.ToolbarActivityIndicator);

            _recyclerView = SafeFindViewById<MvxRecyclerView>(Resource.Id.RecyclerView);

            BluetoothErrorContainer = SafeFindViewById<ViewGroup>(Resource.Id.BluetoothErrorContainer);
            BluetoothError = SafeFindViewById<TextView>(Resource.Id.BluetoothError);
            BluetoothErrorDescription = SafeFindViewById<TextView>(Resource.Id.BluetoothErrorDescription);
            BluetoothErrorButton = SafeFindViewById<Button>(Resource.Id.BluetoothErrorButton);

        }

        protected override void CreateBindings()
        {
            base.CreateBindings();

            // Each binding below is added to this set and takes effect when set.Apply() runs at
            // the end of the method.
            var set = this.CreateBindingSet<DiscoverDevicesInRangeActivity, DiscoverDevicesInRangeViewModel>(ViewModel);

            set.Bind(SupportActionBar)
                .For(v => v.Title)
                .To(vm => vm.Title)
                .OneWay();

            set.Bind(Adapter)
                .For(v => v.ItemsSource)
                .To(vm => vm.DeviceViewModels)
                .OneWay();

            set.Bind(Adapter)
                .For(m => m.ItemClick)
                .To(vm => vm.ItemClickResultCommand)
                .OneWay();

            // HeaderViewModel is a single object. It goes through SingleItemListValueConverter
            // before it reaches the adapter's HeadersSource.
            set.Bind(Adapter)
                .For(m => m.HeadersSource)
                .To(vm => vm.HeaderViewModel)
                .WithConversion(new Torvitec.App.Core.Converters.SingleItemListValueConverter())
                .OneWay();

            // These three bindings share HasItems. While HasItems is false, the loading view
            // shows, and the list and the toolbar spinner are hidden. Once items exist, the
            // loading view hides, and the list and the toolbar spinner appear.
            set.Bind(LoadingView)
                .For(v => v.BindHidden())
                .To(vm => vm.HasItems)
                .OneWay();

            set.Bind(RecyclerView)
                .For(v => v.BindVisible())
                .To(vm => vm.HasItems)
                .OneWay();

            set.Bind(ToolbarActivityIndicator)
                .For(v => v.BindVisible())
                .To(vm => vm.HasItems)
                .OneWay();

            // ValueCombiners.Not inverts IsFullyAvailable. The error panel is visible exactly when
            // Bluetooth is not fully available. For example, IsFullyAvailable false gives visible
            // true.
            set.Bind(BluetoothErrorContainer)
                .For(v => v.BindVisible())
                .ByCombining(ValueCombiners.Not, vm => vm.BleAvailability.IsFullyAvailable)
                .OneWay();

            set.Bind(BluetoothError)
                .To(vm => vm.BleUnavailableMessage)
                .OneWay();

            // The description and the button's visibility, text and command all read from
            // BleAvailability.CurrentWarning, so they change together when the warning changes.
            set.Bind(BluetoothErrorDescription)
                .To(vm => vm.BleAvailability.CurrentWarning.Message)
                .OneWay();

            set.Bind(BluetoothErrorButton)
                .For(v => v.BindVisible())
                .To(vm => vm.BleAvailability.CurrentWarning.UserResolvable)
                .OneWay();

            set.Bind(BluetoothErrorButton)
                .For(v => v.Text)
                .To(vm => vm.BleAvailability.CurrentWarning.ResolveMessage)
                .OneWay();

            // With no For clause, this binding uses the button's default target for
            // ResolveCommand.
            set.Bind(BluetoothErrorButton)
                .To(vm => vm.BleAvailability.CurrentWarning.ResolveCommand)
                .OneWay();

            set.Apply();
        }

        protected override ViewMappingCollection<ViewHolderMapping> NewViewMappingCollection()
        {
            var viewHolderMappingCollection = new ViewMappingCollection<ViewHolderMapping>();

            // Device-typed label items use the centered label layout.
            viewHolderMappingCollection.Add(
                new ViewHolderMapping<LabelItemViewModel<IDevice>, LabelItemViewHolder>(Resource.Layout.holder_label_item_centered)
            );

            viewHolderMappingCollection.Add(
                new ViewHolderMapping<ConnectableDeviceViewModel,
                                      DeviceViewHolder>(Resource.Layout.holder_device_in_range_item)
            );

            // Mock devices use the same DeviceViewHolder and layout as real connectable devices,
            // so they look the same in the list.
            viewHolderMappingCollection.Add(
                new ViewHolderMapping<ConnectableMockDeviceViewModel,
                                      DeviceViewHolder>(Resource.Layout.holder_device_in_range_item)
            );

            viewHolderMappingCollection.Add(
                new ViewHolderMapping<HeaderViewModel,
                                      HeaderViewHolder>(HeaderLayout)
            );

            return viewHolderMappingCollection;
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            base.OnCreateOptionsMenu(menu);

            MenuInflater.Inflate(Resource.Menu.discover_devices_in_range_menu, menu);

            // The item found here is the same id that OnOptionsItemSelected handles.
            ToggleMenuItem = menu.FindItem(Resource.Id.TestOption);

            // Disposing the set at the end of the using block applies its binding. This takes the
            // place of the explicit Apply call used in CreateBindings.
            using (var set = this.CreateBindingSet<DiscoverDevicesInRangeActivity, DiscoverDevicesInRangeViewModel>(ViewModel))
            {
                set.Bind(ToggleMenuItem)
                    .For("MenuItemChecked")
                    .To(vm => vm.ShouldDisplayMocks)
                    .OneWay();
            }

            // Returning true lets the inflated menu be displayed.
            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int itemId = item.ItemId;

            // Only the mock-display toggle is handled here. Any other id returns false without
            // calling the base implementation.
            if ( itemId == Resource.Id.TestOption)
            {
                ViewModel.ToggleDisplayMocksCommand.Dispatch();
                return true;
            }

            return false;
        }

    }
}
