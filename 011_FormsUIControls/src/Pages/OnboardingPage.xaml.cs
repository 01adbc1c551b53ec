/*
 * Code-behind for an onboarding page that scrolls its carousel when its view model asks it to. The
 * view model comes from the XAML binding context, and one constructor passes it a parameter. On
 * Android only, the page subscribes to the view model's next and previous events when it appears
 * and unsubscribes when it disappears.
 */
namespace Forms.UI.Controls.Pages
{
    using Forms.UI.Controls.ViewModels;
    using Forms.UI.Controls.ViewModels.Parameter;

    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnboardingPage
    {
        public OnboardingPage()
        {
            this.InitializeComponent();
            this.OnBoardingCarousel.Position = 0;
        }

        public OnboardingPage(OnboardingParameter onboardingParameter)
        {
            this.InitializeComponent();

            // If the binding context is not an OnboardingViewModel, the parameter is silently
            // dropped.
            if (this.BindingContext is OnboardingViewModel viewModel)
            {
                viewModel.Parameter = onboardingParameter;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (Device.RuntimePlatform == Device.Android)
            {
                var viewModel = (OnboardingViewModel)this.BindingContext;

                // Must stay paired with OnDisappearing, or each reappearance adds duplicate
                // handlers and every event scrolls more than once.
                viewModel.OnNextCarouselPageShouldBeShow += this.ViewModel_OnNextCarouselPageShouldBeShow;
                viewModel.OnPreviousCarouselPageShouldBeShow += this.ViewModel_OnPreviousCarouselPageShouldBeShow;
            }
        }

        private void ViewModel_OnPreviousCarouselPageShouldBeShow(object sender, int position)
        {
            // ScrollTo touches the view, so it is queued on the main thread whichever thread
            // raises the event.
            Device.BeginInvokeOnMainThread(() =>
            {
                // Group index -1 means the items are not grouped.
                this.OnBoardingCarousel.ScrollTo(position, -1, ScrollToPosition.MakeVisible, true);
            });
        }

        private void ViewModel_OnNextCarouselPageShouldBeShow(object sender, int position)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                this.OnBoardingCarousel.ScrollTo(position, -1, ScrollToPosition.MakeVisible, true);
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            if (Device.RuntimePlatform == Device.Android)
            {
                // Removal works only if the binding context is the same instance that was
                // subscribed.
                var viewModel = (OnboardingViewModel)this.BindingContext;
                viewModel.OnNextCarouselPageShouldBeShow -= this.ViewModel_OnNextCarouselPageShouldBeShow;
                viewModel.OnPreviousCarouselPageShouldBeShow -= this.ViewModel_OnPreviousCarouselPageShouldBeShow;
            }
        }
    }
}
