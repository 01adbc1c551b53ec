using System.Collections.Generic;

namespace Torvitec.BlueControl.Core.Filters
{
    /// <summary>
    /// Definiert die Signatur eines Ausfilters. Zusätzlich kann mata auch eine Lazy-Auswertung implementieren.
    /// In einem Filter sollten keine neuen Objekte erzeugt werden. Ansonsten effektiv das .Where() verwenden 
    /// hier nur für eine klare Kapselung eingearbeitet.
    /// </summary>
    /// <typeparam name="T">Der zu filternde Datentyp</typeparam>
    public interface IFilter<T>
    {
        /// <summary>
        /// Schmeißt ein beliebiges Objekt von Typ T in den Filter und wertet dieses aus.
        /// </summary>
        /// <param name="items">Das utnersuchte Objekt</param>
        IEnumerable<T> Filter(IEnumerable<T> items);
    }
}
