/*
 * Wraps an untyped payload that is read back only as a requested reference type.
 */
namespace Torvitec.BlueControl.Core.Navigation.Results
{
    public class PayloadResult
    {
        private readonly object _result;

        public PayloadResult(object result)
        {
            _result = result;
        }

        /// <summary>
        /// Returns false when the payload is null or is not a T.
        /// </summary>
        public bool TryGetValueAs<T>(out T value) where T : class
        {
            value = _result as T;
            return !(value is null);
        }
    }
}
