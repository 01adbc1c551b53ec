// Stands in for MvvmCross (core): the platform-neutral part of MvvmCross.Binding, binding
// contexts and their owners, fluent binding sets, target bindings and their factory registry,
// value combiners. A set's Apply binds: each target takes its source's value (converted,
// combined) at once and on each PropertyChanged along the source path.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Input;
using MvvmCross.Base;
using MvvmCross.Binding.Bindings;
using MvvmCross.Binding.Bindings.SourceSteps;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Binding.Combiners;
using MvvmCross.Converters;
using MvvmCross.Logging;

namespace MvvmCross.Binding
{
    public enum MvxBindingMode
    {
        Default,
        TwoWay,
        OneWay,
        OneTime,
        OneWayToSource
    }
}

namespace MvvmCross.Binding.Extensions
{
    /// <summary>Count, ElementAt and position on a non-generic sequence, as item sources are.</summary>
    public static class MvxEnumerableExtensions
    {
        public static int Count(this IEnumerable enumerable)
            => enumerable is ICollection collection ? collection.Count : Enumerable.Count(enumerable.Cast<object>());

        public static object ElementAt(this IEnumerable enumerable, int position)
            => enumerable is IList list ? list[position] : Enumerable.ElementAt(enumerable.Cast<object>(), position);

        public static int GetPosition(this IEnumerable items, object item)
        {
            var position = 0;
            foreach (var candidate in items)
            {
                if (Equals(candidate, item)) return position;
                position++;
            }
            return -1;
        }
    }
}

namespace MvvmCross.Binding.Bindings.SourceSteps
{
    public class MvxSourceStepDescription
    {
        public string SourcePropertyPath { get; set; }
        public IMvxValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public IMvxValueCombiner Combiner { get; set; }
        public IList<MvxSourceStepDescription> InnerSteps { get; set; }
    }
}

namespace MvvmCross.Binding.Bindings
{
    public class MvxBindingDescription
    {
        public string TargetName { get; set; }
        public MvxSourceStepDescription Source { get; set; }
        public MvxBindingMode Mode { get; set; }
        public object CommandParameter { get; set; }
    }
}

namespace MvvmCross.Binding.Combiners
{
    /// <summary>Makes one value of the values of several source steps; a value counts as true when it is true or, not being a bool, not null.</summary>
    public interface IMvxValueCombiner
    {
        object Combine(IList<object> values);
    }

    public class MvxNotValueCombiner : IMvxValueCombiner
    {
        public object Combine(IList<object> values) => !MvxBooleans.IsTrue(values.FirstOrDefault());
    }

    public class MvxFormatValueCombiner : IMvxValueCombiner
    {
        public object Combine(IList<object> values) => string.Format((string)values[0], values.Skip(1).ToArray());
    }

    public class MvxOrValueCombiner : IMvxValueCombiner
    {
        public object Combine(IList<object> values) => values.Any(MvxBooleans.IsTrue);
    }

    public class MvxAndValueCombiner : IMvxValueCombiner
    {
        public object Combine(IList<object> values) => values.All(MvxBooleans.IsTrue);
    }

    public static class MvxBooleans
    {
        public static bool IsTrue(object value) => value is bool b ? b : value != null;
    }
}

namespace MvvmCross.Binding.Bindings.Target
{
    public class MvxTargetChangedEventArgs : EventArgs
    {
        public MvxTargetChangedEventArgs(object value)
        {
            Value = value;
        }

        public object Value { get; }
    }

    public interface IMvxTargetBinding : IDisposable
    {
        Type TargetValueType { get; }
        MvxBindingMode DefaultMode { get; }
        void SetValue(object value);
        void SubscribeToEvents();
        event EventHandler<MvxTargetChangedEventArgs> ValueChanged;
    }

    /// <summary>Binding to one property of a target, which it holds weakly.</summary>
    public abstract class MvxTargetBinding : IMvxTargetBinding
    {
        private readonly WeakReference _target;

        protected MvxTargetBinding(object target)
        {
            _target = new WeakReference(target);
        }

        protected object Target => _target.Target;

        public abstract Type TargetValueType { get; }

        public virtual MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        public abstract void SetValue(object value);

        public virtual void SubscribeToEvents() { }

        public event EventHandler<MvxTargetChangedEventArgs> ValueChanged;

        protected virtual void FireValueChanged(object newValue) => ValueChanged?.Invoke(this, new MvxTargetChangedEventArgs(newValue));

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing) { }
    }

    public abstract class MvxTargetBinding<TTarget, TValue> : MvxTargetBinding where TTarget : class
    {
        protected MvxTargetBinding(TTarget target) : base(target) { }

        protected new TTarget Target => (TTarget)base.Target;

        public override Type TargetValueType => typeof(TValue);

        public override void SetValue(object value) => SetValue((TValue)value);

        protected abstract void SetValue(TValue value);

        protected void FireValueChanged(TValue newValue) => base.FireValueChanged(newValue);
    }

    /// <summary>Sets values on the target through SetValueImpl while the target is alive.</summary>
    public abstract class MvxConvertingTargetBinding : MvxTargetBinding
    {
        protected MvxConvertingTargetBinding(object target) : base(target) { }

        /// <summary>
        /// In MvvmCross this method first passes the value through MakeSafeValue and marks the
        /// target as being updated before calling SetValueImpl. This stub hands the raw value
        /// straight to SetValueImpl when the target is alive.
        /// </summary>
        public override void SetValue(object value)
        {
            var target = Target;
            if (target != null)
                SetValueImpl(target, value);
        }

        protected abstract void SetValueImpl(object target, object value);
    }
}

namespace MvvmCross.Binding.Bindings.Target.Construction
{
    public interface IMvxTargetBindingFactoryRegistry
    {
        void AddOrOverwrite(Type targetType, string targetName, Func<object, IMvxTargetBinding> factory);
        bool TryCreateBinding(object target, string targetName, out IMvxTargetBinding binding);
    }

    /// <summary>Custom target bindings by target type (or a base of it) and binding name.</summary>
    public class MvxTargetBindingFactoryRegistry : IMvxTargetBindingFactoryRegistry
    {
        private readonly Dictionary<(Type, string), Func<object, IMvxTargetBinding>> _factories =
            new Dictionary<(Type, string), Func<object, IMvxTargetBinding>>();

        public void AddOrOverwrite(Type targetType, string targetName, Func<object, IMvxTargetBinding> factory)
            => _factories[(targetType, targetName)] = factory;

        /// <summary>
        /// Only factories registered in this stub are tried, so an unregistered target name gives
        /// false. MvvmCross's registry also falls back to a reflection-based binding on a property
        /// of that name. Here that fallback sits in MvxFluentBinding.CreateTarget instead.
        /// </summary>
        public bool TryCreateBinding(object target, string targetName, out IMvxTargetBinding binding)
        {
            binding = null;
            if (target == null) return false;
            foreach (var type in new[] { target.GetType() }.Concat(BaseTypesOf(target.GetType())).Concat(target.GetType().GetInterfaces()))
            {
                if (_factories.TryGetValue((type, targetName), out var factory))
                {
                    binding = factory(target);
                    return binding != null;
                }
            }
            return false;
        }

        private static IEnumerable<Type> BaseTypesOf(Type type)
        {
            for (var baseType = type.BaseType; baseType != null; baseType = baseType.BaseType)
                yield return baseType;
        }
    }

    public static class MvxTargetBindingFactoryRegistryExtensions
    {
        public static void RegisterCustomBindingFactory<TView>(this IMvxTargetBindingFactoryRegistry registry, string customName, Func<TView, IMvxTargetBinding> creator)
            where TView : class
            => registry.AddOrOverwrite(typeof(TView), customName, target => creator((TView)target));
    }
}

namespace MvvmCross.Binding.BindingContext
{
    public interface IMvxBindingContext : IDisposable
    {
        object DataContext { get; set; }
        event EventHandler DataContextChanged;
        void DelayBind(Action action);
        void RegisterBinding(object target, IDisposable binding);
        void ClearAllBindings();
    }

    public interface IMvxBindingContextOwner
    {
        IMvxBindingContext BindingContext { get; set; }
    }

    /// <summary>Holds the data context, the bindings registered on it and the bindings delayed until it is set.</summary>
    public class MvxBindingContext : IMvxBindingContext
    {
        private readonly List<Action> _delayedActions = new List<Action>();
        private readonly List<IDisposable> _bindings = new List<IDisposable>();
        private object _dataContext;

        public MvxBindingContext(object dataContext = null)
        {
            _dataContext = dataContext;
        }

        public event EventHandler DataContextChanged;

        public object DataContext
        {
            get => _dataContext;
            set
            {
                if (ReferenceEquals(_dataContext, value)) return;
                _dataContext = value;
                RunDelayedActions();
                DataContextChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public virtual void DelayBind(Action action)
        {
            _delayedActions.Add(action);
            if (_dataContext != null) RunDelayedActions();
        }

        private void RunDelayedActions()
        {
            var actions = _delayedActions.ToList();
            _delayedActions.Clear();
            foreach (var action in actions) action();
        }

        /// <summary>
        /// The target argument is ignored here, and bindings are kept in one flat list. MvvmCross
        /// stores each binding with its target so that one target's bindings can be cleared on
        /// their own.
        /// </summary>
        public virtual void RegisterBinding(object target, IDisposable binding) => _bindings.Add(binding);

        public virtual void ClearAllBindings()
        {
            foreach (var binding in _bindings.ToList()) binding.Dispose();
            _bindings.Clear();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
            if (isDisposing) ClearAllBindings();
        }
    }

    /// <summary>A binding context that runs its delayed binds like MvxBindingContext here.</summary>
    public class MvxTaskBasedBindingContext : MvxBindingContext
    {
    }

    public static class MvxBindingContextOwnerExtensions
    {
        public static MvxFluentBindingDescriptionSet<TTarget, TSource> CreateBindingSet<TTarget, TSource>(this TTarget target)
            where TTarget : class, IMvxBindingContextOwner
            => new MvxFluentBindingDescriptionSet<TTarget, TSource>(target);

        public static void DelayBind(this IMvxBindingContextOwner owner, Action action) => owner.BindingContext.DelayBind(action);

        public static void ClearAllBindings(this IMvxBindingContextOwner owner) => owner.BindingContext?.ClearAllBindings();
    }

    /// <summary>The bindings of one owner, described fluently and registered on its context by Apply.</summary>
    public class MvxFluentBindingDescriptionSet<TOwningTarget, TSource> : IDisposable
        where TOwningTarget : class, IMvxBindingContextOwner
    {
        private readonly TOwningTarget _bindingContextOwner;
        private readonly List<IMvxFluentBindingDescription> _descriptions = new List<IMvxFluentBindingDescription>();

        public MvxFluentBindingDescriptionSet(TOwningTarget bindingContextOwner)
        {
            _bindingContextOwner = bindingContextOwner;
        }

        public MvxFluentBindingDescription<TOwningTarget, TSource> Bind() => Bind(_bindingContextOwner);

        public MvxFluentBindingDescription<TChildTarget, TSource> Bind<TChildTarget>(TChildTarget childTarget) where TChildTarget : class
        {
            var description = new MvxFluentBindingDescription<TChildTarget, TSource>(childTarget);
            _descriptions.Add(description);
            return description;
        }

        public void Apply()
        {
            var context = _bindingContextOwner.BindingContext;
            foreach (var description in _descriptions)
                context?.RegisterBinding(description.TargetObject, new MvxFluentBinding(context, description.TargetObject, description.BindingDescription));
            _descriptions.Clear();
        }

        public void Dispose() => Apply();
    }

    public interface IMvxFluentBindingDescription
    {
        object TargetObject { get; }
        MvxBindingDescription BindingDescription { get; }
    }

    public class MvxFluentBindingDescription<TTarget, TSource> : IMvxFluentBindingDescription where TTarget : class
    {
        public MvxFluentBindingDescription(TTarget target)
        {
            Target = target;
        }

        public TTarget Target { get; }
        public object TargetObject => Target;
        public MvxBindingDescription BindingDescription { get; } = new MvxBindingDescription { Source = new MvxSourceStepDescription() };

        private static string PathOf(LambdaExpression expression)
        {
            var parts = new List<string>();
            var body = expression.Body is UnaryExpression unary ? unary.Operand : expression.Body;
            for (var member = body as MemberExpression; member != null; member = member.Expression as MemberExpression)
                parts.Insert(0, member.Member.Name);
            return string.Join(".", parts);
        }

        public MvxFluentBindingDescription<TTarget, TSource> For(string targetPropertyName)
        {
            BindingDescription.TargetName = targetPropertyName;
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> For(Expression<Func<TTarget, object>> targetPropertyPath)
            => For(PathOf(targetPropertyPath));

        /// <summary>A method call such as a BindXxx() extension gives the binding name it returns.</summary>
        public MvxFluentBindingDescription<TTarget, TSource> For(Expression<Func<TTarget, string>> targetPropertyName)
            => For(targetPropertyName.Body is MethodCallExpression ? targetPropertyName.Compile()(Target) : PathOf(targetPropertyName));

        public MvxFluentBindingDescription<TTarget, TSource> To(string sourcePropertyPath)
        {
            BindingDescription.Source.SourcePropertyPath = sourcePropertyPath;
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> To(Expression<Func<TSource, object>> sourceProperty) => To(PathOf(sourceProperty));

        public MvxFluentBindingDescription<TTarget, TSource> ByCombining(IMvxValueCombiner combiner, params Expression<Func<TSource, object>>[] properties)
        {
            BindingDescription.Source.Combiner = combiner;
            BindingDescription.Source.InnerSteps = properties.Select(p => new MvxSourceStepDescription { SourcePropertyPath = PathOf(p) }).ToList();
            return this;
        }

        /// <summary>Each path is a source property path or a quoted literal, as in the text binding language.</summary>
        public MvxFluentBindingDescription<TTarget, TSource> ByCombining(IMvxValueCombiner combiner, params string[] paths)
        {
            BindingDescription.Source.Combiner = combiner;
            BindingDescription.Source.InnerSteps = paths.Select(p => new MvxSourceStepDescription { SourcePropertyPath = p }).ToList();
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> Mode(MvxBindingMode mode)
        {
            BindingDescription.Mode = mode;
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> OneWay() => Mode(MvxBindingMode.OneWay);
        public MvxFluentBindingDescription<TTarget, TSource> TwoWay() => Mode(MvxBindingMode.TwoWay);
        public MvxFluentBindingDescription<TTarget, TSource> OneTime() => Mode(MvxBindingMode.OneTime);

        public MvxFluentBindingDescription<TTarget, TSource> WithConversion(IMvxValueConverter converter, object converterParameter = null)
        {
            BindingDescription.Source.Converter = converter;
            BindingDescription.Source.ConverterParameter = converterParameter;
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> WithConversion<TValueConverter>(object converterParameter = null)
            where TValueConverter : IMvxValueConverter, new()
            => WithConversion(new TValueConverter(), converterParameter);

        /// <summary>A converter by name, recorded as ConverterName.</summary>
        public MvxFluentBindingDescription<TTarget, TSource> WithConversion(string converterName, object converterParameter = null)
        {
            // The name is only recorded, and the description's Converter keeps whatever it held
            // before, so the binding runs without the named converter. MvvmCross looks a named
            // converter up in its converter registry and applies it.
            BindingDescription.Source.ConverterParameter = converterParameter;
            ConverterName = converterName;
            return this;
        }

        public string ConverterName { get; private set; }

        public MvxFluentBindingDescription<TTarget, TSource> WithDictionaryConversion<TFrom, TTo>(IDictionary<TFrom, TTo> converterParameter)
            => WithConversion(new MvxDictionaryValueConverter<TFrom, TTo>(converterParameter));

        public MvxFluentBindingDescription<TTarget, TSource> CommandParameter(object parameter)
        {
            BindingDescription.CommandParameter = parameter;
            return this;
        }
    }

    /// <summary>
    /// One applied binding: the target binding (a registered one for the target's type and name,
    /// else the named property of the target) takes the source's value from the context's data
    /// context, converted, at once and whenever the data context or a property on the source path
    /// changes (once only for OneTime); without a data context it takes the default of its value type. In TwoWay mode, what the target reports goes back to the
    /// source. A command bound with a CommandParameter runs with it.
    /// </summary>
    internal sealed class MvxFluentBinding : IDisposable
    {
        private readonly IMvxBindingContext _context;
        private readonly MvxBindingDescription _description;
        private readonly IMvxTargetBinding _target;
        private readonly List<(INotifyPropertyChanged Source, string Name)> _observed = new List<(INotifyPropertyChanged, string)>();

        public MvxFluentBinding(IMvxBindingContext context, object target, MvxBindingDescription description)
        {
            _context = context;
            _description = description;
            _target = CreateTarget(target, description.TargetName);
            if (_target == null)
                return;
            var mode = description.Mode == MvxBindingMode.Default ? _target.DefaultMode : description.Mode;
            if (mode == MvxBindingMode.TwoWay || mode == MvxBindingMode.OneWayToSource)
            {
                _target.SubscribeToEvents();
                _target.ValueChanged += OnTargetChanged;
            }
            if (mode == MvxBindingMode.OneWayToSource)
                return;
            if (mode != MvxBindingMode.OneTime)
                _context.DataContextChanged += OnDataContextChanged;
            Update(mode != MvxBindingMode.OneTime);
        }

        private static IMvxTargetBinding CreateTarget(object target, string name)
        {
            if (Mvx.IoCProvider?.TryResolve<IMvxTargetBindingFactoryRegistry>(out var registry) == true
                && registry.TryCreateBinding(target, name ?? string.Empty, out var binding))
                return binding;
            return string.IsNullOrEmpty(name) ? null : MvxPropertyTargetBinding.Create(target, name);
        }

        private void OnDataContextChanged(object sender, EventArgs e) => Update(true);

        /// <summary>The target (a view) takes the change on the main thread: at once there, else posted to it, if the source is still watched then.</summary>
        private void OnSourceChanged(object sender, PropertyChangedEventArgs e)
        {
            void Changed()
            {
                if (_observed.Any(o => o.Source == sender && (string.IsNullOrEmpty(e.PropertyName) || o.Name == e.PropertyName)))
                    Update(true);
            }
            if (Mvx.IoCProvider?.TryResolve<IMvxMainThreadAsyncDispatcher>(out var dispatcher) == true)
                dispatcher.ExecuteOnMainThreadAsync(Changed);
            else
                Changed();
        }

        private void Update(bool observe)
        {
            lock (_observed)
            {
                foreach (var (source, _) in _observed)
                    source.PropertyChanged -= OnSourceChanged;
                _observed.Clear();
                var dataContext = _context.DataContext;
                try
                {
                    var value = dataContext != null ? Evaluate(_description.Source, dataContext, observe)
                        : _target.TargetValueType is { IsValueType: true } type ? Activator.CreateInstance(type) : null;
                    if (_description.CommandParameter != null && value is ICommand command)
                        value = new MvxParameterCommand(command, _description.CommandParameter);
                    _target.SetValue(value);
                }
                catch (Exception exception)
                {
                    Warn(exception);
                }
            }
        }

        private object Evaluate(MvxSourceStepDescription step, object source, bool observe)
        {
            var value = step.Combiner != null
                ? step.Combiner.Combine(step.InnerSteps.Select(s => Evaluate(s, source, observe)).ToList())
                : step.SourcePropertyPath is { Length: > 1 } path && path[0] == '\'' && path[^1] == '\''
                    ? path.Substring(1, path.Length - 2)
                    : Walk(source, step.SourcePropertyPath, observe);
            return step.Converter == null ? value : step.Converter.Convert(value, _target.TargetValueType, step.ConverterParameter, CultureInfo.CurrentUICulture);
        }

        /// <summary>The value at the dotted path; each object on the way is watched when asked.</summary>
        private object Walk(object source, string path, bool observe)
        {
            foreach (var name in string.IsNullOrEmpty(path) ? Array.Empty<string>() : path.Split('.'))
            {
                if (source == null)
                    return null;
                if (observe && source is INotifyPropertyChanged notifying)
                {
                    notifying.PropertyChanged += OnSourceChanged;
                    _observed.Add((notifying, name));
                }
                source = source.GetType().GetProperty(name)?.GetValue(source);
            }
            return source;
        }

        private void OnTargetChanged(object sender, MvxTargetChangedEventArgs e)
        {
            var path = _description.Source.SourcePropertyPath ?? string.Empty;
            var cut = path.LastIndexOf('.');
            var owner = cut < 0 ? _context.DataContext : Walk(_context.DataContext, path.Substring(0, cut), false);
            var property = owner?.GetType().GetProperty(path.Substring(cut + 1));
            if (property?.SetMethod == null)
                return;
            var converter = _description.Source.Converter;
            var value = converter == null ? e.Value : converter.ConvertBack(e.Value, property.PropertyType, _description.Source.ConverterParameter, CultureInfo.CurrentUICulture);
            property.SetValue(owner, property.PropertyType.MakeSafeValueCore(value));
        }

        private void Warn(Exception exception)
        {
            if (Mvx.IoCProvider?.TryResolve<IMvxLogProvider>(out var logProvider) == true)
                logProvider.GetLogFor<MvxFluentBinding>().Warn("Binding {0} to {1} failed: {2}", _description.TargetName, _description.Source.SourcePropertyPath, exception);
        }

        public void Dispose()
        {
            if (_target == null)
                return;
            _context.DataContextChanged -= OnDataContextChanged;
            _target.ValueChanged -= OnTargetChanged;
            lock (_observed)
            {
                foreach (var (source, _) in _observed)
                    source.PropertyChanged -= OnSourceChanged;
                _observed.Clear();
            }
            _target.Dispose();
        }
    }

    /// <summary>A named property of the target, or of what a dotted path on it leads to.</summary>
    internal sealed class MvxPropertyTargetBinding : MvxConvertingTargetBinding
    {
        private readonly PropertyInfo _property;

        private MvxPropertyTargetBinding(object owner, PropertyInfo property) : base(owner)
        {
            _property = property;
        }

        public static MvxPropertyTargetBinding Create(object target, string path)
        {
            var names = path.Split('.');
            foreach (var name in names.Take(names.Length - 1))
                target = target?.GetType().GetProperty(name)?.GetValue(target);
            var property = target?.GetType().GetProperty(names[^1]);
            return property?.SetMethod == null ? null : new MvxPropertyTargetBinding(target, property);
        }

        public override Type TargetValueType => _property.PropertyType;

        protected override void SetValueImpl(object target, object value) => _property.SetValue(target, _property.PropertyType.MakeSafeValueCore(value));
    }

    /// <summary>The bound command, run with the binding's command parameter.</summary>
    internal sealed class MvxParameterCommand : ICommand
    {
        private readonly ICommand _command;
        private readonly object _parameter;

        public MvxParameterCommand(ICommand command, object parameter)
        {
            _command = command;
            _parameter = parameter;
        }

        public event EventHandler CanExecuteChanged
        {
            add => _command.CanExecuteChanged += value;
            remove => _command.CanExecuteChanged -= value;
        }

        public bool CanExecute(object parameter) => _command.CanExecute(_parameter);

        public void Execute(object parameter) => _command.Execute(_parameter);
    }

    /// <summary>Looks the source value up in a dictionary; a missing key gives the target type's default.</summary>
    public class MvxDictionaryValueConverter<TFrom, TTo> : MvxValueConverter<TFrom, TTo>
    {
        private readonly IDictionary<TFrom, TTo> _map;

        public MvxDictionaryValueConverter(IDictionary<TFrom, TTo> map)
        {
            _map = map;
        }

        protected override TTo Convert(TFrom value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            => value != null && _map.TryGetValue(value, out var converted) ? converted : default;
    }
}
