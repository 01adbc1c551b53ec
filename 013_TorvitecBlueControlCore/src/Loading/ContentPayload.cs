/*
 * Collects view models loaded by several jobs, keyed by an enum content type. Each Append records
 * the type and adds the items both to a flat list in append order and to a per-type list.
 * GetResult() returns everything, while GetResult(type) returns one type's items. The type set can
 * also hold types that have no items.
 */
using Torvitec.App.Core.ViewModels;
using Torvitec.Core;
using System.Collections.Generic;
using System.Linq;

namespace Torvitec.BlueControl.Core.Loading
{
    public class ContentPayload<TPayload, TViewModel> : IContentPayload<TPayload, TViewModel>
            where TPayload : System.Enum
            where TViewModel : BaseItemViewModel
    {
        /// <summary>
        /// Holds every type marked by AddType or Append, including types appended with an empty
        /// sequence, so HasForType can be true while GetResult(type) is empty.
        /// </summary>
        private readonly HashSet<TPayload> _types = new HashSet<TPayload>();
        private readonly List<TViewModel> _results = new List<TViewModel>();
        private readonly Dictionary<TPayload, List<TViewModel>> _typedResults = new Dictionary<TPayload, List<TViewModel>>();

        public bool HasForType(TPayload loadedType)
        {
            return _types.Contains(loadedType);
        }

        public bool AddType(TPayload loadedType)
        {
            return _types.Add(loadedType);
        }

        public void Append(TPayload loadedType, TViewModel viewModel)
        {
            Guard.NotNull(loadedType, nameof(loadedType));
            Guard.NotNull(viewModel, nameof(viewModel));

            AddType(loadedType);
            _results.Add(viewModel);

            if (_typedResults.ContainsKey(loadedType))
            {
                _typedResults[loadedType].Add(viewModel);
            }
            else
            {
                _typedResults[loadedType] = new List<TViewModel> { viewModel };
            }
        }

        public void Append(TPayload loadedType, IEnumerable<TViewModel> viewModels)
        {
            Guard.NotNull(loadedType, nameof(loadedType));

            // Materialized once; for a type seen here for the first time, this list becomes the
            // stored per-type list.
            var items = Guard.ItemsNotNull(viewModels, nameof(viewModels)).ToList();

            AddType(loadedType);
            _results.AddRange(items);

            if (_typedResults.ContainsKey(loadedType))
            {
                _typedResults[loadedType].AddRange(items);
            }
            else
            {
                _typedResults[loadedType] = items;
            }
        }

        
        /// <summary>
        /// Unknown types get a new empty list, which is not stored.
        /// </summary>
        public virtual IReadOnlyList<TViewModel> GetResult(TPayload loadedType)
        {
            _typedResults.TryGetValue(loadedType, out var items);
            return items ?? new List<TViewModel>();
        }

        /// <summary>
        /// Returns the live internal list, so later Appends keep extending what callers already
        /// hold.
        /// </summary>
        public virtual IReadOnlyList<TViewModel> GetResult()
        {
            return _results;
        }
    }
}
