/*
 * Contravariant sink for a T, so a writer of a base type accepts derived outputs.
 */
namespace Torvitec.App.Core.IO
{
    public interface IWriter<in T>
    {
        void Write(T output);
    }
}
