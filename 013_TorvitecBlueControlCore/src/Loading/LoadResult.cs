/*
 * The outcome of a load: full content, partial content, or empty.
 */
namespace Torvitec.BlueControl.Core.Loading
{
    public enum LoadResult
    {
        HasFullContent,
        HasPartialContent,
        IsEmpty
    }
}
