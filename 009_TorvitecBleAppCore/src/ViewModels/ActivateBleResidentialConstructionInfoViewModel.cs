/*
 * Shows a hint screen that asks the user to activate Bluetooth on the residential construction
 * unit. While the screen is shown, a background loop switches between several image names to
 * animate the hint. The loop begins when the view first appears and keeps running until the cancel
 * command cancels the shared token and closes the screen. Title, message and button text are set
 * once in the constructor.
 */
using System.Windows.Input;
using Torvitec.App.Core.Interfaces;
using Torvitec.App.Core.Navigation;
using Torvitec.App.Core.ViewModels;
using Torvitec.Core;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using System.Threading;
using System.Threading.Tasks;

namespace Torvitec.BleApp.Core.ViewModels
{
    public class ActivateBleResidentialConstructionInfoViewModel : MvxViewModel, IHasCancelCommand
    {
        private readonly IMvxExtendedNavigationService _navigationService;
        private readonly IDataAnalysisService _dataAnalysisService;

        private string _imageName;
        private string _title;
        private string _message;
        private string _cancelText;
        /// <summary>
        /// The source is created once and never reset, so after a cancel any later start of the
        /// loop stops at once.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        private CancellationToken _cancellationToken;
        private Task _imageTask;

        public ActivateBleResidentialConstructionInfoViewModel(
            IMvxExtendedNavigationService navigationService,
            IDataAnalysisService dataAnalysisService)
        {
            Guard.NotNull(navigationService, nameof(navigationService));
            Guard.NotNull(dataAnalysisService, nameof(dataAnalysisService));

            _navigationService = navigationService;
            _dataAnalysisService = dataAnalysisService;

            _title = Strings.TeachingHintActivateBleOnSupramaticHintTitle;
            _message = Strings.TeachingHintActivateBleOnSupramaticHintMessage;
            _cancelText = Strings.CommonConfirm;
            _cancellationTokenSource = new CancellationTokenSource();
            _cancellationToken = _cancellationTokenSource.Token;
            _imageName = "residential_construction_display";
        }

        public override void ViewAppeared()
        {
            base.ViewAppeared();
            // If a loop is still running, a repeated appearance returns here and does not start a
            // second loop on the same image property.
            if (_imageTask != null && !_imageTask.IsCompleted)
            {
                return;
            }

            // When the token is already cancelled, Task.Run does not run the delegate and the task
            // ends in the canceled state.
            _imageTask = Task.Run(() =>
            {
                ChangeImageView(_cancellationToken);
            }, _cancellationToken);
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();

            // Analysis - track the screen visit...
            _dataAnalysisService.CollectScreenVisit(this.GetType().Name);
        }

        /// <summary>
        /// Blocks a thread-pool thread. One cycle takes 1000+1000+500+500+500+500+1000 = 5000 ms.
        /// The token is checked only at the end of each cycle, so after a cancel the images can
        /// keep changing for up to about five seconds.
        /// </summary>
        private void ChangeImageView(CancellationToken token)
        {
            do
            {
                ImageName = "residential_construction_display";
                Thread.Sleep(1000);
                ImageName = "residential_construction_display_with_hand";
                Thread.Sleep(1000);
                ImageName = "residential_construction_display";
                Thread.Sleep(500);
                ImageName = "residential_construction_display_ble";
                Thread.Sleep(500);
                ImageName = "residential_construction_display";
                Thread.Sleep(500);
                ImageName = "residential_construction_display_ble";
                Thread.Sleep(500);
                ImageName = "residential_construction_display";
                Thread.Sleep(1000);
            }
            while (!token.IsCancellationRequested);
        }
        public string Title
        {
            get
            {
                return _title;
            }

            protected set
            {
                SetProperty(ref _title, value);
            }
        }

        public string ImageName
        {
            get
            {
                return _imageName;
            }

            private set
            {
                SetProperty(ref _imageName, value);
                // Every frame change also raises a change notification for all properties, not
                // only for ImageName.
                RaiseAllPropertiesChanged();
            }
        }

        public string Message
        {
            get
            {
                return _message;
            }
        }

        public string CancelText
        {
            get { return _cancelText; }
        }

        /// <summary>
        /// Returns a command that cancels this dialog.
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                // Each read of the property builds a new command. Running it cancels the animation
                // token first and then closes this view model.
                return new MvxAsyncCommand(async () =>
                {
                    _cancellationTokenSource.Cancel();
                    await _navigationService.Close(this).ConfigureAwait(false);
                });
            }
        }
    }
}
