/*
 * Converts between app link URIs and parsed app links in both directions, and finds the view model
 * type that a parsed link opens.
 */
using System;

using Torvitec.BleApp.Core.Models.AppLinks;


namespace Torvitec.BleApp.Core.Services
{
    public interface IAppLinkService
    {
        IAppLink ParseAppLink(Uri unparsedAppLink);

        Type ResolveViewModelForAppLink(IAppLink parsedAppLink);
        Uri FormatAppLink(IAppLink appLink);
    }
}
