/*
 * Walks the user, one screen at a time, through disclosures for the requested permissions that are
 * not yet granted, and always closes with true. Prepare starts the status checks and keeps the
 * task. ViewAppeared awaits that task, shows the first pending request, and closes at once if
 * every pending request is skippable. currentRequest is a one-based position shared by Skip, Grant
 * and UpdateView. UpdateView copies the current request into the bound properties and enables its
 * bubble, and moving past the last request closes the page.
 */
using Torvitec.BleApp.Core.Models;
using Torvitec.BleApp.Core.Models.ViewModelParameters;
using Torvitec.BleApp.Core.Services.Permissions;
using Torvitec.Core;
using Torvitec.Core.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Torvitec.BleApp.Core.ViewModels
{
    public class ProminentPermissionDisclosureViewModel : MvxViewModel<ProminentPermissionDisclosureParameter, bool>
    {
        private readonly IMvxNavigationService _navigationService;

        private string _title;
        private string _description;
        private string _imageName;
        private bool _skippable;

        private ICommand _skipCommand;
        private ICommand _grantCommand;

        /// <summary>
        /// Holds only the requests whose status was not Granted when the page was prepared, in the
        /// order of the parameter.
        /// </summary>
        private IList<ProminentAndroidPermissionDisclosureModel> _showablePermissionRequests = new List<ProminentAndroidPermissionDisclosureModel>();

        /// <summary>
        /// One-based position in _showablePermissionRequests. UpdateView subtracts one, so 1 shows
        /// the first item and any value past Count closes the page.
        /// </summary>
        int currentRequest = 1;

        /// <summary>
        /// One bubble per showable request, all created disabled; UpdateView enables the one at the
        /// current offset.
        /// </summary>
        private IList<BubbleViewModel> _stateBubbleViewModelList = new List<BubbleViewModel>();

        private Task _checkPermissionsTask = Task.CompletedTask;

        public ProminentPermissionDisclosureViewModel(IMvxNavigationService navigationService, IPermissionsService permissionsService)
        {
            Guard.NotNull(navigationService, nameof(navigationService));

            _navigationService = navigationService;
        }

        public override async void Prepare(ProminentPermissionDisclosureParameter parameter)
        {
            // Prepare does not wait for this async void call, so the task is kept and ViewAppeared
            // waits for the status checks to fill the request list.
            _checkPermissionsTask = CheckPermissionsAlreadyGranted(parameter.PermissionRequests);
            await _checkPermissionsTask.ConfigureAwait(false);
        }

        private async Task CheckPermissionsAlreadyGranted(IList<ProminentAndroidPermissionDisclosureModel> permissionRequests)
        {
            foreach (var permission in permissionRequests)
            {
                // Each status is awaited in turn, so the showable list keeps the parameter's
                // order.
                if (await permission.BasePermission.CheckStatusAsync().ConfigureAwait(false) != Xamarin.Essentials.PermissionStatus.Granted)
                {
                    _showablePermissionRequests.Add(permission);
                }
            }
            // Bubbles are added after the list is complete, so their count matches it and every
            // valid offset has a bubble.
            foreach (var point in _showablePermissionRequests)
            {
                StateBubbleViewModelList.Add(new BubbleViewModel(false));
            }
        }

        public override async void ViewAppeared()
        {
            base.ViewAppeared();
            // Waits for Prepare's checks, and returns at once if they already finished.
            await _checkPermissionsTask;
            await UpdateView().ConfigureAwait(false);

            // If only skippable requests are pending, the page closes right away. Example: with a
            // single pending skippable request, UpdateView shows it and then this closes the page
            // anyway.
            if (!ShouldShowDisclosure())
            {
                await _navigationService.Close(this, true).ConfigureAwait(false);
            }
        }

        public ICommand SkipCommand => _skipCommand ?? (_skipCommand = new MvxCommand(TriggerSkip));

        private void TriggerSkip()
        {
            // Moves on without requesting the permission; UpdateView closes the page once the
            // position passes the last request.
            currentRequest += 1;
            UpdateView().InterceptFailures();
        }

        private bool ShouldShowDisclosure()
        {
            // One pending non-skippable request is enough to keep the page open.
            if (_showablePermissionRequests.Where(a => a.Skippable == false).Count() > 0)
            {
                return true;
            }
            return false;
        }

        private async Task UpdateView()
        {
            // Example: with 3 requests, currentRequest 3 shows index 2, and 4 goes to the else
            // branch and closes.
            if (_showablePermissionRequests.Count >= currentRequest)
            {
                var offset = currentRequest - 1;
                Title = _showablePermissionRequests[offset].Title;
                Description = _showablePermissionRequests[offset].Description;
                ImageName = _showablePermissionRequests[offset].ImageName;
                Skippable = _showablePermissionRequests[offset].Skippable;
                // All bubbles are cleared first, so exactly one ends up enabled.
                foreach (var point in StateBubbleViewModelList)
                {
                    point.UpdateState(false);
                }
                StateBubbleViewModelList[offset].UpdateState(true);
            }
            else
            {
                await _navigationService.Close(this, true).ConfigureAwait(false);

            }
        }

        public ICommand GrantCommand => _grantCommand ?? (_grantCommand = new MvxCommand(TriggerGrantPermission));

        private async void TriggerGrantPermission()
        {
            // Requests the permission at the current position. A grant or a skippable refusal
            // moves on, while a refused non-skippable one ends the whole flow.
            var basePermission = _showablePermissionRequests[currentRequest - 1].BasePermission;

            var currentState = await basePermission.RequestAsync().ConfigureAwait(false);

            if (currentState == Xamarin.Essentials.PermissionStatus.Granted)
            {
                currentRequest++;
                await UpdateView().ConfigureAwait(false);
            }
            else if (Skippable)
            {
                currentRequest++;
                await UpdateView().ConfigureAwait(false);
            }
            else
            {
                // Remaining requests are not shown, and the result is still true.
                _navigationService.Close(this, true).InterceptFailures();
            }
        }

        public string Title
        {
            get => _title;
            private set => this.SetProperty(ref _title, value);
        }

        /// <summary>
        /// Bubbles are added to the existing list, not assigned as a new one, so filling it raises
        /// no change for this property.
        /// </summary>
        public IList<BubbleViewModel> StateBubbleViewModelList
        {
            get => _stateBubbleViewModelList;
            private set => this.SetProperty(ref _stateBubbleViewModelList, value);
        }

        public bool Skippable
        {
            get => _skippable;
            private set => this.SetProperty(ref _skippable, value);
        }

        public string Description
        {
            get => _description;
            private set => this.SetProperty(ref _description, value);
        }

        public string ImageName
        {
            get => _imageName;
            private set => this.SetProperty(ref _imageName, value);
        }
    }
}
