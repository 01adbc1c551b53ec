/*
 * Feed entry for a device warning. Message priority maps to EventType.Message and every other
 * priority to Error. It exposes the main and sub group, flags the view binds to for sub warnings
 * and hints, and a command that navigates to the detail page with the full warning. Equality uses
 * only the main group, the sub group and the timestamp, so the hint and priority do not affect it.
 */
using System;
using System.Threading.Tasks;
using Torvitec.BlueControl.Core.Device.Api.Warnings;
using Torvitec.Core;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.ViewModels {

    public class WarningEventViewModel : EventViewModel, IEquatable<WarningEventViewModel> {
        private IMvxAsyncCommand _showDetailedInformationCommand;
        private readonly IMvxNavigationService _navigationService;
        private readonly WarningInformation _warningInformation;

        public WarningEventViewModel(IMvxNavigationService navigationService, WarningInformation warningInformation)
            : base(warningInformation.Timestamp) {
            Guard.NotNull(navigationService, nameof(navigationService));

            _navigationService = navigationService;

            // Example: a Message-priority warning passes only the Message filter; any other
            // priority lands under Error, which is the one filter enabled by default.
            EventType = warningInformation.Priority == WarningPriority.Message ? EventType.Message : EventType.Error;

            _warningInformation = warningInformation;

            MainGroup = warningInformation.MainGroup;
            SubGroup = warningInformation.SubGroup;
        }

        public WarningGroupInformation MainGroup { get; }
        public WarningGroupInformation SubGroup { get; }

        /// <summary>
        /// A sub warning is present if it has a description or a non-zero number; number 3 with an
        /// empty description counts.
        /// </summary>
        public bool HasSubWarning => !String.IsNullOrEmpty(SubGroup.Description) || SubGroup.Number != 0;
        public bool HasDetailedInformation => !String.IsNullOrWhiteSpace(_warningInformation.Hint);

        /// <summary>
        /// Lets the view show the sub warning inline when there is no hint page to navigate to.
        /// </summary>
        public bool HasSubwarningButNoDetailedInformation => HasSubWarning && !HasDetailedInformation;

        public override EventType EventType { get; }

        public IMvxAsyncCommand ShowDetailedInformationCommand {
            get {
                return _showDetailedInformationCommand ?? (_showDetailedInformationCommand = new MvxAsyncCommand(OnShowDetailedInformation));
            }
        }

        private Task OnShowDetailedInformation() {
            // The whole warning is passed to the detail page, which therefore also gets the Hint
            // tested by HasDetailedInformation.
            return _navigationService.Navigate<DetailedInformationViewModel, WarningInformation>(_warningInformation);
        }

        public override string ToString() {
            if (HasSubWarning) {
                // The sub group is printed only when it carries a description or a number.
                return $"{base.ToString()} {MainGroup} {SubGroup}";
            }

            return $"{base.ToString()} {MainGroup}";
        }

        /// <inheritdoc />
        public bool Equals(WarningEventViewModel other) {
            if (other is null) return false;
            return MainGroup.Equals(other.MainGroup) && SubGroup.Equals(other.SubGroup) && Timestamp.Equals(other.Timestamp);
        }

        /// <inheritdoc />
        public override bool Equals(object obj) {
            return obj is WarningEventViewModel other && Equals(other);
        }

        public override int GetHashCode() {
            // << binds tighter than ^, so this is Main ^ (Sub << 8) ^ (Timestamp << 16); the
            // shifts keep equal part hashes from cancelling out.
            return MainGroup.GetHashCode() ^ SubGroup.GetHashCode() << 8 ^ Timestamp.GetHashCode() << 16;
        }
    }
}
