/*
 * Holds a single success flag that is set at construction and can be changed afterwards.
 */
namespace Torvitec.App.Core.ViewModels;

public class ViewModelResult
{
    public bool success { get; set; }

    public ViewModelResult(bool success)
    {
        this.success=success;
    }
}
