using System;
using System.Collections.Generic;
using System.Web;
using Torvitec.Core;

namespace Torvitec.BleApp.Core.Models.AppLinks
{
    /// <summary>
    /// The payload an app link carries.
    /// </summary>
    public interface IAppLinkPayload
    {
    }

    /// <summary>
    /// Base of the app link kinds: kind, path identifiers and the view model opening the link.
    /// </summary>
    public abstract class BaseAppLinkInfo : IAppLinkInfo
    {
        protected BaseAppLinkInfo(WellknownAppLinkKind kind, ISet<string> identifiers, Type viewModelType)
        {
            Guard.NotNull(identifiers, nameof(identifiers));
            Guard.NotNull(viewModelType, nameof(viewModelType));

            Kind = kind;
            Identifiers = identifiers;
            ViewModelType = viewModelType;
        }

        public WellknownAppLinkKind Kind { get; }

        public ISet<string> Identifiers { get; }

        public Type ViewModelType { get; }

        public abstract IAppLinkPayload ParsePayload(ReadOnlySpan<char> path, Uri unparsedAppLink);

        public abstract void FormatPayload(IAppLinkPayload payload, UriBuilder uriBuilder);

        /// <summary>
        /// Appends the kind's first identifier and the given segment to the builder's path.
        /// </summary>
        protected void AppendPath(UriBuilder uriBuilder, string segment)
        {
            uriBuilder.Path = uriBuilder.Path.TrimEnd('/') + "/" + Identifiers.First() + "/" + Uri.EscapeDataString(segment);
        }

        /// <summary>
        /// The first path segment of the payload; an empty one is refused.
        /// </summary>
        protected static string FirstSegment(ReadOnlySpan<char> path)
        {
            var separator = path.IndexOf('/');
            var segment = Uri.UnescapeDataString((separator == -1 ? path : path.Slice(0, separator)).ToString());
            if (string.IsNullOrWhiteSpace(segment))
            {
                throw new FormatException("The app link has no payload");
            }

            return segment;
        }
    }

    /// <summary>
    /// A key shared with someone: the share token it is stored under and the names given to it.
    /// </summary>
    public class KeyInvite : IAppLinkPayload
    {
        public KeyInvite(string token, string keyName, string applianceName)
        {
            Guard.NotNullOrWhiteSpace(token, nameof(token));

            Token = token;
            KeyName = keyName;
            ApplianceName = applianceName;
        }

        public string Token { get; }

        public string KeyName { get; }

        public string ApplianceName { get; }

        public override string ToString() => $"key invite {Token}";
    }

    /// <summary>
    /// Link of a shared key: "sharedkey/{token}?key={key name}&amp;appliance={appliance name}",
    /// opened by the key fetch screen.
    /// </summary>
    public class SharedKeyAppLinkInfo : BaseAppLinkInfo
    {
        private const string KeyNameQuery = "key";
        private const string ApplianceNameQuery = "appliance";

        public SharedKeyAppLinkInfo() : base(
            WellknownAppLinkKind.SharedKey,
            new HashSet<string> { "sharedkey" },
            typeof(ViewModels.KeyFetchViewModel))
        {
        }

        public override IAppLinkPayload ParsePayload(ReadOnlySpan<char> path, Uri unparsedAppLink)
        {
            var query = HttpUtility.ParseQueryString(unparsedAppLink.Query);
            return new KeyInvite(FirstSegment(path), query.Get(KeyNameQuery), query.Get(ApplianceNameQuery));
        }

        public override void FormatPayload(IAppLinkPayload payload, UriBuilder uriBuilder)
        {
            var invite = (KeyInvite)payload;
            AppendPath(uriBuilder, invite.Token);

            var query = HttpUtility.ParseQueryString(string.Empty);
            query[KeyNameQuery] = invite.KeyName;
            query[ApplianceNameQuery] = invite.ApplianceName;
            uriBuilder.Query = query.ToString();
        }
    }

    /// <summary>
    /// Link triggering a channel: "executechannel/{device id}/{device action}", opened by the
    /// appliance list with the link as its parameter, which triggers the channel once the
    /// appliance connects.
    /// </summary>
    public class ExecuteChannelAppLinkInfo : BaseAppLinkInfo
    {
        public ExecuteChannelAppLinkInfo() : base(
            WellknownAppLinkKind.ExecuteChannel,
            new HashSet<string> { "executechannel" },
            typeof(ViewModels.ApplianceListViewModel))
        {
        }

        public override IAppLinkPayload ParsePayload(ReadOnlySpan<char> path, Uri unparsedAppLink)
        {
            var separator = path.IndexOf('/');
            if (separator == -1)
            {
                throw new FormatException("The app link names no channel");
            }

            var deviceId = Guid.Parse(path.Slice(0, separator));
            var action = (SAL.BlueConnect.API.Devices.DeviceAction)uint.Parse(FirstSegment(path.Slice(separator + 1)));
            return new Commands.ExecuteChannel(deviceId, action, Torvitec.App.Core.Interfaces.ChannelExecutionSource.ShortcutPhone);
        }

        public override void FormatPayload(IAppLinkPayload payload, UriBuilder uriBuilder)
        {
            var request = (Commands.ExecuteChannel)payload;
            AppendPath(uriBuilder, request.ApplianceDeviceId.ToString());
            uriBuilder.Path += "/" + (uint)request.ChannelAction;
        }
    }
}
