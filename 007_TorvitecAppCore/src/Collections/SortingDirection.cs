/*
 * Sort order with two values: Ascending is 0 and Descending is 1.
 */
namespace Torvitec.App.Core.Collections
{
    public enum SortingDirection
    {
        Ascending,
        Descending
    }
}
