/*
 * A date-time menu type used for the year part of a date.
 */
namespace Torvitec.BlueControl.Core.Menus.Concept
{
    public class YearMenu : DateTimeMenu
    {
    }
}
