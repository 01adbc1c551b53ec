/*
 * Exposes async MvvmCross commands that navigate to imprint, license info and supported controls.
 */
using MvvmCross.Commands;

namespace Torvitec.BlueControl.Core.Services
{
	public interface ILegalNavigationService
	{
		IMvxAsyncCommand NavigateToImprintCommand { get; }
		IMvxAsyncCommand NavigateToLicenseInfoCommand { get; }
		IMvxAsyncCommand NavigateToSupportedControlsCommand { get; }
	}
}
