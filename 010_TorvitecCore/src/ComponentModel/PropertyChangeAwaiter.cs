/*
 * Lets code await a property of an INotifyPropertyChanged object reaching a given value.
 * PropertyChangeAwaitable resolves the property, and BecomesValue builds an awaiter that
 * subscribes to PropertyChanged through reflection at once. On each change of that property the
 * awaiter reads the value by reflection and compares it with Equals; on a match it unsubscribes,
 * marks itself completed and runs the stored continuation once. IsCompleted reads the live value,
 * so awaiting a property already at the target value does not suspend.
 */
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;

#nullable enable

namespace Torvitec.Core.ComponentModel;

public sealed class
    PropertyChangeAwaitable<TPropertyType>
{
    private readonly INotifyPropertyChanged _instance;
    private readonly PropertyInfo           _propertyInfo;

    public PropertyChangeAwaitable (
        INotifyPropertyChanged instance,
        string                 propertyName)
    {
        Guard.NotNull (instance, nameof (instance));
        Guard.NotNull (propertyName, nameof (propertyName));

        // Looks up a public property on the runtime type, so a property declared only on a derived
        // type is still found.
        var propertyInfo = instance.GetType ().GetProperty (propertyName);

        if (propertyInfo == null)
        {
            throw new ArgumentException (
                "The type " +
                instance.GetType ().Name +
                " has no property " + propertyName,
                nameof (propertyName));
        }

        _instance = instance;
        _propertyInfo = propertyInfo;
    }

    public PropertyChangeAwaitable (
        INotifyPropertyChanged instance,
        PropertyInfo           propertyInfo)
    {
        Guard.NotNull (instance, nameof (instance));
        Guard.NotNull (propertyInfo, nameof (propertyInfo));

        _instance = instance;
        _propertyInfo = propertyInfo;
    }

    public PropertyChangeAwaiter<TPropertyType> BecomesValue (
        TPropertyType value)
    {
        // Each call makes a new awaiter that stays subscribed until the property reaches the
        // value.
        return new PropertyChangeAwaiter<TPropertyType> (
            _instance,
            _propertyInfo,
            value);
    }
}

public sealed class
    PropertyChangeAwaiter<TPropertyType> : INotifyCompletion
{
    private readonly INotifyPropertyChanged _instance;
    private readonly PropertyInfo           _propertyInfo;
    private readonly TPropertyType          _value;

    private Action? _continuation;
    /// <summary>
    /// Volatile so a flag set on the thread that raised the event is seen by OnCompleted on another
    /// thread.
    /// </summary>
    private volatile bool _completed;

    public PropertyChangeAwaiter (
        INotifyPropertyChanged instance,
        PropertyInfo           propertyInfo,
        TPropertyType          value)
    {
        Guard.NotNull (instance, nameof (instance));
        Guard.NotNull (propertyInfo, nameof (propertyInfo));

        _instance = instance;
        _propertyInfo = propertyInfo;
        _value = value;

        // Subscribing in the constructor means an event raised between construction and
        // OnCompleted finds no continuation yet; OnCompleted then sees it completed and resumes
        // at once.
        PropertyChangedReflection.SubscribePropertyChangedEvent (
            _instance,
            OnPropertyChanged);
    }

    private void OnPropertyChanged (
        object                 sender,
        PropertyChangedEventArgs args)
    {
        // Events naming another property, or no property, are ignored.
        if (_propertyInfo.Name != args.PropertyName)
        {
            return;
        }

        if (HasTargetValue ())
        {
            PropertyChangedReflection.UnsubscribePropertyChangedEvent (
                _instance,
                OnPropertyChanged);

            _completed = true;
            // Exchange takes and clears the continuation in one step, so of this handler and
            // OnCompleted only one obtains it and it runs once.
            Interlocked.Exchange (ref _continuation, null)?.Invoke ();
        }
    }

    private bool HasTargetValue ()
    {
        var propertyValue = _propertyInfo.GetValue (_instance);
        // Values are boxed and compared by Equals, so value types match by value: a boxed int 3
        // equals the target 3.
        return Equals (propertyValue, _value);
    }

    public PropertyChangeAwaiter<TPropertyType> GetAwaiter ()
    {
        return this;
    }

    public void OnCompleted (Action continuation)
    {
        // Storing before reading the flag covers a change that completes in between: whichever
        // side exchanges first gets the continuation.
        Interlocked.Exchange (ref _continuation, continuation);

        if (_completed)
        {
            Interlocked.Exchange (ref _continuation, null)?.Invoke ();
        }
    }

    /// <summary>
    /// Reads the property now instead of the flag, so a value already reached completes the await
    /// synchronously.
    /// </summary>
    public bool IsCompleted => HasTargetValue ();

    /// <summary>
    /// There is no result; resuming only signals that the value was reached.
    /// </summary>
    public void GetResult ()
    {
    }
}

internal static class PropertyChangedReflection
{
    public static readonly EventInfo PropertyChangedEvent;

    static PropertyChangedReflection ()
    {
        // Resolved once per process; the interface declares this event, so the lookup is not null.
        PropertyChangedEvent = typeof (INotifyPropertyChanged)
            .GetEvent (nameof (INotifyPropertyChanged.PropertyChanged))!;
    }

    public static void SubscribePropertyChangedEvent (
        INotifyPropertyChanged instance,
        PropertyChangedEventHandler handler)
    {
        Guard.NotNull (instance, nameof (instance));
        Guard.NotNull (handler, nameof (handler));

        // Calls the event's add accessor reflectively, the same as adding the handler with +=.
        PropertyChangedEvent.AddMethod.Invoke (instance, new object[] { handler });
    }

    public static void UnsubscribePropertyChangedEvent (
        INotifyPropertyChanged instance,
        PropertyChangedEventHandler handler)
    {
        Guard.NotNull (instance, nameof (instance));
        Guard.NotNull (handler, nameof (handler));

        PropertyChangedEvent.RemoveMethod.Invoke (
            instance,
            new object[] { handler });
    }
}
