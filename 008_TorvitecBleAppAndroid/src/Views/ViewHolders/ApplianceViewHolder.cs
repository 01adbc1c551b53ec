/*
 * A RecyclerView view holder for one appliance card. UpdateViewReferences finds the card's child
 * views, and CreateBindings binds them to ApplianceItemViewModel, so those views must be found
 * first or the bindings target null. The card shows the device name, error hints, gate and battery
 * state icons, and a nested channel list. The channel list can be reordered by dragging. Moves
 * reach OnItemMoved through the adapter and become a ReorderChannelsCommand carrying the
 * priorities of the two channels involved. When ChannelsAreVisible is false, the channel list is
 * dimmed and disabled and the card's elevation is lowered.
 */
using System;
using Android.Runtime;
using Android.Views;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.RecyclerView.Widget;
using Android.Widget;
using Torvitec.BleApp.Core.ViewModels;
using Torvitec.BleApp.Core.Views;
using Torvitec.App.Android.Views.ViewHolders;
using Torvitec.App.Core.Binding.BindingContext;
using Torvitec.App.Core.Converters;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Converters;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using Torvitec.BleApp.Android.Views.RecyclerViewHelper;
using Torvitec.BleApp.Android.Converters;

namespace Torvitec.BleApp.Android.Views.ViewHolders
{
    public class ApplianceViewHolder : BaseViewHolder<ApplianceItemViewModel>, IOnItemMoveListener
    {
        /// <summary>
        /// Provides drag-to-reorder on the channel list. It is kept in a field so Dispose can
        /// release it.
        /// </summary>
        private ItemTouchHelper _mItemTouchHelper;
        private TextView NameView { get; set; }
        private MvxRecyclerView ChannelsContainer { get; set; }
        private ConstraintLayout ApplianceContainer { get; set; }
        private FrameLayout ChannelsParentCell { get; set; }

        private TextView ErrorText { get; set; }
        private LinearLayout ErrorCell { get; set; }
        private ImageView ErrorIcon { get; set; }


        private ImageView OpeningStateIcon { get; set; }
        private ImageView BatteryStateIcon { get; set; }
        private TextView OpeningProgressValue { get; set; }
        private LinearLayout GateStateView { get; set; }

        public LayoutInflater LayoutInflater { get; set; }

        public ApplianceViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView, context)
        {
        }

        public ApplianceViewHolder(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership)
        {
        }

        protected override void UpdateViewReferences()
        {
            this.NameView = this.FindViewById<TextView>(Resource.Id.raw_appliance_label);
            this.ChannelsContainer = this.FindViewById<MvxRecyclerView>(Resource.Id.raw_appliance_channel_items);
            this.ChannelsParentCell = this.FindViewById<FrameLayout>(Resource.Id.raw_appliance_channel_items_container);
            this.ApplianceContainer = this.FindViewById<ConstraintLayout>(Resource.Id.raw_appliance_container);
            this.ErrorText = this.FindViewById<TextView>(Resource.Id.raw_appliance_error_text);
            this.ErrorCell = this.FindViewById<LinearLayout>(Resource.Id.raw_appliance_error_cell);
            this.ErrorIcon = this.FindViewById<ImageView>(Resource.Id.raw_appliance_error_icon);
            this.OpeningStateIcon = this.FindViewById<ImageView>(Resource.Id.raw_appliance_gate_state_icon);
            this.OpeningProgressValue = this.FindViewById<TextView>(Resource.Id.raw_appliance_gate_state_value);
            this.GateStateView = this.FindViewById<LinearLayout>(Resource.Id.raw_appliance_gate_state);

            this.BatteryStateIcon = this.FindViewById<ImageView>(Resource.Id.raw_appliance_battery_state_icon);
        }

        protected override void CreateBindings()
        {
            this.CreateBindingSet<ApplianceViewHolder, ApplianceItemViewModel>().Apply(set =>
            {
                set.Bind(this.NameView).To(vm => vm.DeviceName);

                // A tap anywhere on the card opens the item's details.
                set.Bind(this.ApplianceContainer).For(v => v.BindClick()).To(vm => vm.ShowItemDetailsCommand);

                set.Bind(this.ErrorText).To(vm => vm.ErrorText);
                set.Bind(this.ErrorIcon).For(i => i.BindDrawableName()).To(vm => vm.IconName);
                set.Bind(this.ErrorCell).For(v => v.BindVisible()).To(vm => vm.ShowErrorHints);

                // The flag is turned into one of two alpha values, 1 or 0.12, so hidden channels
                // stay faintly visible instead of vanishing.
                set.Bind(this.ChannelsContainer).For(v => v.Alpha).To(vm => vm.ChannelsAreVisible).WithConversion(new BooleanToFloatValueConverter(1f, 0.12f));

                // The card's elevation follows the same flag, switching between the default and
                // the reduced card elevation.
                set.Bind(this.ItemView).For(v => v.Elevation).To(vm => vm.ChannelsAreVisible).WithConversion(new BooleanToFloatValueConverter(Dimensions.CardViewDefaultElevationPixel, Dimensions.CardViewReducedElevationPixel));

                // The adapter gets its own binding context, built from the item view's context and
                // this holder's layout inflater. It receives this holder as its move listener and
                // the channels as they are now, so ViewModel must already be set at this point.
                var recyclerAdapter = new RecyclerAdapter(new MvxAndroidBindingContext(ItemView.Context, ((IMvxAndroidBindingContext)BindingContext).LayoutInflaterHolder), this, ViewModel.VisibleDeviceChannels);
                // The callback wraps the adapter so that drag gestures reach it.
                var callback = new SimpleItemTouchHelperCallback(recyclerAdapter);
                _mItemTouchHelper = new ItemTouchHelper(callback);
                // Setting the adapter before the ItemsSource binding below means the bound channel
                // list feeds this adapter.
                ChannelsContainer.Adapter = recyclerAdapter;
                _mItemTouchHelper.AttachToRecyclerView(ChannelsContainer);

                set.Bind(this.ChannelsContainer).For(a => a.ItemsSource).To(vm => vm.VisibleDeviceChannels);
                // Disabling the list when channels are hidden turns off interaction with the
                // dimmed channels.
                set.Bind(this.ChannelsContainer).For(v => v.Enabled).To(vm => vm.ChannelsAreVisible);

                // The gate and battery icons are chosen by converters from the parameter objects.
                // OneWay means changes only flow from the view model to the view.
                set.Bind(this.OpeningStateIcon).For(v => v.BindDrawableName()).To(vm => vm.GateParameters).WithConversion(new AndroidGateStateToIconConverter()).OneWay();
                set.Bind(this.OpeningProgressValue).To(vm => vm.GateClosingProgress);
                set.Bind(this.GateStateView).For(v => v.BindVisible()).To(vm => vm.GateStateVisible);

                //bind battery state
                set.Bind(this.BatteryStateIcon).For(v => v.BindDrawableName()).To(vm => vm.BatteryParameters).WithConversion(new AndroidBatteryStateToIconConverter()).OneWay();
                set.Bind(this.BatteryStateIcon).For(v => v.BindVisible()).To(vm => vm.BatteryStateVisible);

            });
        }

        public void OnItemMoved(int oldPosition, int newPosition)
        {
            // Positions are turned into the priorities of the channels currently at those
            // positions. For example, dragging from position 0 (priority 5) to position 2
            // (priority 7) runs the command with (5, 7). Both positions must be within
            // VisibleDeviceChannels.
            ViewModel.ReorderChannelsCommand.Execute((ViewModel.VisibleDeviceChannels[oldPosition].Priority, ViewModel.VisibleDeviceChannels[newPosition].Priority));
        }

        protected override void Dispose(bool disposing)
        {
            // The nested list and the touch helper are released after the base holder. The null
            // checks cover holders whose views or bindings were never set up.
            base.Dispose(disposing);
            ChannelsContainer?.Dispose();
            _mItemTouchHelper?.Dispose();
        }
    }
}
