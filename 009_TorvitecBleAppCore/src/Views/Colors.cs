using System.CodeDom.Compiler;
using System.Drawing;
using MvvmCross.Plugin.Color;

namespace Torvitec.BleApp.Core.Views
{
    /// <summary>
    /// Contains colors for current and default themes (that are the same actually because
    /// we don't support yet runtime theme switching).
    /// </summary>
    /// <remarks>
    /// To update this file edit a values/colors.xml file and compile T4 code at
    /// Torvitec.App.Core/tools/codegen/MaterialColors.tt and Torvitec.App.Core/tools/ProjectColors.tt.
    /// </remarks>
    [GeneratedCode("t4 colors compiler", "2")]
    public static class Colors
    {
        public static readonly Color White = MvxHexParser.ColorFromHexString("FFFFFFFF");
        public static readonly Color Black = MvxHexParser.ColorFromHexString("FF000000");
        public static readonly Color TorvitecBlue = MvxHexParser.ColorFromHexString("FF003A7D");
        public static readonly Color TorvitecOrange = MvxHexParser.ColorFromHexString("FFF9AD09");
        public static readonly Color Destructive = MvxHexParser.ColorFromHexString("FFF1403A");

        public static readonly Color Primary = TorvitecBlue;
        public static readonly Color PrimaryDark = MvxHexParser.ColorFromHexString("FF002c5f");
        public static readonly Color PrimaryLight = MvxHexParser.ColorFromHexString("FF0e569c");

        public static readonly Color AppIconBackground = MvxHexParser.ColorFromHexString("FF003A7D");
        public static readonly Color AppIconBackgroundVelretixDark = MvxHexParser.ColorFromHexString("FF5b8600");
        public static readonly Color AppIconBackgroundVelretix = MvxHexParser.ColorFromHexString("FF8CB63C");
        public static readonly Color Accent = TorvitecOrange;
        public static readonly Color AccentDark = MvxHexParser.ColorFromHexString("FFC97B22");
        public static readonly Color FontSecondary = MvxHexParser.ColorFromHexString("FF79797b");
        public static readonly Color NotificationTorvitecDark = MvxHexParser.ColorFromHexString("ffB7B7B7");
        public static readonly Color NotificationTorvitec = MvxHexParser.ColorFromHexString("FF003A7D");
        public static readonly Color NotificationVelretix = MvxHexParser.ColorFromHexString("FF8CB63C");
        public static readonly Color StateInactive = MvxHexParser.ColorFromHexString("FF595959");
        public static readonly Color StateActive = Primary;
        public static readonly Color TextOnprimary = White;
        public static readonly Color TextFootnote = StateInactive;
        public static readonly Color TextOverlay = MvxHexParser.ColorFromHexString("FFB7B7B7");
        public static readonly Color TextError = MvxHexParser.ColorFromHexString("FFCC0000");
        public static readonly Color TextSuccess = MvxHexParser.ColorFromHexString("FF4BB543");
        
        public static readonly Color Dividerline = MvxHexParser.ColorFromHexString("FFd2d2d2");
        public static readonly Color LightGrey = MvxHexParser.ColorFromHexString("FF8889a4");
        public static readonly Color DarkGray = MvxHexParser.ColorFromHexString("FF434343");
        public static readonly Color WidgetBackground = MvxHexParser.ColorFromHexString("CCFFFFFF");
    }
}
