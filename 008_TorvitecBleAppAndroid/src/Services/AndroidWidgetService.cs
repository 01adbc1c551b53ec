/*
 * Android side of the shared widget service: the base class receives widget events, and the
 * overrides here pass them to AppWidgetHelper with the stored context.
 */
using Android.Content;
using Torvitec.App.Core.Interfaces;
using Torvitec.BleApp.Android.Widget;
using Torvitec.BleApp.Core.Services;
using Torvitec.Core;
using MvvmCross.Plugin.Messenger;

namespace Torvitec.BleApp.Android.Services
{
    public class AndroidWidgetService : AppWidgetService
    {
        /// <summary>
        /// Set only by the constructor taking a context; every widget call passes it to
        /// AppWidgetHelper.
        /// </summary>
        private readonly Context _context;

        public AndroidWidgetService(IMvxMessenger messageBus) : base(messageBus)
        {
        }

        public AndroidWidgetService(IMvxMessenger messageBus, Context context) : base(messageBus)
        {
            Guard.NotNull(context, nameof(context));
            this._context = context;
        }

        public override void DisableAllWidgets()
        {
            AppWidgetHelper.DisableAllWidgets(this._context);
        }

        public override void UpdateWidget(IAppliance appliance, WidgetUpdateOperation operation)
        {
            // Other operation values are ignored.
            if (operation == WidgetUpdateOperation.ApplianceRename)
            {
                // A rename refreshes the stored widget data for that appliance; a deletion
                // disables widgets by the appliance's DeviceId.
                AppWidgetHelper.UpdateWidgetDataForDevice(this._context, appliance);
            }
            else if (operation == WidgetUpdateOperation.ApplianceDeletion)
            {
                AppWidgetHelper.DisableWidgetByDeviceId(this._context, appliance.DeviceId);
            }
        }
    }
}
