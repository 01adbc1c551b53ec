/*
 * Kinds of detailed control information to load; DopNumber is the only member.
 */
namespace Torvitec.BlueControl.Core.ServiceAndMaintenance.Support.Loading
{
	public enum DetailedControlInformationType
	{
		DopNumber
	}
}
