/*
 * Gate-type mapping for the ITO500FU engine that always writes gate type 0.
 */
using System.Collections.Generic;
using Torvitec.App.Core.BlueConnect.Api.Model;
using Torvitec.BlueControl.Core.Menus.Data;

namespace Torvitec.BlueControl.Core.Parser.GateInformationCode.Mapping
{
    public class DoorcontrolITO500FUMapping : IGateInformationMapping
    {
        /// <summary>
        /// The input is not read, so no 'B', 'G' or 'R' value is required.
        /// </summary>
        public IMenuValuesSnapshot Map(IEnumerable<GateInformationValue> input, IMenuValuesSnapshot snapshot) => 
            snapshot.WithChange(new MenuValue(MenuIndex.GateType, 0));
    }
}
