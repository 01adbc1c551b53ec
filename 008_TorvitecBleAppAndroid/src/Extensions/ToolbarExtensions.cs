/*
 * Gives a Material toolbar a white close icon as its navigation button.
 */
using Android.Content;
using Android.Graphics;
using AndroidX.Core.Content;
using Google.Android.Material.AppBar;

namespace Torvitec.BleApp.Android.Extensions
{
    public static class ToolbarExtensions
    {
        public static void SetUpAsCloseIndicator(this MaterialToolbar toolbar, Context context)
        {
            // Mutate gives this drawable its own state, so the white tint does not change the
            // close icon used elsewhere.
            var drawable = ContextCompat.GetDrawable(context, Resource.Drawable.ic_close).Mutate();
            drawable.SetTint((int)Color.White);
            toolbar.NavigationIcon = drawable;
        }
    }
}
