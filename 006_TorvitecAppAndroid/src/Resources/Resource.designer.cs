// What the Android build generates from this part's resources (Resource.designer.cs): the ids
// the part's code names. The resource files themselves were not shipped.
namespace Torvitec.App.Android
{
    public partial class Resource
    {
        public static class Id
        {
            public const int description = 0x7f090001;
            public const int ibtn_onboarding_close_view_onboarding = 0x7f090002;
            public const int image = 0x7f090003;
            public const int next_button = 0x7f090004;
            public const int open_project_url = 0x7f090005;
            public const int pager = 0x7f090006;
            public const int previous_button = 0x7f090007;
            public const int tabDots = 0x7f090008;
            public const int title = 0x7f090009;
            public const int toolbar = 0x7f09000a;
        }

        public static class Layout
        {
            public const int cell_packageinfo = 0x7f0c0001;
            public const int view_onboarding = 0x7f0c0002;
            public const int view_onboarding_step = 0x7f0c0003;
        }

        public static class Menu
        {
            public const int packageinfo = 0x7f0e0001;
        }

        /// <summary>The string resources, looked up by name (AndroidLanguageBinder).</summary>
        public static class String
        {
        }
    }
}
