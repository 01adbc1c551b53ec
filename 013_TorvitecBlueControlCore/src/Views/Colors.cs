using System.CodeDom.Compiler;
using System.Drawing;

namespace Torvitec.BlueControl.Core.Views
{
    /// <summary>
    /// Color declarations for the GarneriaApp.
    /// If primary color and accent color are used for button-text, use
    /// white and black respectively.
    /// </summary>
    [GeneratedCode( "t4 colors compiler", "2" )]
    public static class Colors
    {
        public static readonly Color White = Color.FromArgb( 255, 255, 255, 255 );
        public static readonly Color Black = Color.FromArgb( 255, 0, 0, 0 );

        public static readonly Color Primary = Color.FromArgb( 255, 0, 58, 125 );
        public static readonly Color PrimaryDark = Color.FromArgb( 255, 0, 44, 95 );
        public static readonly Color Primary20p = Color.FromArgb( 255, 204, 213, 223 );

        public static readonly Color AppIconBackground = Color.FromArgb( 255, 0, 58, 125 );

        public static readonly Color Accent = Color.FromArgb( 255, 249, 173, 9 );

        public static readonly Color Divider = Color.FromArgb( 255, 237, 237, 237 );

        public static readonly Color FontPrimary = Color.FromArgb( 255, 57, 55, 55 );
        public static readonly Color FontSecondary = Color.FromArgb( 255, 121, 121, 123 );

        public static readonly Color Positive = Color.FromArgb( 255, 95, 186, 125 );
        public static readonly Color Negative = Color.FromArgb( 255, 251, 73, 73 );
        public static readonly Color Pressed = Color.FromArgb( 255, 241, 241, 241 );

        public static readonly Color MenuBackground = White;
        public static readonly Color DigitDisplayBackground = Color.FromArgb( 255, 0, 44, 95 );
    }
}
