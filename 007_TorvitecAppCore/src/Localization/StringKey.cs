namespace Torvitec.App.Core.Localization
{
    /// <summary>
    /// Provides static methods for creating translation keys.
    /// </summary>
    public static class StringKey
    {
        private const string Separator = "_";

        /// <summary>
        /// Parts are joined as given with "_", so empty or null parts give doubled separators, e.g.
        /// ("a", "", "b") becomes "a__b".
        /// </summary>
        public static string Combine(params string[] parts)
        {
            return string.Join(Separator, parts);
        }
    }
}
