/*
 * Two ways to combine several parts: And or Or.
 */
namespace Torvitec.BlueControl.Core.Filters
{
    public enum AggregationType
    {
        And,
        Or
    }
}
