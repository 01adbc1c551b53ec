/*
 * Opening states as bit flags. Each state is a separate power of two, so states can combine, and
 * None is zero.
 */
using System;

namespace Torvitec.App.Core.BlueConnect.Api
{
	[Flags]
	public enum OpeningState
	{
		None = 0,
		Open = 1,
		Close = 2,
		Ventilation = 4,
		Intermediate = 8,
		PartialOpen = 16,
		Special = 32,
		Opening = 64,
		Closing = 128,
	}
}
