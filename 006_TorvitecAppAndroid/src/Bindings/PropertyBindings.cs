/*
 * Names of custom binding target properties, used in fluent For(...) calls such as MenuItemEnabled
 * in BasePackageInfoActivity. Each constant's value matches its name.
 */
namespace Torvitec.App.Android.Bindings
{
    public static class PropertyBindings
    {
        // General
        public const string ContainerMenuGroupEnabled = "ContainerMenuGroupEnabled";
        public const string MenuItemEnabled = "MenuItemEnabled";
        public const string MenuItemChecked = "MenuItemChecked";
        public const string SafeOnClick = "SafeOnClick";
        public const string BackgroundResource = "BackgroundResource";
    }
}
