namespace Torvitec.BleApp.Core.Configurations
{
    /// <summary>
    /// Brand of the running app, set once by the platform setup from its package name.
    /// </summary>
    public static class OemConfiguration
    {
        public static string PackageName { get; set; }

        public static CustomAppId CustomerAppId { get; set; } = CustomAppId.Default;
    }
}
