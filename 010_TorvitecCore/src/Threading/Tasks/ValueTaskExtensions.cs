using System.Threading.Tasks;

namespace Torvitec.Core.Threading.Tasks {
  /// <summary>
  /// Extension for ValueTask that forwards to the Task-based failure interception.
  /// </summary>
  public static class ValueTaskExtensions {
    /// <summary>
    ///     Intercept all exceptions on fault and make sure to break the process in that case.
    /// </summary>
    /// <param name="task">The valuetasktask to watch.</param>
    public static void InterceptFailures(this ValueTask task) {
      // AsTask consumes the ValueTask; it must not be awaited again afterwards.
      task.AsTask().InterceptFailures();
    }
  }
}
