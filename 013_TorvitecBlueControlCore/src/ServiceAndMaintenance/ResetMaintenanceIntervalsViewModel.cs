/*
 * List item that exposes a reset button bound to a given asynchronous command. Two items are equal
 * exactly when their commands are equal, and the hash code follows that rule.
 */
using Torvitec.App.Core.ViewModels;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.Core;
using MvvmCross.Commands;
using System;

namespace Torvitec.BlueControl.Core.ServiceAndMaintenance
{
    public class ResetMaintenanceIntervalsViewModel : BaseItemViewModel, IEquatable<ResetMaintenanceIntervalsViewModel>
    {
        public ResetMaintenanceIntervalsViewModel(IMvxAsyncCommand resetCommand)
        {
            Guard.NotNull(resetCommand, nameof(resetCommand));
            ResetCommand = resetCommand;
        }

        public IMvxAsyncCommand ResetCommand { get; }

        public string ButtonText => Strings.ServiceAndMaintenanceOverviewResetMaintenanceIntervalTitle;

        public bool Equals(ResetMaintenanceIntervalsViewModel other)
        {
            // Equality rests only on the command, so items that share one command compare equal.
            return ResetCommand.Equals(other.ResetCommand);
        }

        public override bool Equals(object obj)
        {
            return obj is ResetMaintenanceIntervalsViewModel viewModel && Equals(viewModel);
        }

        public override int GetHashCode()
        {
            // Combining the type hash with the command hash keeps equal items on equal hash codes,
            // matching Equals.
            return GetType().GetHashCode() ^ ResetCommand.GetHashCode();
        }
    }
}
