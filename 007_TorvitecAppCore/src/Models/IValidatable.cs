/*
 * Object that checks its own state through IsValid.
 */
namespace Torvitec.App.Core.Models
{
    public interface IValidatable
    {
        bool IsValid();
    }
}
