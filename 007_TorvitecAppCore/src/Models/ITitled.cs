/*
 * Exposes a read-only title string.
 */
namespace Torvitec.App.Core.Models
{
    public interface ITitled
    {
        string Title { get; }
    }
}
