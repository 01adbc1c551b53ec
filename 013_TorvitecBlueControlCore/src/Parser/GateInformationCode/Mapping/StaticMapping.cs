/*
 * Copies every numeric value of one key into one menu entry.
 */
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.Menus.Data;
using System.Collections.Generic;
using System.Linq;

namespace Torvitec.BlueControl.Core.Parser.GateInformationCode.Mapping
{
    public class StaticMapping : IGateInformationMapping
    {
        private readonly char _key;
        private readonly MenuIndex _menu;

        public StaticMapping(char key, MenuIndex menu)
        {
            _key = key;
            _menu = menu;
        }

        /// <summary>
        /// Each matching value is applied in input order, so with A500 then A600 the later valid
        /// value ends up in the snapshot; non-numeric values and those MenuValue.IsValid rejects
        /// are skipped. The snapshot returned by WithChange is carried into the next step.
        /// </summary>
        public IMenuValuesSnapshot Map(IEnumerable<GateInformationValue> input, IMenuValuesSnapshot snapshot)
        {
            foreach (var value in input.Where(v => v.Key == _key))
            {
                if (value.IsNumericValue)
                {
                    var menuValue = new MenuValue(_menu, value.NumericValue);
                    if (menuValue.IsValid)
                    {
                        snapshot = snapshot.WithChange(menuValue);
                    }
                }
            }
            return snapshot;
        }

        public override string ToString() => $"Static map of '{_key}' to menu #{_menu}";
    }
}
