/*
 * Kinds of widget update: an appliance rename or deletion, or a channel name change.
 */
namespace Torvitec.BleApp.Core.Services
{
    public enum WidgetUpdateOperation
    {
        ApplianceRename,
        ApplianceDeletion,
        ChannelNameChanged,
    }
}
