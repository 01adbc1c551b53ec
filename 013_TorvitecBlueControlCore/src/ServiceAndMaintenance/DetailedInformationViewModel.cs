/*
 * Dialog view model that shows the details of one warning. It offers a two-line heading built from
 * the warning's main and sub groups, the warning's hint text, and a cancel command that closes the
 * dialog through the navigation service. The warning arrives through Prepare, so the text
 * properties rely on Prepare having run first.
 */
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Torvitec.App.Core.ViewModels;
using Torvitec.BlueControl.Core.Device.Api.Warnings;
using Torvitec.BlueControl.Core.Localization;
using Torvitec.Core;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace Torvitec.BlueControl.Core.ServiceAndMaintenance
{
    public class DetailedInformationViewModel : PageViewModel<WarningInformation>, IHasCancelCommand
    {
        private readonly IMvxNavigationService _navigationService;

        private WarningInformation _warningInformation;

        public DetailedInformationViewModel(IMvxNavigationService navigationService)
        {
            Guard.NotNull(navigationService, nameof(navigationService));

            _navigationService = navigationService;
        }

        private IMvxAsyncCommand _cancelCommand;

        public ICommand CancelCommand
        {
            // The command is created on first read and the same instance is reused afterwards.
            get { return _cancelCommand ?? (_cancelCommand = new MvxAsyncCommand(CloseView)); }
        }

        public string DialogTitle => Strings.WarningsDetailedInformationTitle;

        public string WarningAndSubwarning => GenerateDetailedInformation();

        public string DetailedInformation => _warningInformation.Hint;

        public override void Prepare(WarningInformation parameter)
        {
            base.Prepare(parameter);
            _warningInformation = parameter;
        }

        private string GenerateDetailedInformation()
        {
            StringBuilder stringBuilder = new StringBuilder();
            // D2 pads each group number to at least two digits. For example, main group 3 with
            // "Door" and sub group 12 with "Sensor" give "03: Door" and then "> 12: Sensor", each
            // ending with a line break.
            stringBuilder.AppendLine($"{_warningInformation.MainGroup.Number:D2}" + ": " +
                                     _warningInformation.MainGroup.Description);
            stringBuilder.AppendLine("> " + $"{_warningInformation.SubGroup.Number:D2}" + ": " +
                                     _warningInformation.SubGroup.Description);
            return stringBuilder.ToString();
        }

        private Task CloseView()
        {
            return _navigationService.Close(this);
        }
    }
}
