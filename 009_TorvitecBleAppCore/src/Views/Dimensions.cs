namespace Torvitec.BleApp.Core.Views {
	/// <summary>
	/// Diese Klasse ist kein Ersatz für die Android-Ressourcen. Die Eigenschaft `Density` muss importiert werden. `x * Density` ergibt die Größe in Pixel.
	/// Diese <see cref="Views.Dimensions"/> wird neu implementiert, da Microsoft noch kein .NET für Android-Ressourcen anbietet.
	/// </summary>
	public static class Dimensions {
		#region Alphas die den Grad der Transparenz bestimmen

		/// <summary>
		/// Alphas run from 0, fully transparent, to 1, opaque.
		/// </summary>
		public const float AlphaActive = 1.0f;

		public const float AlphaReadMessage = 0.6f;

		public const float AlphaInactive = 0.12f;

		#endregion Alphas die den Grad der Transparenz bestimmen

		#region CardView Elevation

		public const float CardViewDefaultElevation = 2f;

		public const float CardViewReducedElevation = 1f;

		/// <summary>
		/// Recomputed on every read, so later changes to Density take effect; with Density 2.5 this
		/// gives 5 pixels.
		/// </summary>
		public static float CardViewDefaultElevationPixel => CardViewDefaultElevation * Density;

		/// <summary>
		/// With Density 2.5 this gives 2.5 pixels.
		/// </summary>
		public static float CardViewReducedElevationPixel => CardViewReducedElevation * Density;

		#endregion CardView Elevation

		/// <summary>
		/// Wird von <c>Android.Util.DisplayMetricsDensity.Default</c> importiert.
		/// </summary>
		public static float Density = 1f;
	}
}
