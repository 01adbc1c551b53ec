/*
 * Exposes whether the operation this object describes may be retried.
 */
namespace Torvitec.App.Core.Exceptions
{
    public interface IRetryableIndication
    {
        bool IsRetryable { get; }
    }
}
