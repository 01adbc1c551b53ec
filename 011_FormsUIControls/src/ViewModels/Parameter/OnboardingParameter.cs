/*
 * Carries the slides and button captions that are handed to the onboarding view model through its
 * Parameter property. The constructor rejects a null slide collection by throwing
 * NullReferenceException, while the captions may be null and are stored as given.
 */
using System;
using System.Collections.ObjectModel;
using Forms.UI.Controls.Model;

namespace Forms.UI.Controls.ViewModels.Parameter
{
    public class OnboardingParameter
    {
        public ObservableCollection<IOnboardingModel> OnboardingItems { get; }
        public string NextButtonCaption { get; }
        public string PreviousButtonCaption { get; }

        public OnboardingParameter(ObservableCollection<IOnboardingModel>? onboardingItems, string? nextButtonCaption, string? previousButtonCaption)
        {

            if (onboardingItems == null)
            {
                throw new NullReferenceException($"{nameof(onboardingItems)} is null");
            }

            OnboardingItems = onboardingItems;
            NextButtonCaption = nextButtonCaption;
            PreviousButtonCaption = previousButtonCaption;

        }
    }
}
