using System.Windows.Input;
using Forms.UI.Controls.ViewModels.Parameter;
using Torvitec.App.Core.ViewModels;
using Torvitec.BleApp.Core.Models.ViewModelParameters;
using Torvitec.Core;

namespace Torvitec.BleApp.Core.ViewModels
{
    /// <summary>
    /// Shows an onboarding (help pages) with its title; the view builds the pages from
    /// <see cref="OnboardingInformation"/>.
    /// </summary>
    public class OnboardingScreenViewModel : PageViewModel<OnboardingScreenParameter>, IHasCancelCommand
    {
        public OnboardingParameter OnboardingInformation { get; private set; }

        /// <summary>The screen closes itself through its close button; there is nothing to cancel.</summary>
        ICommand IHasCancelCommand.CancelCommand => null;

        public override void Prepare(OnboardingScreenParameter parameter)
        {
            Guard.NotNull(parameter, nameof(parameter));
            base.Prepare(parameter);

            Title = parameter.ScreenTitle;
            OnboardingInformation = parameter.OnboardingParameter;
        }
    }
}
