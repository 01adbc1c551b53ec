/*
 * Wraps an IAppLink as a navigation argument; Guard rejects null at construction, so AppLink is
 * never null afterwards.
 */
using Torvitec.BleApp.Core.Models.AppLinks;
using Torvitec.Core;

namespace Torvitec.BleApp.Core.Models.ViewModelParameters
{
    /// <summary>
    /// Parameter structure for passing navigation arguments
    /// </summary>
    public class AppLinkParameter
    {
        public IAppLink AppLink { get; }

        public AppLinkParameter(IAppLink appLink)
        {
            Guard.NotNull(appLink, nameof(appLink));
            this.AppLink = appLink;
        }
    }
}
