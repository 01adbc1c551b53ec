namespace Torvitec.BlueControl.Core.Loading
{
    public interface ILoadStateMachine
    {
        /// <summary>
        /// Wahr, falls der Ladezyklus abgeschlossen ist.
        /// Dabei ist es gleich, ob kein Ergebnis vorhanden ist oder nicht.
        /// </summary>
        bool IsLoaded { get; }

        /// <summary>
        /// Wahr, falls das ViewModel im Moment noch lädt.
        /// </summary>
        bool IsLoading { get; }

        /// <summary>
        /// Wahr, falls es sich um den ersten Ladezyklus für das ViewModel handelt.
        /// </summary>
        bool IsInitiallyLoading { get; }

        /// <summary>
        /// Wahr, falls das ViewModel Neuladen und mindestns einen vorhanadenen Ladezyklus ist.
        /// </summary>
        bool IsReloading { get; }

        /// <summary>
        /// Wahr, falls das ViewModel bereits einmal geladen wurde.
        /// </summary>
        bool HasBeenLoadedBefore { get; }

        /// <summary>
        /// Wahr, falls das ViewModel in einem Ladefehler ist.
        /// </summary>
        bool IsFailure { get; }

        /// <summary>
        /// Wahr, falls das ViewModel in keinem Ladefehler ist.
        /// </summary>
        bool IsNotFailure { get; }

        /// <summary>
        /// Wahr, falls das ViewModel ein leeres Ladeergebnis hat.
        /// Ist stets exkludierend zu .HasContent
        /// </summary>
        bool IsEmpty { get; }

        /// <summary>
        /// Wahr, falls das ViewModel ein nicht-leeres Ladeergebnis hat.
        /// Ist stets exkludierend zu .IsEmpty
        /// </summary>
        bool HasContent { get; }

        /// <summary>
        /// Wahr, falls das ViewModel ein Ladeergebnis (Voll) vorliegen hat.
        /// Ist stets exkludierend zu <c>HasPartialContent</c>.
        /// </summary>
        bool HasFullContent { get; }

        /// <summary>
        /// Wahr, falls das ViewModel ein Ladeergebnis (Partiell) vorliegen hat.
        /// Ist stets exkludierend zu <c>HasFullContent</c>.
        /// </summary>
        bool HasPartialContent { get; }

        /// <summary>
        /// Wahr, falls das ViewModel ein wie auch immer geartetes Ladeergebnis hat
        /// oder sich selbst im Neuladen-Zyklus befindet.
        /// </summary>
        bool HasContentOrReloading { get; }

        /// <summary>
        /// Der im letzten Ladefehler angegebene Fehlercode.
        /// </summary>
        string FailureMessage { get; }
    }
}
