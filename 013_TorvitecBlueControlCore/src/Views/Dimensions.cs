/*
 * Shared view opacities and card elevations. An elevation becomes a pixel value by multiplying it
 * by the settable Density, which defaults to 1: for example, 2.0 at density 3 gives 6.
 */
namespace Torvitec.BlueControl.Core.Views
{
    public static class Dimensions
    {
        public static float Density { get; set; } = 1.0f;

        public const float AlphaActive = 1.0f;
        public const float AlphaInactive = 0.5f;

        public const float CardViewDefaultElevation = 2.0f;
        public const float CardViewReducedElevation = 1.0f;

        public static float CardViewDefaultElevationPixel => CardViewDefaultElevation * Density;
        public static float CardViewReducedElevationPixel => CardViewReducedElevation * Density;
    }
}
