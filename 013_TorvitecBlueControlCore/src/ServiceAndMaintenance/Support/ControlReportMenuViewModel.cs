/*
 * Holds one control report menu entry for display: its menu number, name and readable value. It
 * can be built directly from a PresentableMenuInformation. Each value is null-checked and cannot
 * be changed afterwards.
 */
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.App.Core.ViewModels;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.ServiceAndMaintenance.Support
{
    public class ControlReportMenuViewModel : BaseItemViewModel
    {
        /// <summary>
        /// Copies the three values from menuInformation. A null menuInformation fails on member
        /// access before any guard runs.
        /// </summary>
        public ControlReportMenuViewModel(PresentableMenuInformation menuInformation)
            : this(menuInformation.MenuNumber, menuInformation.Name, menuInformation.UserReadableValue)
        {
        }

        public ControlReportMenuViewModel(MenuNumber menuNumber, string name, string userReadableValue)
        {
            Guard.NotNull(menuNumber, nameof(menuNumber));
            Guard.NotNull(name, nameof(name));
            Guard.NotNull(userReadableValue, nameof(userReadableValue));

            MenuNumber = menuNumber;
            Name = name;
            UserReadableValue = userReadableValue;
        }

        public MenuNumber MenuNumber { get; }

        public string Name { get; }

        public string UserReadableValue { get; }
    }
}
