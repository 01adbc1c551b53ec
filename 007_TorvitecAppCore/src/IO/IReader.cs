/*
 * Contravariant consumer of a T, so a reader of a base type accepts derived inputs.
 */
namespace Torvitec.App.Core.IO
{
    public interface IReader<in T>
    {
        void Read(T input);
    }
}
