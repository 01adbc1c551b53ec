/*
 * Maps one menu index and its short value to presentable information.
 */
using Torvitec.App.Core.BlueConnect.Api.Model;

namespace Torvitec.BlueControl.Core.ServiceAndMaintenance.Support.Loading
{
	public interface IPresentableMenuMapper
	{
		PresentableMenuInformation Map(MenuIndex menuIndex, short value);
	}
}
