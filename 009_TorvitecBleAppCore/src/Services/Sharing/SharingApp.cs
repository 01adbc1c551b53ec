namespace Torvitec.BleApp.Core.Services.Sharing
{
    /// <summary>
    /// The app a share goes to.
    /// </summary>
    public enum SharingApp
    {
        /// <summary>The app the user picks.</summary>
        User,

        /// <summary>An app the caller names.</summary>
        Custom
    }
}
