/*
 * Is told through a bool whether its view is now visible.
 */
namespace Torvitec.BlueControl.Core.ViewModels
{
    public interface IViewVisibilityAware
    {
        void OnViewVisibleChanged(bool isVisible);
    }
}
