/*
 * Holds a menu entry's number, name and readable value in a form that can be presented, for
 * example to build a ControlReportMenuViewModel. All three are null-checked and cannot be changed
 * afterwards.
 */
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.ServiceAndMaintenance.Support
{
    public class PresentableMenuInformation
    {
        public PresentableMenuInformation(MenuNumber menuNumber, string name, string userReadableValue)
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
