/*
 * Walks the user through permission disclosures one at a time. Prepare starts an asynchronous
 * check that keeps only requests whose permission is not yet granted and builds one bubble per
 * kept request. ViewAppearing shows the current request and closes the page right away when no
 * disclosure is needed. currentRequest is a 1-based position: skip and grant move it forward, and
 * UpdateView shows that request with its bubble active or closes the page once it passes the end.
 * Denying a non-skippable permission closes the page. From construction until ViewDestroy, an app
 * pause message also closes the page.
 */
using System.Windows.Input;
using Torvitec.App.Core.Models;
using Torvitec.App.Core.Models.ViewModelParameters;
using Torvitec.App.Core.ViewModels.MvvmCross;
using Torvitec.App.Core.Messages;
using Torvitec.Core;
using Torvitec.Core.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;

namespace Torvitec.App.Core.ViewModels;

public class ProminentPermissionDisclosureViewModel : MvxViewModel<ProminentPermissionDisclosureParameter, bool>
{
    private IList<ProminentAndroidPermissionDisclosureModel> _showablePermissionRequests = new List<ProminentAndroidPermissionDisclosureModel>();
    private readonly IMvxNavigationService _navigationService;
    private readonly IMvxMessenger _messageBus;
    private string? _title;
    private string? _description;
    private string? _imageName;
    private bool _skippable;
    private ICommand? _skipCommand;
    /// <summary>
    /// 1-based position in _showablePermissionRequests; UpdateView subtracts one to index the list.
    /// </summary>
    int currentRequest = 1;
    private ICommand? _grantCommand;
    private IList<BubbleViewModel> _stateBubbleViewModelList = new List<BubbleViewModel>();
    private ProminentPermissionDisclosureParameter? _viewModelParameter;
    /// <summary>
    /// Kept in a field until ViewDestroy disposes it.
    /// </summary>
    private IDisposable? _subscribeApplicationResumedMessage;
    private Task? _checkPermissionsTask;

    public ProminentPermissionDisclosureViewModel(
        IMvxNavigationService navigationService,
        IMvxMessenger messageBus)
    {
        Guard.NotNull(navigationService, nameof(navigationService));
        Guard.NotNull(messageBus, nameof(messageBus));

        _navigationService = navigationService;
        _messageBus = messageBus;

        _subscribeApplicationResumedMessage = _messageBus.Subscribe<ApplicationPausedMessage>(OnApplicationPausedMessage);
    }

    private void OnApplicationPausedMessage(ApplicationPausedMessage message)
    {
        // Closes on a thread-pool task, and the handler returns without waiting for it.
        Task.Run(async ()=> await _navigationService.Close(this).ConfigureAwait(false));
    }

    /// <summary>
    /// Starts the permission check, so the permission list and bubbles fill in after Prepare
    /// returns; ViewAppearing waits for that check to finish.
    /// </summary>
    public override void Prepare(ProminentPermissionDisclosureParameter parameter)
    {
        _viewModelParameter = parameter;

        _checkPermissionsTask = CheckPermissionsAlreadyGranted(_viewModelParameter.PermissionRequests);

    }

    private async Task CheckPermissionsAlreadyGranted(IList<ProminentAndroidPermissionDisclosureModel> permissionRequests)
    {
        foreach (var permission in permissionRequests)
        {
            // Only requests whose status is not Granted are kept, in the parameter's order.
            if (await permission.BasePermission.CheckStatusAsync().ConfigureAwait(false) != Microsoft.Maui.ApplicationModel.PermissionStatus.Granted)
                _showablePermissionRequests.Add(permission);
        }

        // One inactive bubble per shown permission, so bubble indexes match request indexes. The
        // list is filled before the view gets it, since this may run off the main thread.
        var bubbles = new List<BubbleViewModel>();
        foreach (var anyItem in _showablePermissionRequests)
        {
            bubbles.Add(new BubbleViewModel(false));
        }
        StateBubbleViewModelList = bubbles;
    }

    public override async void ViewAppearing()
    {
        // Runs on every appearance; after the first, the check task is already complete and the
        // await returns at once.
        base.ViewAppearing();
        if (_checkPermissionsTask != null)
            await _checkPermissionsTask;
        // If Prepare was never called, the list is empty and UpdateView closes the page.
        UpdateView();

        if (!ShouldShowDisclosure())
        {
            _navigationService.Close(this).InterceptFailures();
        }
    }

    public ICommand SkipCommand {
        get
        {
            _skipCommand = _skipCommand ?? new MvxCommand(TriggerSkip);
            return _skipCommand;
        }
            
    }

    private void TriggerSkip()
    {
        // Moves on without requesting the current permission.
        currentRequest++;
        UpdateView();
    }

    private bool ShouldShowDisclosure()
    {
        // For example, with RenewDeniedPermissions false and two remaining requests that are both
        // skippable, this returns false and the page closes.
        if (_viewModelParameter!.RenewDeniedPermissions && _showablePermissionRequests.Count > 0)
        {
            // show it when denied permissions are to be renewed and some are not granted yet
            return true;
        }

        // show it when there are non-skippable permissions
        if (_showablePermissionRequests.Where(a => !a.Skippable).Count() > 0)
            return true;

        return false;
    }

    private void UpdateView()
    {
        // With three requests, currentRequest 3 shows index 2 and currentRequest 4 closes the
        // page.
        if(_showablePermissionRequests.Count >= currentRequest)
        {
            var currentIndex = currentRequest - 1;
            
            Title = _showablePermissionRequests[currentIndex].Title;
            Description = _showablePermissionRequests[currentIndex].Description;
            ImageName = _showablePermissionRequests[currentIndex].ImageName;
            Skippable = _showablePermissionRequests[currentIndex].Skippable;

            // All bubbles are reset first, so only the current one ends up active.
            foreach (var bubbleViewModel in StateBubbleViewModelList)
            {
                bubbleViewModel.UpdateState(false);
            }

            StateBubbleViewModelList[currentIndex].UpdateState(true);
        }
        else
        {
            // Closes on a thread-pool task without awaiting it.
            Task.Run(() => _navigationService.Close(this).ConfigureAwait(false));
        }
    }

    public ICommand GrantCommand
    {
        get
        {
            _grantCommand = _grantCommand ?? new MvxCommand(TriggerGrantPermission);
            return _grantCommand;
        }
    }

    private async void TriggerGrantPermission()
    {
        // Requests the permission for the request currently shown.
        var status = await _showablePermissionRequests[currentRequest - 1].BasePermission.RequestAsync().ConfigureAwait(false);
        if (status == Microsoft.Maui.ApplicationModel.PermissionStatus.Granted)
        {
            currentRequest++;
            UpdateView();
        }
        else
        {
            // Skippable is the current request's flag, set by UpdateView.
            if (Skippable)
            {
                currentRequest++;
                UpdateView();
            }
            else
            {
                // Denying a non-skippable permission ends the flow, and later requests are never
                // shown.
                await _navigationService.Close(this).ConfigureAwait(false);
            }
               
        }
    }
    public string? Title
    {
        get => _title;
        private set => SetProperty(ref _title, value);
    }

    public IList<BubbleViewModel> StateBubbleViewModelList
    {
        get => _stateBubbleViewModelList;
        private set => SetProperty(ref _stateBubbleViewModelList, value);
    }

    public bool Skippable
    {
        get => _skippable;
        private set => SetProperty(ref _skippable, value);
    }

    public string? Description
    {
        get => _description;
        private set => SetProperty(ref _description, value);
    }

    public string? ImageName
    {
        get => _imageName;
        private set => SetProperty(ref _imageName, value);
    }

    public override void ViewDestroy(bool viewFinishing = true)
    {
        // The base runs first, so a pending close result is cancelled before the pause
        // subscription is dropped.
        base.ViewDestroy(viewFinishing);
        _subscribeApplicationResumedMessage?.Dispose();
        _subscribeApplicationResumedMessage = null;
    }
}
