namespace Torvitec.BleApp.Core.Migration
{
    public interface IPragmaAccessor<T>
    {
        T Get();
        T Set(T value);
    }
}
