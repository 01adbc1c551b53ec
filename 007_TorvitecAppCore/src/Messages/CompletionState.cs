/*
 * Outcome of an operation: Success (0) or Faulted (1).
 */
namespace Torvitec.App.Core.Messages
{
    public enum CompletionState
    {
        Success,
        Faulted
    }
}
