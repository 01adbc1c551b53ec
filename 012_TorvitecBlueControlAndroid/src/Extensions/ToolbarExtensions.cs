/*
 * Sets a toolbar's navigation icon to the cross drawable tinted white. Mutate gives the icon its
 * own state, so the tint does not change other users of the same drawable resource.
 */
using Android.Content;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using Color = Android.Graphics.Color;

namespace Torvitec.BlueControl.Android.Extensions
{
    public static class ToolbarExtensions
    {
        public static void SetUpAsCloseIndicator(this Toolbar toolbar, Context context)
        {
            var closeIcon = ContextCompat.GetDrawable(context, Resource.Drawable.ic_cross).Mutate();
            closeIcon.SetTint((int) Color.White);
            toolbar.NavigationIcon = closeIcon;
        }
    }
}
