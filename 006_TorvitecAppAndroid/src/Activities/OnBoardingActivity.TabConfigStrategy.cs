/*
 * Tab configuration strategy for the onboarding TabLayoutMediator. OnConfigureTab leaves each tab
 * as it was created, setting no text or icon.
 */
using Android.Content;
using Java.Lang;
using Google.Android.Material.Tabs;
using Object = Java.Lang.Object;

namespace Torvitec.App.Android.Activities
{
    internal class TabConfigurationStrategy : Object, TabLayoutMediator.ITabConfigurationStrategy
    {
        readonly Context _context; 

        public TabConfigurationStrategy(Context context)
        {
            _context = context;
        }

        public void OnConfigureTab(TabLayout.Tab tab, int position)
        {
        }
    }
}
