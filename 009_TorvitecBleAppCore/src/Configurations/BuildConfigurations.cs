namespace Torvitec.BleApp.Core.Configurations
{
    /// <summary>
    /// Switches fixed for this build.
    /// </summary>
    public static class BuildConfigurations
    {
        /// <summary>
        /// Keys may be shared secured by a second factor (SMS or e-mail).
        /// </summary>
        public const bool ConfigEnable2FA = true;

        /// <summary>
        /// Several keys may be created in one go.
        /// </summary>
        public const bool ConfigKeyCreationAllowMultiples = false;

        /// <summary>
        /// Library debug output goes to the console.
        /// </summary>
        public const bool ConfigLibraryLogs = false;

        /// <summary>
        /// The backend is the live one (shown as "live" or "dev").
        /// </summary>
        public const bool ConfigLiveApi = false;

        /// <summary>
        /// Receipt checks are answered "valid" without the server; off, so every purchase is
        /// verified by the backend.
        /// </summary>
        public const bool ConfigSimulateInAppBillingVerification = false;

        /// <summary>
        /// Users see the full exception text.
        /// </summary>
        public const bool ConfigUserfacingExceptions = false;
    }
}
