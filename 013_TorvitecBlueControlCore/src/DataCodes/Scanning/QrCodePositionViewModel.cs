/*
 * Shows a localized text telling where a QR code sits, picked by the position type passed to
 * Prepare, and closes itself through the navigation service when cancelled. Description is
 * recomputed from the stored type on each read, so it reflects Prepare's parameter only after
 * Prepare has run.
 */
using System.Windows.Input;
using Torvitec.App.Core.ViewModels;
using Torvitec.BlueControl.Core.Localization;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace Torvitec.BlueControl.Core.DataCodes.Scanning
{
    public class QrCodePositionViewModel : PageViewModel<QrCodePositionType>, IHasCancelCommand
    {
        private readonly IMvxNavigationService _navigationService;
        private IMvxCommand _cancelCommand;

        public ICommand CancelCommand => _cancelCommand ?? (_cancelCommand = new MvxCommand(CloseView));

        public QrCodePositionType QrCodePositionType { get; private set; }

        public string Description
        {
            get
            {
                switch (QrCodePositionType)
                {
                    case (QrCodePositionType.Device):
                        return Strings.QrCodePositionText;
                    case (QrCodePositionType.Gate):
                        return Strings.QrCodeGatePositionText;
                    // Any other position type shows no text instead of failing.
                    default: return string.Empty;
                }
            }
        }

        public override void Prepare(QrCodePositionType parameter)
        {
            base.Prepare(parameter);
            QrCodePositionType = parameter;
        }

        public QrCodePositionViewModel(IMvxNavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        private void CloseView()
        {
            // The close task is not awaited, so CloseView returns before the page has closed.
            _navigationService.Close(this).ConfigureAwait(false);
        }
    }
}
