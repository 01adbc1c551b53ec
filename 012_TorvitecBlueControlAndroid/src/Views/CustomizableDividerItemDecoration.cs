/*
 * Adjusts the stock RecyclerView divider so that the item at adapter position 0 and the last item
 * can go without one, and so that it can follow the layout manager's orientation. GetItemOffsets
 * withholds spacing from the excluded items. OnDraw clips those same items' bounds out of the
 * canvas before the base class draws. Both methods use the same two flags and the same position
 * tests, so they agree on which items are left bare.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace Torvitec.BlueControl.Android.Views
{
    public sealed class CustomizableDividerItemDecoration : DividerItemDecoration
    {
        public bool ShowFirstDivider { get; set; }
        public bool ShowLastDivider { get; set; }
        public bool AutoDetectOrientation { get; set; }

        /// <summary>
        /// A null drawable keeps the divider the base constructor loads from the theme.
        /// </summary>
        public CustomizableDividerItemDecoration(Context context, Drawable drawable = null, int orientation = Vertical) : base(context, orientation)
        {
            if (drawable != null)
                Drawable = drawable;
        }

        public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
        {
            // The orientation is re-read for every item, so a linear layout manager switched
            // between vertical and horizontal is picked up on the next layout pass. Any other
            // manager leaves the orientation unchanged.
            if (AutoDetectOrientation)
            {
                var manager = parent.GetLayoutManager() as LinearLayoutManager;
                if (manager != null)
                {
                    SetOrientation(manager.Orientation);
                }
            }
            // The < 1 test also catches RecyclerView.NoPosition (-1), for example a view being
            // removed, so such a view gets no offset either.
            if (!ShowFirstDivider && parent.GetChildAdapterPosition(view) < 1)
                return;

            // With 5 items, position 4 is last. Returning early leaves outRect untouched, which
            // means zero spacing.
            var isLast = parent.GetChildAdapterPosition(view) == parent.GetAdapter().ItemCount - 1;
            if (!ShowLastDivider && isLast)
                return;

            base.GetItemOffsets(outRect, view, parent, state);
        }

        public override void OnDraw(Canvas c, RecyclerView parent, RecyclerView.State state)
        {
            // Items left without an offset have no room for a divider, so theirs is clipped away.
            c.Save();
            var bounds = new Rect();
            var itemCount = parent.GetAdapter().ItemCount;
            for (var i = 0; i < parent.ChildCount; i++)
            {
                var child = parent.GetChildAt(i);
                var position = parent.GetChildAdapterPosition(child);
                // These are the same tests as in GetItemOffsets. For example, with 5 items and
                // both flags false, positions 0 and 4 are clipped.
                if ((!ShowFirstDivider && position < 1) || (!ShowLastDivider && position == itemCount - 1))
                {
                    parent.GetDecoratedBoundsWithMargins(child, bounds);
                    // Decorated bounds ignore translation, so the rectangle is shifted by it to
                    // clip where an animating child is actually drawn.
                    bounds.Offset((int)System.Math.Round(child.TranslationX), (int)System.Math.Round(child.TranslationY));
                    c.ClipRect(bounds, Region.Op.Difference);
                }
            }
            base.OnDraw(c, parent, state);
            // Restore undoes every clip so that later drawing sees the full canvas again.
            c.Restore();
        }
    }
}
