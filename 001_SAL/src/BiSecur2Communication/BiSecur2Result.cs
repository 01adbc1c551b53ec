/*
 * Pairs an operation's result value with an ErrorReport; both are set once in the constructor and
 * are read-only afterwards.
 */
using UTIL.StateReportHandling;

namespace SAL.BiSecur2Communication
{
    public class BiSecur2Result<T>
    {
        public T Result { get; private set; }
        public ErrorReport Error { get; private set; }

        public BiSecur2Result(T result, ErrorReport error)
        {
            Result = result;
            Error = error;
        }
    }
}
