using System.Collections.Generic;
using Torvitec.App.Core.ViewModels;

namespace Torvitec.BlueControl.Core.Loading
{
    public interface IContentPayload<in TPayload, TViewModel>
        where TPayload : System.Enum
        where TViewModel : BaseItemViewModel
    {
        /// <summary>
        /// Wahr, falls der angegebene Ladetyp nicht leer ist.
        /// </summary>
        /// <param name="loadedType">Der zu prüfende Ladetyp</param>
        /// <returns>Wahr, wenn der Typ vorhanden ist</returns>
        bool HasForType(TPayload loadedType);

        /// <summary>
        /// Aktualisiert lediglich die vorhandenen Typen der Payload.
        /// </summary>
        /// <returns>Wahr, wenn der Typ neu hinzugefügt wurde. 
        ///  Falsch, wenn der Typ bereits vorhanden war.</returns>
        bool AddType(TPayload loadedType);

        /// <summary>
        /// Fügt ein weiteres ViewModel an der Payload an.
        /// </summary>
        /// <param name="loadedType">Der Ladetyp</param>
        /// <param name="viewModel">Ein beliebiges BaseItemViewModel</param>
        void Append(TPayload loadedType, TViewModel viewModel);

        /// <summary>
        /// Fügt weitere ViewModels (meist der gleichen Klasse) an der Payload an.
        /// </summary>
        /// <param name="loadedType">Der Ladetyp</param>
        /// <param name="viewModels">Ein Enumerable von BaseItemViewModels</param>
        void Append(TPayload loadedType, IEnumerable<TViewModel> viewModels);

        /// <summary>
        /// Only the view models of the given load type.
        /// </summary>
        IReadOnlyList<TViewModel> GetResult(TPayload loadedType);

        /// <summary>
        /// The view models of all load types together.
        /// </summary>
        IReadOnlyList<TViewModel> GetResult();
    }
}
