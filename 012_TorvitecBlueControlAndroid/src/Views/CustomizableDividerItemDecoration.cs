using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace Torvitec.BlueControl.Android.Views
{
    /// <summary>
    /// A divider that can be left out before the first item or after the last one, and can follow
    /// the layout manager's orientation.
    /// </summary>
    public sealed class CustomizableDividerItemDecoration : DividerItemDecoration
    {
        public bool ShowFirstDivider { get; set; }
        public bool ShowLastDivider { get; set; }
        public bool AutoDetectOrientation { get; set; }

        public CustomizableDividerItemDecoration(Context context, Drawable drawable = null, int orientation = Vertical) : base(context, orientation)
        {
            if (drawable != null)
                Drawable = drawable;
        }

        public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
        {
            // The orientation is read on every call, so it stays right if the layout manager is
            // replaced.
            if (AutoDetectOrientation)
            {
                var manager = parent.GetLayoutManager() as LinearLayoutManager;
                if (manager != null)
                {
                    SetOrientation(manager.Orientation);
                }
            }
            // A detached view has position -1, so it is also skipped unless first dividers are
            // shown.
            if (!ShowFirstDivider && parent.GetChildAdapterPosition(view) < 1)
                return;

            // With one item, that item is both first and last, so both flags must be set for it to
            // get an offset.
            var isLast = parent.GetChildAdapterPosition(view) == parent.GetAdapter().ItemCount - 1;
            if (!ShowLastDivider && isLast)
                return;

            base.GetItemOffsets(outRect, view, parent, state);
        }
    }
}
