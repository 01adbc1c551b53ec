/*
 * Observer contract with one parameterless method for being told that state changed.
 */
namespace Torvitec.App.Android.Services
{
	public interface IStateChangedObserver
	{
        void NotifyStateChanged();
    }
}
