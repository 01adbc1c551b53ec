using System.Threading.Tasks;

namespace Torvitec.BlueControl.Core.Navigation
{
	/// <summary>
	/// Provides a closing confirmation function.
	/// </summary>
	public interface IClosingBehaviour
	{
		/// <summary>
		/// Called when the host view model is about to close.
		/// </summary>
		/// <param name="completionSource">Result source for indicating whether the view should be closed or not.</param>
		Task<bool> OnClose(TaskCompletionSource<object> completionSource);
	}
}
