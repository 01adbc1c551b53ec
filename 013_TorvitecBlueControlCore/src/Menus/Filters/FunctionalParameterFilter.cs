/*
 * Keeps stateful menus whose current value selects a parameter the subclass accepts. A menu is
 * dropped when it is not parametered, has no value, or its value matches no parameter, whatever
 * the subclass says; only after those checks does DiscardsMenuWithFunctionalType decide.
 * FunctionalParameterFilter drops parameters of functional type None, so a menu set to a plain
 * option is removed.
 */
using Torvitec.BlueControl.Core.Filters;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.BlueControl.Core.Menus.Stateful;
using System.Collections.Generic;

namespace Torvitec.BlueControl.Core.Menus.Filters
{
    public abstract class FunctionalParameterBaseFilter : IFilter<StatefulMenu>
    {
        protected abstract bool DiscardsMenuWithFunctionalType(ParameterFunctionalType type);

        public IEnumerable<StatefulMenu> Filter(IEnumerable<StatefulMenu> items)
        {
            foreach (var s in items)
            {
                if (s.Menu is IParameteredMenu parameters &&
                    s.HasValue)
                {
                    var parameter = parameters.ParameterWithValue(s.Value.Value);
                    if (parameter != null && 
                        !DiscardsMenuWithFunctionalType(parameter.FunctionalType))
                    {
                        yield return s;
                    }
                }
            }
        }
    }

    public class FunctionalParameterFilter : FunctionalParameterBaseFilter
    {
        protected override bool DiscardsMenuWithFunctionalType(ParameterFunctionalType type)
        {
            return type == ParameterFunctionalType.None;
        }

        public override string ToString() => "Only functional menus";
    }
}
