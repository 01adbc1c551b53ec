using Torvitec.BlueControl.Core.Menus.Data;

using System.Collections.Generic;

namespace Torvitec.BlueControl.Core.Parser.GateInformationCode.Mapping
{
	/// <summary>
	/// Overlays the parsed values on the snapshot and returns a new one. Values not in the input
	/// are kept.
	/// </summary>
	public interface IGateInformationMapping
	{
		/// <summary>
		/// Maps multiple gate information values to the given foundation.
		/// </summary>
		/// <param name="input"></param>
		/// <param name="snapshot">The foundation.</param>
		/// <returns></returns>
		IMenuValuesSnapshot Map(IEnumerable<GateInformationValue> input, IMenuValuesSnapshot snapshot);
	}
}
