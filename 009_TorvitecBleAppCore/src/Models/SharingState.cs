/*
 * Sharing progress states. Registered and Shared are aliases of Initial, so all three equal 0 and
 * cannot be told apart at runtime.
 */
namespace Torvitec.BleApp.Core.Models
{
    public enum SharingState
    {
        Initial,
        InvalidatedByAction,
        Retrieved,
        RetrievalTimeout,
        Rejected,
        Confirmed,
        Registered = Initial,
        Shared = Initial,
    }
}
