/*
 * Wraps the menu numbers that presenter queries match against. A given sequence is copied, and a
 * null sequence becomes an empty list.
 */
using System.Collections.Generic;
using System.Linq;
using Torvitec.App.Core.BlueConnect.Api.Model;

namespace Torvitec.BlueControl.Core.Menus.Info
{
    public class MenuInfoQuery
    {
        public MenuInfoQuery()
        {
            Numbers = new List<MenuNumber>();
        }

        public MenuInfoQuery(MenuNumber number)
        {
            Numbers = new List<MenuNumber> {number};
        }

        public MenuInfoQuery(IEnumerable<MenuNumber> numbers)
        {
            Numbers = numbers?.ToList() ?? new List<MenuNumber>();
        }


        public IList<MenuNumber> Numbers { get; }
    }
}
