/*
 * Gives the current access token as a property of type Task, so reading it returns a task that
 * must be awaited.
 */
using System.Threading.Tasks;


namespace Torvitec.BleApp.Core.Services
{
    public interface IUserAccesstokenProvider
    {
        Task<string> CurrentAccesstoken { get; }
    }
}
