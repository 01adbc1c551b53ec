/*
 * Reports the app as already started, so MvvmCross app start does nothing: Start, StartAsync and
 * ResetStart are all no-ops.
 */
using System.Threading.Tasks;
using MvvmCross.ViewModels;

namespace Torvitec.BleApp.Android
{
	public class AlreadyStarted : IMvxAppStart
	{
		#region Implementation of IMvxAppStart

		public bool IsStarted
		{
			get { return true; }
		}

		public void Start(object hint = null)
		{
		}

		public Task StartAsync(object hint = null)
		{
			return Task.CompletedTask;
		}

		public void ResetStart()
		{
		}

		#endregion
	}
}
