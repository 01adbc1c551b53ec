/*
 * Title and message handed to the alert page when navigating to it.
 */
namespace Torvitec.BlueControl.Core.Views.Alert
{
    public class AlertConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
    }
}
