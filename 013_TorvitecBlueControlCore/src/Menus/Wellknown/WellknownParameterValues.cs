namespace Torvitec.BlueControl.Core.Menus.Wellknown
{
	/// <summary>
	/// Reset menu values: 1 resets the maintenance interval, 4 restores the factory settings.
	/// </summary>
	public static class WellknownParameterValues
	{
		public static class ResetMenu
		{
			/// <summary>
			/// Reset parameter value for resetting the maintenance interval.
			/// </summary>
			public const short ResetMaintenanceInterval = 1;

			/// <summary>
			/// Reset parameter value for restoring the factory settings.
			/// </summary>
			public const short RestoreFactorySettings = 4;
		}
	}
}
