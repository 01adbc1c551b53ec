/*
 * Drives a carousel of onboarding pages with next, previous and cancel actions. Prepare copies the
 * items, captions and colours from the parameter, creates one bubble indicator per item and then
 * sets Position to 0. Every change of Position goes through its setter, which recomputes the
 * visibility of the navigation buttons and then switches every bubble off and the one at that
 * index on. The move methods are reached through the cached ICommand properties. They wrap around
 * at both ends and raise events carrying the new index, so the view can scroll its carousel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Input;
using Torvitec.App.Core.Models.ViewModelParameters;
using Torvitec.App.Core.Navigation;
using Torvitec.Core;
using Torvitec.Core.Linq;
using MvvmCross;
using MvvmCross.Commands;

namespace Torvitec.App.Core.ViewModels;

public class OnboardingViewModel : PageViewModel<OnboardingViewModelParameter>, IHasCancelCommand
{
    /// <summary>
    /// These events start with empty handlers, so raising them works whether or not a view has
    /// subscribed. Each one passes the index of the page to show.
    /// </summary>
    public event EventHandler<int> OnNextCarouselPageShouldBeShow = (sender, e) => { /* Empty method for intialization case */ };
    public event EventHandler<int> OnPreviousCarouselPageShouldBeShow = (sender, e) => { /* Empty method for intialization case */ };
    public event EventHandler<int> OnSelectedCarouselPageShouldBeShow = (sender, e) => { /* Empty method for intialization case */ };

    /// <summary>
    /// Holds one entry per onboarding item, in the same order; UpdateBubbleView indexes it by
    /// Position.
    /// </summary>
    private IList<BubbleViewModel> _stateBubbleViewModelList = new List<BubbleViewModel>();

    public OnboardingViewModel()
    {
        OnboardingItemViewModels = new ObservableCollection<OnboardingItemViewModel>();
    }

    public ObservableCollection<OnboardingItemViewModel> OnboardingItemViewModels
    {
        get
        {
            return _onboardingItemViewModels;
        }

        private set
        {
            SetProperty(ref _onboardingItemViewModels, value, nameof(OnboardingItemViewModels));
        }
    }

    public IList<BubbleViewModel> StateBubbleViewModelList
    {
        get
        {
            return _stateBubbleViewModelList;
        }

        private set
        {
            SetProperty(ref _stateBubbleViewModelList, value, nameof(StateBubbleViewModelList));
        }
    }

    public string NextButtonCaption
    {
        get
        {
            return _nextButtonCaption;
        }
        set
        {
            SetProperty(ref _nextButtonCaption, value);
        }
    }

    public string PreviuosButtonCaption
    {
        get
        {
            return _previousButtonCaption;
        }
        set
        {
            SetProperty(ref _previousButtonCaption, value);
        }
    }

    public string CancelButtonCaption
    {
        get
        {
            return _cancelButtonCaption;
        }
        set
        {
            SetProperty(ref _cancelButtonCaption, value);
        }
    }

    public Color ButtonInteractionColor
    {
        get
        {
            return _buttonInteractionColor;
        }

        set
        {
            SetProperty(ref _buttonInteractionColor, value);
        }
    }

    public Color DefaultColor
    {
        get
        {
            return _defaultColor;
        }

        set
        {
            SetProperty(ref _defaultColor, value);
        }
    }

    public override void Prepare(OnboardingViewModelParameter parameter)
    {
        Guard.NotNull(parameter, nameof(parameter));
        base.Prepare(parameter);

        Title = parameter.ScreenTitle;

        // The items are copied into a new list and added to the observable collection in one
        // AddRange call.
        var shouldBeAdded = new List<OnboardingItemViewModel> (parameter.OnboardingItems);
        
        // One inactive bubble per item is created before Position is set below, because the
        // Position setter indexes this list.
        foreach(var _ in parameter.OnboardingItems)
        {
            StateBubbleViewModelList.Add(new BubbleViewModel(false));
        }
        OnboardingItemViewModels.AddRange(shouldBeAdded);

        NextButtonCaption = parameter.NextButtonCaption;
        PreviuosButtonCaption = parameter.PreviousButtonCaption;
        CancelButtonCaption = parameter.CancelButtonCaption;
        ButtonInteractionColor = parameter.ButtonInteractionColor;
        DefaultColor = parameter.DefaultColor;
        // Setting Position last applies the button visibility and bubble state for the first page.
        Position = 0;
    }

    /// <summary>
    /// With three items, moving next from Position 2 gives 3, which is not below Count, so Position
    /// wraps to 0. The event reports the value after wrapping.
    /// </summary>
    private void MoveToNextPosition()
    {
        var position = Position;
        position++;
        if (position >= OnboardingItemViewModels.Count)
        {
            Position = 0;
        }
        else
        {
            Position = position;
        }

        OnNextCarouselPageShouldBeShow?.Invoke(this, Position);

    }

    /// <summary>
    /// Moving back from Position 0 gives -1, which wraps to the last index, for example 2 with
    /// three items.
    /// </summary>
    private void MoveToPreviousPosition()
    {
        var position = Position;
        position--;
        if (position < 0)
        {
            Position = OnboardingItemViewModels.Count - 1;
        }
        else
        {
            Position = position;
        }

        OnPreviousCarouselPageShouldBeShow?.Invoke(this, Position);
    }

    /// <summary>
    /// Leaves Position unchanged: it reapplies the bubble state and raises the selection event with
    /// the current value, so Position must already hold the chosen page.
    /// </summary>
    private void MoveToPosition()
    {
        UpdateBubbleView();
        OnSelectedCarouselPageShouldBeShow?.Invoke(this, Position);
    }

    private void MoveToFirstPosition()
    {
        Position = 0;
    }

    private bool LastPositionReached()
    {
        return Position == OnboardingItemViewModels.Count - 1;
    }

    private bool FirstPositionReached()
    {
        return Position == 0;
    }

    public int Position
    {
        get
        {
            return _position;
        }
        set
        {
            // The visibility rules below run on every assignment, even when SetProperty finds the
            // value unchanged.
            SetProperty(ref _position, value, nameof(Position));
            // The last-page check comes first, so with a single item Position 0 counts as last:
            // Next is hidden and Back is shown.
            if (LastPositionReached())
            {
                NextButtonVisible = false;
                BackButtonVisible = true;
            }
            else if (FirstPositionReached())
            {
                NextButtonVisible = true;
                BackButtonVisible = false;
            }
            else
            {
                NextButtonVisible = true;
                BackButtonVisible = true;
            }

            UpdateBubbleView();
        }
    }

    /// <summary>
    /// All bubbles receive false first and then only the bubble at Position receives true. Position
    /// must therefore be a valid index into the bubble list.
    /// </summary>
    private void UpdateBubbleView()
    {

        foreach (var item in StateBubbleViewModelList)
        {
            item.UpdateState(false);
        }
        StateBubbleViewModelList[Position].UpdateState(true);
    }

    public bool BackButtonVisible
    {
        get
        {
            return _backButtonVisible;
        }
        set
        {
            SetProperty(ref _backButtonVisible, value, nameof(BackButtonVisible));
        }
    }

    public bool NextButtonVisible
    {
        get
        {
            return _nextButtonVisible;
        }
        set
        {
            SetProperty(ref _nextButtonVisible, value, nameof(NextButtonVisible));
        }
    }

    public ICommand NextCarouselView
    {
        // Each command is created on first access and cached, so a binding always gets the same
        // instance.
        get { return _showNextCarouselView ?? (_showNextCarouselView = new MvxCommand(MoveToNextPosition)); }
    }


    public ICommand PreviousCarouselView
    {
        get { return _showPreviousCarouselView ?? (_showPreviousCarouselView = new MvxCommand(MoveToPreviousPosition)); }
    }

    public ICommand CancelCommand
    {
        get { return _cancelCommand ?? (_cancelCommand = new MvxCommand(TriggerCancel)); }
    }

    public ICommand MoveToPositionCarouselView
    {
        get { return _moveToPositionCarouselView ?? (_moveToPositionCarouselView = new MvxCommand(MoveToPosition)); }
    }

    private void TriggerCancel()
    {
        // Resolves the navigation service from the global container at the moment of cancelling,
        // then closes this view model.
        IMvxExtendedNavigationService _navigationService = Mvx.IoCProvider.Resolve<IMvxExtendedNavigationService>();
        _navigationService.Close(this);
    }


    private int _position;

    /// <summary>
    /// Both buttons start hidden until Prepare assigns Position.
    /// </summary>
    private bool _backButtonVisible = false;
    private bool _nextButtonVisible = false;

    private MvxCommand _showNextCarouselView;
    private MvxCommand _showPreviousCarouselView;
    private MvxCommand _cancelCommand;
    private MvxCommand _moveToPositionCarouselView;

    private ObservableCollection<OnboardingItemViewModel> _onboardingItemViewModels;
    private OnboardingViewModelParameter _onboardingParameter;

    private string _nextButtonCaption;
    private string _previousButtonCaption;
    private string _cancelButtonCaption;

    private Color _buttonInteractionColor;
    private Color _defaultColor;
}
