/*
 * Get and set access to a single value of T; Set also returns a T.
 */
namespace Torvitec.App.Core.Migration
{
    public interface IPropertyAccessor<T>
    {
        T Get();
        T Set(T value);
    }
}
