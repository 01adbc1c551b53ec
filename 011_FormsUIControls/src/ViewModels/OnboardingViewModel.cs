/*
 * Drives a modal onboarding carousel by holding the slides, the current index and whether the Back
 * and Next buttons show. Assigning Parameter replaces the slides and captions and resets the index
 * to 0. Every Position assignment recomputes the two button flags. The Next and Previous commands
 * step the index by one and then raise an event carrying the new index, so the view can scroll the
 * carousel.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using Forms.UI.Controls.Model;
using Forms.UI.Controls.ViewModels.Parameter;
using MvvmHelpers;
using Xamarin.Forms;


namespace Forms.UI.Controls.ViewModels
{
    public class OnboardingViewModel : BaseViewModel
    {

        private ObservableCollection<IOnboardingModel> _items;

        private int _position;
        private bool _backButtonVisible;
        private bool _nextButtonVisible;

        private Command? _showNextCarouselView;
        private Command? _showPreviousCarouselView;

        /// <summary>
        /// Both events start with an empty handler, so they are not null when raised even if no
        /// view has subscribed.
        /// </summary>
        public event EventHandler<int> OnNextCarouselPageShouldBeShow = (sender, e) => { };
        public event EventHandler<int> OnPreviousCarouselPageShouldBeShow = (sender, e) => { };

        private OnboardingParameter? _onboardingParameter;

        private string? _nextButtonCaption;
        private string? _previousButtonCaption;


        public OnboardingViewModel()
        {
            // A single placeholder slide is used until Parameter is set; Position is never
            // assigned here, so both button flags keep their default false until then.
            Items = new ObservableCollection<IOnboardingModel>
            {
                new OnboardingModel("TitleTest test Test Test Test Test", "Lorem ipsum dolor sit amet, consectetur adipisici elit, sed eiusmod tempor incidunt ut labore et dolore magna aliqua. Ut enim ad minim veniam, quis nostrud exercitation ullamco laboris nisi ut aliquid ex ea commodi consequat. Quis aute iure reprehenderit in voluptate velit esse cillum dolore eu fugiat nulla pariatur. Excepteur sint obcaecat cupiditat non proident, sunt in culpa qui officia deserunt mollit anim id est laborum asdasd.", "ic_category_door_36dp")
            };
        }

        public OnboardingParameter? Parameter
        {
            get => _onboardingParameter;

            set
            {
                SetProperty(ref _onboardingParameter, value);
                // This runs even when the same instance is assigned again, so reassigning a
                // parameter resets the carousel to the first slide.
                InitializeOnBoarding(_onboardingParameter);
            }
        }
        public string? NextButtonCaption
        {
            get => _nextButtonCaption;

            set
            {
                SetProperty(ref _nextButtonCaption, value);
            }
        }

        public string? PreviuosButtonCaption
        {
            get => _previousButtonCaption;

            set
            {
                SetProperty(ref _previousButtonCaption, value);
            }
        }

        /// <summary>
        /// Items must be set before Position, because the Position setter reads Items.Count to
        /// choose the button flags; the parameter is dereferenced directly, so it must not be null.
        /// </summary>
        private void InitializeOnBoarding(OnboardingParameter? onboardingParameter)
        {
            Items = onboardingParameter.OnboardingItems;

            NextButtonCaption = onboardingParameter.NextButtonCaption;
            PreviuosButtonCaption = onboardingParameter.PreviousButtonCaption;

            // Even when Position is already 0, the setter still recomputes the flags for the new
            // Items count; with three new slides, Next becomes visible and Back hidden.
            Position = 0;
        }

        private void ExitOnBoarding()
        {
            Application.Current.MainPage.Navigation.PopModalAsync();
        }


        private void MoveToNextPosition()
        {
            Position = Position = Position + 1;
            // The event is raised after Position is updated, so handlers receive the new index and
            // the button flags already match it.
            OnNextCarouselPageShouldBeShow?.Invoke(this, Position);
        }

        private void MoveToPreviousPosition()
        {
            Position = Position = Position - 1;
            OnPreviousCarouselPageShouldBeShow?.Invoke(this, Position);
        }

        private void MoveToFirstPosition()
        {
            Position = 0;
        }

        private bool LastPositionReached()
        {
            return Position == Items.Count - 1;
        }

        private bool FirstPositionReached()
        {
            return Position == 0;
        }

        public ObservableCollection<IOnboardingModel> Items
        {
            get => _items;

            set
            {
                SetProperty(ref _items, value);
            }
        }
        public int Position
        {
            get => _position;

            set
            {
                // The visibility logic below runs whether or not SetProperty reported a change.
                SetProperty(ref _position, value);

                // Last is checked before first, so a one-slide list at 0 hides Next and also
                // hides Back. An empty list gives Count - 1 = -1, so 0 falls to the first-slide branch.
                if (LastPositionReached())
                {
                    NextButtonVisible = false;
                    // With three slides, Position 2 hides Next and shows Back, while Position 1
                    // falls to the else branch and shows both.
                    BackButtonVisible = !FirstPositionReached();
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
            }
        }

        public bool BackButtonVisible
        {
            get => _backButtonVisible;

            set
            {
                SetProperty(ref _backButtonVisible, value);
            }
        }

        public bool NextButtonVisible
        {
            get => _nextButtonVisible;

            set
            {
                SetProperty(ref _nextButtonVisible, value);
            }
        }

        /// <summary>
        /// Executing this advances one slide and raises OnNextCarouselPageShouldBeShow with the new
        /// index.
        /// </summary>
        public Command NextCarouselView => 
            _showNextCarouselView ?? new Command(() => { MoveToNextPosition(); });

        /// <summary>
        /// Executing this steps back one slide and raises OnPreviousCarouselPageShouldBeShow with
        /// the new index.
        /// </summary>
        public Command PreviousCarouselView => 
            _showPreviousCarouselView ?? new Command(() => { MoveToPreviousPosition(); });

    }
}
