/*
 * Kind of in-app message, with explicit values 0 to 2.
 */
namespace Torvitec.App.Core.Models.InAppMessage
{
    public enum InAppMessageType
    {
        PushNotification = 0,
        Warning = 1,
        Information = 2
    }
}
