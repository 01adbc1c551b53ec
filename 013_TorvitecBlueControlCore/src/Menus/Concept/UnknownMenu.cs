namespace Torvitec.BlueControl.Core.Menus.Concept
{
    using Localization;
    using App.Core.BlueConnect.Api.Model;

    /// <summary>
    /// Placeholder for a menu with no known definition, showing the localized "unknown menu" text.
    /// </summary>
    public class UnknownMenu : Menu
    {
        public UnknownMenu()
        {
            Text = Strings.MenuUnknown;
        }

        public UnknownMenu(MenuNumber menuNumber) : this()
        {
            Number = menuNumber;
        }
    }
}
