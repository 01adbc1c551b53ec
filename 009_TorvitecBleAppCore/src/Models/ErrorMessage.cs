/*
 * Immutable pair of error title and body; the constructor rejects null for either, and neither can
 * be changed afterwards.
 */
using SAL.BlueConnect.API.Devices;
using Torvitec.App.Core.Interfaces;
using Torvitec.Core;

namespace Torvitec.BleApp.Core.Models
{
    public class ErrorMessage
    {
        public string Title { get; }
        public string Body { get; }

        public ErrorMessage(string title, string body)
        {
            Guard.NotNull(title, nameof(title));
            Guard.NotNull(body, nameof(body));

            Title = title;
            Body = body;
        }   
    }
}
