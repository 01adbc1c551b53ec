/*
 * Lets a RecyclerView's items be dragged up or down to reorder them. Each drag step goes to
 * IItemTouchHelperAdapter.OnItemMove, and the start and end of the whole drag go to OnItemMoved
 * once the item is released. OnMoved records the first source position and the latest target while
 * the `dropped` flag is set. OnSelectedChanged then hands that pair over and clears the flag; it
 * also runs when a drag starts, but the flag is false at that point, so nothing is reported.
 */
using AndroidX.RecyclerView.Widget;

namespace Torvitec.BleApp.Android.Views.RecyclerViewHelper
{
    public class SimpleItemTouchHelperCallback : ItemTouchHelper.Callback
    {
        private readonly IItemTouchHelperAdapter _mAdapter;
        private int _fromPosition;
        private int _toPosition;
        /// <summary>
        /// True from the first OnMoved of a drag until the next OnSelectedChanged. While it is
        /// true, later steps cannot overwrite _fromPosition.
        /// </summary>
        private bool dropped;

        public SimpleItemTouchHelperCallback(IItemTouchHelperAdapter adapter)
        {
            _mAdapter = adapter;
        }

        public override int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder)
        {
            // Only vertical drag flags are set and the swipe flags are 0, so ItemTouchHelper does
            // not start swipes from user gestures.
            return MakeMovementFlags(ItemTouchHelper.Up | ItemTouchHelper.Down, 0);
        }

        public override bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder,
            RecyclerView.ViewHolder target)
        {
            // Items of different view types cannot swap places. Returning false means
            // ItemTouchHelper does not call OnMoved, and the adapter sees no move.
            if (viewHolder.ItemViewType != target.ItemViewType)
            {
                return false;
            }

            _mAdapter.OnItemMove(viewHolder.AdapterPosition, target.AdapterPosition);

            return true;
        }

        public override void OnSelectedChanged(RecyclerView.ViewHolder viewHolder, int actionState)
        {
            base.OnSelectedChanged(viewHolder, actionState);
            if (!dropped)
            {
                return;
            }

            if (dropped)
            {
                _mAdapter.OnItemMoved(_fromPosition, _toPosition);
                dropped = false;
                return;
            }
        }

        public override void OnMoved(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, int fromPos,
            RecyclerView.ViewHolder target, int toPos, int x, int y)
        {
            if (!dropped)
            {
                // Example: dragging an item from 2 down to 5 calls OnMoved 2→3, 3→4 and 4→5.
                // _fromPosition stays 2 and _toPosition ends at 5, so OnItemMoved(2, 5) follows on
                // release.
                _fromPosition = fromPos;
                dropped = true;
            }

            _toPosition = toPos;
        }

        public override void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction)
        {
            _mAdapter.OnItemDismiss(viewHolder.AdapterPosition);
        }
    }
}
