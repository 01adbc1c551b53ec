/*
 * Awaitably takes a lock for one command; disposing the returned object releases it.
 */
using System.Threading.Tasks;

namespace Torvitec.App.Core.BlueConnect.Api
{
	public interface ICommunicationLock
	{
		Task<System.IDisposable> LockForCommand();
	}
}
