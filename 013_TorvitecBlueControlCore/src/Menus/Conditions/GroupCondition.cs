/*
 * Combines child conditions into one condition with AND or OR logic. IsSatisfied evaluates
 * children in list order and stops at the first deciding result, while DependsOn is true when any
 * child depends on the menu index.
 */
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.Filters;
using Torvitec.BlueControl.Core.Menus.Concept;
using Torvitec.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Torvitec.BlueControl.Core.Menus.Conditions
{
    public class GroupCondition : ICondition
    {
        private readonly List<ICondition> _conditions;

        public AggregationType AggregationType { get; }

        public int Cardinality => _conditions.Count;

        public GroupCondition(IEnumerable<ICondition> conditions, AggregationType aggregationType = AggregationType.And)
        {
            conditions = Guard.ItemsNotNull(conditions, nameof(conditions));

            _conditions = conditions.ToList();
            AggregationType = aggregationType;
        }

        public bool IsSatisfied(IEnumerable<MenuValue> values, IMenuIdentifierLookup identifierLookup, IMenuAvailabilityLookup availabilityLookup)
        {
            if (values == null)
            {
                return false;
            }

            // Any aggregation type other than Or is treated as And. With no children, Or yields
            // false and And yields true; a null values sequence fails before any child is asked.
            if (AggregationType == AggregationType.Or)
            {
                return _conditions.Find(condition => condition.IsSatisfied(values, identifierLookup, availabilityLookup)) != null;
            }
            else
            {
                return _conditions.TrueForAll(condition => condition.IsSatisfied(values, identifierLookup, availabilityLookup));
            }
        }

        public bool DependsOn(MenuIndex menuIndex, IMenuIdentifierLookup identifierLookup)
        {
            return _conditions.Any(c => c.DependsOn(menuIndex, identifierLookup));
        }

        public override String ToString()
        {
            // The uppercased type name is joined without spaces, so two children print as
            // 'GroupCondition: aORb', where a and b are the children's own strings.
            String delimiter = AggregationType.ToString().ToUpperInvariant();

            return GetType().Name + ": " + String.Join(delimiter, _conditions);
        }
    }
}
