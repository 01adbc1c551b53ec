/*
 * Turns raw main- and sub-group error codes into WarningInformation with texts, priority and hint,
 * taken from an error catalogue that IErrorsProvider supplies per control. MapAsync first makes
 * sure the catalogue for the given control is loaded; it stays cached until a different control is
 * passed. It then looks the codes up synchronously. Unknown codes fall back to the localized
 * unknown texts, Error priority and an empty hint.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using Torvitec.BlueControl.Core.Device;
using Torvitec.BlueControl.Core.Device.Api.Warnings;
using Torvitec.BlueControl.Core.Device.Api.Warnings.Input.Xml;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.ServiceAndMaintenance.EventFeed.Data.Mappings
{
    public class WarningInformationMapper : IWarningInformationMapper
    {
        /// <summary>
        /// Only a sub-error priority of 1 maps to Error; any other value, including 2, maps to
        /// Message.
        /// </summary>
        public const int PriorityError = 1;
        public const int PriorityMessage = 2;

        private readonly IErrorsProvider _errorsProvider;

        private IDictionary<byte, MainError> _mapping;
        /// <summary>
        /// Nullable so the first call always loads, since no control equals null.
        /// </summary>
        private Control? _activeControl;

        public WarningInformationMapper(IErrorsProvider errorsProvider)
        {
            Guard.NotNull(errorsProvider, nameof(errorsProvider));

            _errorsProvider = errorsProvider;
        }

        public async Task<WarningInformation> MapAsync(Control control, byte mainGroup, byte subGroup,
            System.DateTimeOffset occurredAt)
        {
            await LoadWarningsForControl(control).ConfigureAwait(false);

            return AsWarningInformation(mainGroup, subGroup, occurredAt);
        }

        private async Task LoadWarningsForControl(Control control)
        {
            if (_activeControl == control)
            {
                return;
            }

            var errors = await _errorsProvider.ErrorsFor(control).ConfigureAwait(false);

            // Keyed by each error's Value; a duplicate Value makes ToDictionary throw, leaving the
            // previous table and active control in place.
            _mapping = errors.ToDictionary(w => w.Value);

            // Set only after the table is assigned, so a failed load is retried on the next call.
            _activeControl = control;
        }

        private WarningInformation AsWarningInformation(byte mainGroup, byte subGroup, System.DateTimeOffset occurredAt)
        {
            var mainGroupText = Strings.WarningUnknown;
            var subGroupText = Strings.WarningSubUnknown;
            var warningType = WarningPriority.Error;
            var hint = string.Empty;

            // When the main group is unknown, mainError stays null and the unknown texts remain.
            if (_mapping.TryGetValue(mainGroup, out var mainError))
            {
                mainGroupText = mainError.Text;
            }

            // Sub-groups are looked up only inside a known main group, so an unknown main group
            // always leaves the sub-group text unknown.
            if (mainError != null
                && mainError.TryGetSubError(subGroup, out var subError))
            {
                subGroupText = subError.Text;
                warningType = subError.Priority == PriorityError
                    ? WarningPriority.Error
                    : WarningPriority.Message;
                hint = subError.Hint;
            }

            // The raw codes travel alongside their texts, so unknown entries still show which
            // codes the device reported.
            return new WarningInformation(
                new WarningGroupInformation(mainGroup, mainGroupText),
                new WarningGroupInformation(subGroup, subGroupText),
                occurredAt,
                warningType,
                hint);
        }
    }
}
