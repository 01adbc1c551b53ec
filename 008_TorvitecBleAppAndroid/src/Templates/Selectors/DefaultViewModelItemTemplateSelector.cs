/*
 * Lists which view holder class and cell layout the recyclers use for each item view model, and
 * hands that list to the shared template selector base class. Each entry pairs a view model type
 * with a holder type and a layout resource. The parameterless constructor uses this default list;
 * the other constructor accepts any collection, for example the default list extended by a
 * subclass.
 */
using Torvitec.App.Android.Views.ViewHolders;
using Torvitec.App.Core.ViewModels.SimpleImageTextline;
using Torvitec.App.Android.Templates.Selectors;
using Torvitec.BleApp.Android.Views.ViewHolders;
using Torvitec.BleApp.Core.ViewModels;
using Torvitec.BleApp.Core.ViewModels.Contacts;
using Torvitec.BleApp.Core.ViewModels.DiagnosticsData;
using Torvitec.App.Core.ViewModels;
using Torvitec.App.Core.ViewModels.InAppMessage;
using Torvitec.App.Core.Views.Selectors;
using MvvmCross.DroidX.RecyclerView;

namespace Torvitec.BleApp.Android.Templates.Selectors
{
    public class DefaultViewModelItemTemplateSelector : Torvitec.App.Android.Templates.Selectors.DefaultViewModelItemTemplateSelector
    {
        /// <summary>
        /// Static so the parameterless constructor can pass its result to this(...), where instance
        /// members cannot be used; protected so subclasses can start from the same list.
        /// </summary>
        protected static ViewMappingCollection<ViewHolderMapping> CreateDefaultMapping()
        {
            // Several view models share a holder. The two diagnostics view models use the same
            // holder and layout, and the single and dual device parameter view models both use
            // DeviceParameterItemViewHolder with one layout, so that holder must handle both.
            var mapping = new ViewMappingCollection<ViewHolderMapping>
            {
                new ViewHolderMapping<ApplianceItemViewModel, ApplianceViewHolder>(Resource.Layout.cellview_appliance_item),
                new ViewHolderMapping<KeyItemViewModel, KeyViewHolder>(Resource.Layout.cellview_key_item),
                new ViewHolderMapping<UserAccessLevelHeaderViewModel, UserAccessLevelViewHolder>(Resource.Layout.cellview_user_access_level_header),
                new ViewHolderMapping<ProductViewModel, ProductViewHolder>(Resource.Layout.cellview_product_item),
                new ViewHolderMapping<KeyContingentViewModel, KeyContingentViewHolder>(Resource.Layout.cellview_key_contigent_item),
                new ViewHolderMapping<ChannelSwitchItemViewModel, ChannelSwitchViewHolder>(Resource.Layout.cellview_channel_switch),
                new ViewHolderMapping<DiagnosticsItemViewModel, DiagnosticsItemViewHolder>(Resource.Layout.cellview_diagnostics_item),
                new ViewHolderMapping<DiagnosticsItemServiceViewModel, DiagnosticsItemViewHolder>(Resource.Layout.cellview_diagnostics_item),
                new ViewHolderMapping<ContactDetailCellViewModel, ContactDataViewHolder>(Resource.Layout.cellview_contact_data),
                new ViewHolderMapping<PurchaseItemViewModel, KeyProductValidationViewHolder>(Resource.Layout.cellview_key_info),
                new ViewHolderMapping<ChannelItemViewModel, ChannelItemViewHolder>(Resource.Layout.cellview_channel_item),
                new ViewHolderMapping<SimpleImageTextlineCellViewModel, SimpleImageTextlineViewHolder>(Resource.Layout.cellview_simple_image_textline),
                new ViewHolderMapping<Torvitec.App.Core.ViewModels.BubbleViewModel, BubbleViewHolder>(Resource.Layout.cellview_bubble),
                new ViewHolderMapping<DeviceLogItemViewModel, DeviceLogViewHolder>(Resource.Layout.cellview_device_log_item),
                new ViewHolderMapping<DeviceParameterItemViewModel, DeviceParameterItemViewHolder>(Resource.Layout.cellview_device_parameter_item),
                new ViewHolderMapping<DualDeviceParameterItemViewModel, DeviceParameterItemViewHolder>(Resource.Layout.cellview_device_parameter_item),                
                new ViewHolderMapping<InAppMessageItemViewModel, InAppMessageItemViewHolder>(Resource.Layout.cellview_in_app_message),
            };

            // A new collection is built on each call, so changing one selector's mapping leaves
            // the others alone.
            return mapping;
        }

        public DefaultViewModelItemTemplateSelector() : this(CreateDefaultMapping()) { }
        public DefaultViewModelItemTemplateSelector(ViewMappingCollection<ViewHolderMapping> mapping) : base(mapping) { }

    }
}
