/*
 * Adds divider decorations to a RecyclerView and returns the same view so that calls can be
 * chained. SetDivider wraps any drawable in a CustomizableDividerItemDecoration. SetSimpleDivider
 * loads the app's standard divider, insets it on the left and right, and passes it through
 * SetDivider.
 */
using Android.Graphics.Drawables;
using Android.Widget;
using Torvitec.BlueControl.Android.Views;
using Torvitec.Core;
using AndroidX.RecyclerView.Widget;

namespace Torvitec.BlueControl.Android.Extensions
{
    public static class RecyclerViewExtensions
    {
        public static RecyclerView SetDivider(
            this RecyclerView recyclerView,
            Drawable divider,
            int orientation = LinearLayoutManager.Vertical,
            bool showFirstDivider = false,
            bool autoDetectOrientation = true)
        {
            Guard.NotNull(recyclerView, nameof(recyclerView));
            Guard.NotNull(divider, nameof(divider));

            var dividerItemDecoration = new CustomizableDividerItemDecoration(recyclerView.Context, divider, orientation)
            {
                ShowFirstDivider = showFirstDivider,
                AutoDetectOrientation = autoDetectOrientation
            };
            // Decorations are added, not replaced, so calling this twice on one view stacks a
            // second divider decoration.
            recyclerView.AddItemDecoration(dividerItemDecoration);

            return recyclerView;
        }

        public static RecyclerView SetSimpleDivider(
            this RecyclerView recyclerView,
            int leftRightInsetResourceIdentifier = Resource.Dimension.padding_2x,
            int orientation = LinearLayoutManager.Vertical,
            bool autoDetectOrientation = true,
            bool showFirstDivider = false)
        {
            Guard.NotNull(recyclerView, nameof(recyclerView));

            var context = recyclerView.Context;
            var divider = context.GetDrawable(Resource.Drawable.divider_primary_light);
            // The inset is in pixels taken from the dimension resource. For example, 16 px applied
            // on both the left and right leaves the divider 32 px shorter than the row.
            var dividerInset = context.Resources.GetDimensionPixelSize(leftRightInsetResourceIdentifier);

            // The parameters are passed in SetDivider's order, which differs from the order this
            // method declares them in.
            recyclerView.SetDivider(new InsetDrawable(divider, dividerInset, 0, dividerInset, 0), orientation, showFirstDivider, autoDetectOrientation);

            return recyclerView;
        }
    }
}
