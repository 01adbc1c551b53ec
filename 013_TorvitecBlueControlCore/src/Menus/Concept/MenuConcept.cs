/*
 * Holds the list of menus together with its Control and Engine and looks menus up by index or
 * number. Menus is a new list built at construction, so later changes to the passed sequence are
 * not seen. Every lookup scans linearly and takes the first match, so a duplicate index or number
 * hides the later menus.
 */
using System.Collections.Generic;
using System.Linq;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.Device;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Menus.Concept
{
	public class MenuConcept
	{
		public uint Version { get; set; }
		public uint Revision { get; set; }

		public Engine Engine { get; }

		public Control Control { get; }

		public IReadOnlyList<Menu> Menus { get; }

		public MenuConcept(Control control, Engine engine, IEnumerable<Menu> menus)
		{
			Guard.NotNull(control, nameof(control));
			Guard.NotNull(engine, nameof(engine));
			// Rejects a null menu inside the sequence, and its result replaces menus before the
			// copy is taken.
			menus = Torvitec.Core.Guard.ItemsNotNull(menus, nameof(menus));

			Engine = engine;
			Control = control;
			Menus = new List<Menu>(menus);
		}

		public Menu MenuAtIndex(MenuIndex index)
		{
			return Menus.FirstOrDefault(menu => menu.Index == index);
		}

		public TMenu MenuAtIndex<TMenu>(MenuIndex index)
			where TMenu : Menu
		{
			var menu = Menus.FirstOrDefault(m => m.Index == index);
			// Yields null both when no menu has the index and when the menu found is not a TMenu;
			// callers cannot tell these apart.
			return menu as TMenu;
		}

		public Menu MenuForNumber(MenuNumber number)
		{
			return Menus.FirstOrDefault(menu => menu.Number == number);
		}

		public TMenu MenuForNumber<TMenu>(MenuNumber number)
			where TMenu : Menu
		{
			var menu = Menus.FirstOrDefault(m => m.Number == number);
			// Same null-for-missing-or-wrong-type rule as the index lookup.
			return menu as TMenu;
		}

		public bool HasMenuAtIndex(MenuIndex index)
		{
			return Menus.Any(menu => menu.Index == index);
		}

		public bool HasMenuWithNumber(MenuNumber number)
		{
			return Menus.Any(menu => menu.Number == number);
		}
	}
}
