/*
 * Alert page that shows the title and message from the AlertConfig passed at navigation. It closes
 * itself through the navigation service when cancelled. Prepare must run before DialogTitle or
 * Message is read, since both read the stored config.
 */
using System.Threading.Tasks;
using System.Windows.Input;

using Torvitec.App.Core.ViewModels;
using Torvitec.Core;

using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace Torvitec.BlueControl.Core.Views.Alert
{
    public class AlertViewModel : PageViewModel<AlertConfig>, IHasCancelCommand
    {
        private readonly IMvxNavigationService _navigationService;

        private IMvxAsyncCommand _cancelCommand;
        private AlertConfig _alertConfig;

        public AlertViewModel( IMvxNavigationService navigationService )
        {
            Guard.NotNull( navigationService, nameof( navigationService ) );

            _navigationService = navigationService;
        }

        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public ICommand CancelCommand { get { return _cancelCommand ?? ( _cancelCommand = new MvxAsyncCommand( CloseView ) ); } }

        public string DialogTitle => _alertConfig.Title;

        public string Message => _alertConfig.Message;

        public override void Prepare( AlertConfig parameter )
        {
            base.Prepare( parameter );

            // Checked after base.Prepare, so the base runs even on null input, but a null config
            // is never stored.
            Guard.NotNull( parameter, nameof( parameter ) );

            _alertConfig = parameter;
        }

        private Task CloseView()
        {
            return _navigationService.Close( this );
        }
    }
}
