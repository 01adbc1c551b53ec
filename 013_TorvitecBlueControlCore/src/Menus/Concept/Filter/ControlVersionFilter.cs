/*
 * Keeps metadata whose supported versions contain the given ControlVersion, matched by Contains
 * under ControlVersion's default equality. The check on items happens at the call, and matching
 * runs only when the result is enumerated. ToString shows the version the filter was built with.
 */
using System.Collections.Generic;
using System.Linq;
using Torvitec.App.Core.BlueConnect.Api.Devices;
using Torvitec.BlueControl.Core.DeviceApi.Data;
using Torvitec.BlueControl.Core.Filters;
using Torvitec.BlueControl.Core.Menus.Concept.Indexing;
using Torvitec.Core;

namespace Torvitec.BlueControl.Core.Menus.Concept.Filter
{
    public class ControlVersionFilter : IFilter<MenuConceptMeta>
    {
        private readonly ControlVersion _controlVersion;

        public ControlVersionFilter(ControlVersion controlVersion)
        {
            _controlVersion = controlVersion;
        }

        public IEnumerable<MenuConceptMeta> Filter(IEnumerable<MenuConceptMeta> items)
        {
            Guard.NotNull(items, nameof(items));
            return items.Where(mc => mc.SupportedVersions.Contains(_controlVersion));
        }

        public override string ToString()
        {
            return $"{nameof(ControlVersion)} = {_controlVersion}";
        }
    }
}
