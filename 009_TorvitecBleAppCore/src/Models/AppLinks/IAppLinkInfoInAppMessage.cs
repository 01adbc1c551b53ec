using System;
using System.Collections.Generic;

namespace Torvitec.BleApp.Core.Models.AppLinks
{
    /// <summary>
    ///     Represents app link info of a specific view model which is therefore responsible
    ///     for app links of type one and type two.
    /// </summary>
    public interface IAppLinkInfoInAppMessage
    {
        /// <summary>
        ///     The kind of the app link.
        /// </summary>
        WellknownAppLinkKind Kind { get; }

        /// <summary>
        ///     The identifiers used in the app link path.
        /// </summary>
        ISet<string> Identifiers { get; }

        /// <summary>
        ///     The view model type.
        /// </summary>
        Type ViewModelType { get; }

        /// <summary>
        ///     Parses the payload from the given app link.
        /// </summary>
        /// <param name="path">The path of the app link.</param>
        /// <param name="unparsedAppLink">The full path of the app link.</param>
        /// <returns>A payload parsed from the unparsed app link.</returns>
        IAppLinkPayload ParsePayload(ReadOnlySpan<char> path, Uri unparsedAppLink);

        /// <summary>
        ///     Formats the payload including query to an app link.
        /// </summary>
        /// <param name="payload">The payload that should be represented within the app link.</param>
        /// <param name="uriBuilder">The <see cref="UriBuilder"/> instance that should be used to construct the final app link.</param>
        void FormatPayload(IAppLinkPayload payload, UriBuilder uriBuilder);
    }
}
