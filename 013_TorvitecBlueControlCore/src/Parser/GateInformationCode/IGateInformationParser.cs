using Torvitec.BlueControl.Core.DoP;
using Torvitec.BlueControl.Core.Menus.Data;

using System;

namespace Torvitec.BlueControl.Core.Parser.GateInformationCode
{
	/// <summary>
	/// Turns a scanned gate code into menu values and a DoP number. Parse returns both at once and
	/// throws ArgumentException on a malformed code.
	/// </summary>
	public interface IGateInformationParser
	{
		/// <summary>
		/// Parses a gate code to a sequence of menu values
		/// </summary>
		/// <param name="parsedText">Text to parse.</param>
		/// <returns>Menu settings.</returns>
		/// <exception cref="ArgumentException">Parsing failed due to invalid code structure.</exception>
		[Obsolete("Use Parse() instead")]
		IMenuValuesSnapshot ParseMenuValues(string parsedText);

		/// <summary>
		/// Parses a gate code to DoP number.
		/// </summary>
		/// <param name="parsedText">Code to parse.</param>
		/// <returns>DoP number.</returns>
		/// <exception cref="ArgumentException">Parsing failed due to invalid code structure.</exception>
		[Obsolete("Use Parse() instead")]
		DopNumber ParseDopNumber(string parsedText);

		/// <summary>
		/// Parses the code to a sequence of <see cref="GateInformationValue"/>.
		/// </summary>
		/// <param name="code"></param>
		/// <returns></returns>
		/// <exception cref="ArgumentException"></exception>
		GateInformation Parse(string code);
	}
}
