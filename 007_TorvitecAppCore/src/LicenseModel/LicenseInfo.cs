namespace Torvitec.App.Core.LicenseModel
{
    public static class LicenseInfo
    {
        /// <summary>
        /// File name of the license information file.
        /// </summary>
        public const string LicenseInfoFileName = "licenses.json";
    }
}
