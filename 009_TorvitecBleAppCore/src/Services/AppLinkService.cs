/*
 * Parses app link URIs into a kind and payload, finds the view model type for a parsed link, and
 * turns a link back into a URI. Parsing strips one leading slash from the absolute path, then
 * takes slash-separated segments one at a time until a segment matches the identifier of a
 * registered kind. The rest of the path goes to that kind's payload parser. Every parse failure is
 * logged as a warning and thrown as NotSupportedException. The three known kinds are built through
 * the IoC provider once, in the constructor, and are shared by all three public operations.
 */
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.App.Core.Interfaces;
using Torvitec.BleApp.Core.Configurations;
using Torvitec.BleApp.Core.Extensions.Library;
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Models.AppLinks;
using Torvitec.BleApp.Core.Models.Settings;
using Torvitec.Core;
using Microsoft.Extensions.Logging;
using MvvmCross.IoC;
using System;

namespace Torvitec.BleApp.Core.Services;

public class AppLinkService : IAppLinkService
{
    public const char SeparatorChar = '/';

    private readonly AppLinkInfoList _appLinkKinds;

    private readonly IApplicationConfiguration _applicationConfiguration;
    private readonly ILogger _logger;

    public AppLinkService(IApplicationConfiguration applicationConfiguration, IMvxIoCProvider ioCProvider, ILogger logger)
    {
        Guard.NotNull(applicationConfiguration, nameof(applicationConfiguration));
        Guard.NotNull(ioCProvider, nameof(ioCProvider));
        Guard.NotNull(logger, nameof(logger));

        _applicationConfiguration = applicationConfiguration;
        _logger = logger;
        _appLinkKinds = new AppLinkInfoList
        {
            ioCProvider.IoCConstruct<SharedKeyAppLinkInfo>(),
            ioCProvider.IoCConstruct<ExecuteChannelAppLinkInfo>(),
            ioCProvider.IoCConstruct<InAppMessageAppLinkInfo>()
        };
    }

    public IAppLink ParseAppLink(Uri unparsedAppLink)
    {
        Guard.NotNull(unparsedAppLink, nameof(unparsedAppLink));

        _logger.LogTrace("Parsing app link for uri {0}", unparsedAppLink);
        var unparsedPath = SpanForUriPath(unparsedAppLink);

        WellknownAppLinkKind kind;
        IAppLinkPayload payload;

        IAppLinkInfo linkInfo;
        string unparsedAppLinkKind = null;
        do
        {
            // Segments in front of the first recognized identifier are skipped. For "x/y/z" where
            // only "y" is known, "x" is dropped and "z" is left for the payload. If nothing
            // matches, the loop stops once the path is used up.
            unparsedAppLinkKind =  new string(SlicePathPart(ref unparsedPath).ToArray());

            linkInfo = _appLinkKinds.ByKindIdentifier(unparsedAppLinkKind);
        }
        while (linkInfo is null && unparsedPath.Length > 0);

        if (linkInfo is null)
        {
            throw NewParseFailure($"The uri path \"{unparsedAppLink.AbsolutePath}\" does not correspondent to a wellknown app link kind", unparsedAppLink);
        }

        kind = linkInfo.Kind;

        // Any exception from the kind's payload parser is rethrown as NotSupportedException
        // carrying only its message, so the original exception type and stack trace are not kept.
        try
        {
            payload = linkInfo.ParsePayload(unparsedPath, unparsedAppLink);
        }
        catch (Exception e)
        {
            throw NewParseFailure(e.Message, unparsedAppLink);
        }

        _logger.LogTrace("Parsed the app link for uri {0} as kind {1} with payload {2}", unparsedAppLink, kind, payload);

        return new AppLink(kind, payload);
    }

    public Type ResolveViewModelForAppLink(IAppLink parsedAppLink)
    {
        Guard.NotNull(parsedAppLink, nameof(parsedAppLink));

        var appLinkInfo = _appLinkKinds.ByKind(parsedAppLink.Kind);
        if (appLinkInfo == null)
            throw new ArgumentException($"Unable to find a view model type for app link {parsedAppLink}");
        return appLinkInfo.ViewModelType;
    }

    public Uri FormatAppLink(IAppLink appLink)
    {
        var info = _appLinkKinds.ByKind(appLink.Kind);
        // Starts from the configured base URI and lets the kind's info write the payload into the
        // builder.
        var builder = new UriBuilder(_applicationConfiguration.AppLinkBaseUri);
        info.FormatPayload(appLink.Payload, builder);
        
        return builder.Uri;
    }

    /// <summary>
    /// Only one leading slash is removed. A path of just "/" becomes empty here, so the first
    /// segment tried is "".
    /// </summary>
    private ReadOnlySpan<char> SpanForUriPath(Uri unparsedAppLink)
    {
        ReadOnlySpan<char> path = unparsedAppLink.AbsolutePath.AsSpan();

        if (path.IsEmpty) throw NewParseFailure("The path of the given uri is empty", unparsedAppLink);

        if (path[0] == SeparatorChar)
            path = path.Slice(1);
        return path;
    }

    /// <summary>
    /// Returns the text before the first separator and moves the path past it. "a/b/c" returns "a"
    /// and leaves "b/c". With no separator, the whole path is returned and the path becomes empty.
    /// "a/" returns "a" and also leaves an empty path.
    /// </summary>
    private ReadOnlySpan<char> SlicePathPart(ref ReadOnlySpan<char> path)
    {
        var foundSeparatorIndex = path.IndexOf(SeparatorChar);
        ReadOnlySpan<char> returnValue;
        if (foundSeparatorIndex == -1)
        {
            returnValue = path;
            path = ReadOnlySpan<char>.Empty;
        }
        else
        {
            returnValue = path.Slice(0, foundSeparatorIndex);
            path = path.Slice(foundSeparatorIndex + 1);
        }

        return returnValue;
    }

    /// <summary>
    /// Returns the exception instead of throwing it, so callers write "throw NewParseFailure(...)".
    /// The warning is logged on every call.
    /// </summary>
    private Exception NewParseFailure(string message, Uri unparsedAppLink)
    {
        _logger.LogWarning("Failed to parse the app link for uri {0}: {1}", unparsedAppLink, message);
        return new NotSupportedException(message);
    }
}
