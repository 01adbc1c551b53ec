/*
 * Navigation parameter that pairs a screen title with the onboarding settings to show.
 */
using Forms.UI.Controls.ViewModels.Parameter;

namespace Torvitec.BleApp.Core.Models.ViewModelParameters
{
    public class OnboardingScreenParameter
    {
        public string ScreenTitle { get; }
        public OnboardingParameter OnboardingParameter { get; }

        public OnboardingScreenParameter(string title, OnboardingParameter onboardingParameter)
        {
            // Only the onboarding parameter is checked, so the title may be null.
            Torvitec.Core.Guard.NotNull(onboardingParameter, nameof(onboardingParameter));
            ScreenTitle = title;
            OnboardingParameter = onboardingParameter;
        }
    }
}
