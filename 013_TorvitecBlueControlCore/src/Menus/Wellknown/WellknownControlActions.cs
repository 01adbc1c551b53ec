/*
 * Holds one shared string constant for a control action keyed as reset.
 */
namespace Torvitec.BlueControl.Core.Menus.Wellknown
{
    public class WellknownControlActions
    {
        public const string Reset = "RESET";
    }
}
