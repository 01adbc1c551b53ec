/*
 * Extension methods that switch an action bar's home indicator between a close icon and the
 * theme's default, and replace the title with the logo.
 */
using AndroidX.AppCompat.App;

namespace Torvitec.BlueControl.Android.Extensions
{
    public static class ActionBarExtensions
    {
        public static void SetUpAsCloseIndicator(this ActionBar actionBar)
        {
            actionBar.SetHomeAsUpIndicator(Resource.Drawable.icon_close);
        }

        public static void SetUpBackIndicator(this ActionBar actionBar)
        {
            // Null restores the theme's default up indicator.
            actionBar.SetHomeAsUpIndicator(null);
        }

        public static void SetUpCompanyBrandTitle(this ActionBar actionBar)
        {
            actionBar.SetDisplayUseLogoEnabled(true);
            actionBar.Title = string.Empty;
        }
    }
}
