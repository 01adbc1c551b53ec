namespace Torvitec.BlueControl.Core.Loading
{
    public enum LoadIntent
    {
        /// <summary>
        /// Initiales Laden; es liegt noch kein Inhalt vor.
        ///</summary>
        Initial,
        /// <summary>
        /// Es wurde bereits ein vollständiges Ladeergebnis geladen.
        ///</summary>
        HadFullContent,
        /// <summary>
        /// Es wurde bereits ein teilweises Ladeergebnis geladen.
        ///</summary>
        HadPartialContent,
        /// <summary>
        /// Es wurde bereits in ein leeres Ladeergebnis geladen.
        ///</summary>
        WasEmpty
    }
}
