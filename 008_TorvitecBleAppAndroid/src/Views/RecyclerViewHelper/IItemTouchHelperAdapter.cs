/*
 * Declares callbacks for moving a list item between two positions or dismissing it at one, plus a
 * separate listener given the old and new positions.
 */
namespace Torvitec.BleApp.Android.Views.RecyclerViewHelper
{
    public interface IItemTouchHelperAdapter
    {
        bool OnItemMove(int fromPosition, int toPosition);

        bool OnItemMoved(int fromPosition, int toPosition);

        void OnItemDismiss(int position);
    }

    public interface IOnItemMoveListener
    {
        void OnItemMoved(int oldPosition, int newPosition);
    }
}
