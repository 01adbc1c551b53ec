/*
 * Wraps an ObservableCollection as a read-only view and makes the base class's protected change
 * events public, so callers can subscribe without casting to the change-notification interfaces.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

#nullable enable

namespace Torvitec.Core.Collections.ObjectModel;

public class ReadOnlyObservableList<T> : ReadOnlyObservableCollection<T>
{
    public ReadOnlyObservableList (ObservableCollection<T> list) : base (list)
    {
    }

    public new event NotifyCollectionChangedEventHandler? CollectionChanged
    {
        // Forwarding to the base event keeps one event, so handlers added here get the same
        // notifications.
        add => base.CollectionChanged += value;
        remove => base.CollectionChanged -= value;
    }

    public new event PropertyChangedEventHandler? PropertyChanged
    {
        add => base.PropertyChanged += value;
        remove => base.PropertyChanged -= value;
    }
}
