/*
 * Presents another menu's view model as a manual control entry. It takes over that menu's Model
 * and shows the other view model's current value label as its name. Its header pairs the manual
 * control title with the other menu's number.
 */
using Torvitec.BlueControl.Core.Authorization;
using Torvitec.BlueControl.Core.ViewModels.Headers;
using MvvmCross.Localization;
using Torvitec.Core;

using Strings = Torvitec.BlueControl.Core.Localization.Strings;

namespace Torvitec.BlueControl.Core.Menus.Concept.ViewModels
{
    public class WrappedMenuControlViewModel : ManualControlViewModel
    {
        private readonly MenuBaseViewModel _underlyingViewModel;

        public WrappedMenuControlViewModel(IMvxLanguageBinder languageBinder, IAuthorizationService authorizationService, MenuBaseViewModel underlyingViewModel)
            : base(languageBinder, authorizationService)
        {
            Guard.NotNull(underlyingViewModel, nameof(underlyingViewModel));
            _underlyingViewModel = underlyingViewModel;
            Model = _underlyingViewModel.Model;
        }

        /// <summary>
        /// Read from the wrapped view model on each access, so the name follows that menu's current
        /// value.
        /// </summary>
        public override string Name => _underlyingViewModel.CurrentValueLabel;

        protected override MenuHeaderViewModel CreateHeaderViewModel() => new MenuHeaderViewModel(Strings.MenuManualControl,
           _underlyingViewModel.MenuNumber);
    }
}
