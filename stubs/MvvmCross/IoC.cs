// Stands in for MvvmCross (core): MvvmCross.IoC, the container with lazy singletons, constructor
// and property injection, child containers and the registration of an assembly's creatable types.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MvvmCross.Exceptions;

namespace MvvmCross.IoC
{
    public interface IMvxIoCProvider
    {
        bool CanResolve<T>() where T : class;
        bool CanResolve(Type type);
        T Resolve<T>() where T : class;
        object Resolve(Type type);
        bool TryResolve<T>(out T resolved) where T : class;
        bool TryResolve(Type type, out object resolved);
        T GetSingleton<T>() where T : class;
        object GetSingleton(Type type);

        void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class;
        void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class;
        void RegisterSingleton(Type tInterface, object theObject);
        void RegisterSingleton(Type tInterface, Func<object> theConstructor);
        void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom;
        void RegisterType<TInterface>(Func<TInterface> constructor) where TInterface : class;
        void RegisterType(Type tFrom, Type tTo);

        TType ConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface;
        void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface;
        void LazyConstructAndRegisterSingleton<TInterface>(Func<TInterface> constructor) where TInterface : class;

        T IoCConstruct<T>() where T : class;
        T IoCConstruct<T>(IDictionary<string, object> arguments) where T : class;
        T IoCConstruct<T>(object arguments) where T : class;
        object IoCConstruct(Type type, IDictionary<string, object> arguments = null);

        IMvxIoCProvider CreateChildContainer();
    }

    public interface IMvxIocOptions
    {
        /// <summary>
        /// In MvvmCross these options also hold switches for detecting circular references among
        /// singletons and dynamic registrations, and the property injector type to use; this stub
        /// has only the injector options, and its container checks for cycles on every resolve of a
        /// registered type.
        /// </summary>
        IMvxPropertyInjectorOptions PropertyInjectorOptions { get; }
    }

    public class MvxIocOptions : IMvxIocOptions
    {
        public IMvxPropertyInjectorOptions PropertyInjectorOptions { get; set; } = new MvxPropertyInjectorOptions();
    }

    public enum MvxPropertyInjection
    {
        None,
        /// <summary>
        /// MvvmCross also has MvxInjectInterfaceProperties, which fills only the interface
        /// properties marked with its MvxInject attribute; this stub offers only no injection or
        /// all interface properties.
        /// </summary>
        AllInterfaceProperties
    }

    public interface IMvxPropertyInjectorOptions
    {
        /// <summary>
        /// MvvmCross options also carry ThrowIfPropertyInjectionFails; this stub has no such flag,
        /// so a property the container cannot resolve is simply left unset.
        /// </summary>
        MvxPropertyInjection InjectIntoProperties { get; }
    }

    public class MvxPropertyInjectorOptions : IMvxPropertyInjectorOptions
    {
        public MvxPropertyInjection InjectIntoProperties { get; set; } = MvxPropertyInjection.None;
    }

    public interface IMvxPropertyInjector
    {
        void Inject(object target, IMvxPropertyInjectorOptions options = null);
    }

    /// <summary>Fills the public settable interface properties of an object that the container can resolve; no getter is read.</summary>
    public class MvxPropertyInjector : IMvxPropertyInjector
    {
        public virtual void Inject(object target, IMvxPropertyInjectorOptions options = null)
            => Inject(target, options, Mvx.IoCProvider);

        /// <summary>Resolves from the given container, the one that built the target.</summary>
        public void Inject(object target, IMvxPropertyInjectorOptions options, IMvxIoCProvider provider)
        {
            options ??= new MvxPropertyInjectorOptions { InjectIntoProperties = MvxPropertyInjection.AllInterfaceProperties };
            if (target == null || provider == null || options.InjectIntoProperties == MvxPropertyInjection.None)
                return;

            foreach (var property in target.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.PropertyType.IsInterface || property.SetMethod?.IsPublic != true || property.GetIndexParameters().Length > 0)
                    continue;
                if (provider.TryResolve(property.PropertyType, out var value))
                    property.SetValue(target, value);
            }
        }
    }

    public class MvxIoCProvider : MvxSingleton<IMvxIoCProvider>, IMvxIoCProvider
    {
        public static IMvxIoCProvider Initialize(IMvxIocOptions options = null)
            => Instance ?? new MvxIoCProvider(options);

        private readonly MvxIoCContainer _container;

        protected MvxIoCProvider(IMvxIocOptions options)
        {
            _container = new MvxIoCContainer(options ?? new MvxIocOptions(), null);
        }

        public bool CanResolve<T>() where T : class => _container.CanResolve(typeof(T));
        public bool CanResolve(Type type) => _container.CanResolve(type);
        public T Resolve<T>() where T : class => (T)_container.Resolve(typeof(T));
        public object Resolve(Type type) => _container.Resolve(type);
        public bool TryResolve<T>(out T resolved) where T : class => _container.TryResolve(out resolved);
        public bool TryResolve(Type type, out object resolved) => _container.TryResolve(type, out resolved);
        public T GetSingleton<T>() where T : class => _container.GetSingleton<T>();
        public object GetSingleton(Type type) => _container.GetSingleton(type);
        public void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class => _container.RegisterSingleton(theObject);
        public void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class => _container.RegisterSingleton(theConstructor);
        public void RegisterSingleton(Type tInterface, object theObject) => _container.RegisterSingleton(tInterface, theObject);
        public void RegisterSingleton(Type tInterface, Func<object> theConstructor) => _container.RegisterSingleton(tInterface, theConstructor);
        public void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom => _container.RegisterType<TFrom, TTo>();
        public void RegisterType<TInterface>(Func<TInterface> constructor) where TInterface : class => _container.RegisterType(constructor);
        public void RegisterType(Type tFrom, Type tTo) => _container.RegisterType(tFrom, tTo);
        public TType ConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface
            => _container.ConstructAndRegisterSingleton<TInterface, TType>();
        public void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface
            => _container.LazyConstructAndRegisterSingleton<TInterface, TType>();
        public void LazyConstructAndRegisterSingleton<TInterface>(Func<TInterface> constructor) where TInterface : class
            => _container.LazyConstructAndRegisterSingleton(constructor);
        public T IoCConstruct<T>() where T : class => _container.IoCConstruct<T>();
        public T IoCConstruct<T>(IDictionary<string, object> arguments) where T : class => _container.IoCConstruct<T>(arguments);
        public T IoCConstruct<T>(object arguments) where T : class => _container.IoCConstruct<T>(arguments);
        public object IoCConstruct(Type type, IDictionary<string, object> arguments = null) => _container.IoCConstruct(type, arguments);
        public IMvxIoCProvider CreateChildContainer() => _container.CreateChildContainer();
    }

    /// <summary>The container behind MvxIoCProvider; a child asks its parent for what it lacks.</summary>
    public class MvxIoCContainer : IMvxIoCProvider
    {
        private sealed class Registration
        {
            public Func<MvxIoCContainer, object> Create;
            public bool IsSingleton;
        }

        [ThreadStatic] private static HashSet<Type> _resolving;

        private readonly Dictionary<Type, Registration> _registrations = new Dictionary<Type, Registration>();
        private readonly object _lock = new object();
        private readonly IMvxIocOptions _options;
        private readonly MvxIoCContainer _parent;
        private readonly MvxPropertyInjector _propertyInjector = new MvxPropertyInjector();

        public MvxIoCContainer(IMvxIocOptions options, MvxIoCContainer parent)
        {
            _options = options ?? new MvxIocOptions();
            _parent = parent;
        }

        private Registration Find(Type type)
        {
            lock (_lock)
            {
                if (_registrations.TryGetValue(type, out var registration))
                    return registration;
            }
            return _parent?.Find(type);
        }

        private void Register(Type type, Registration registration)
        {
            lock (_lock) _registrations[type] = registration;
        }

        public bool CanResolve<T>() where T : class => CanResolve(typeof(T));
        public bool CanResolve(Type type) => Find(type) != null;

        public T Resolve<T>() where T : class => (T)Resolve(typeof(T));

        public object Resolve(Type type)
        {
            if (!TryResolve(type, out var resolved))
                throw new MvxIoCResolveException("Failed to resolve type {0}", type.FullName);
            return resolved;
        }

        public bool TryResolve<T>(out T resolved) where T : class
        {
            var found = TryResolve(typeof(T), out var value);
            resolved = value as T;
            return found;
        }

        public bool TryResolve(Type type, out object resolved)
        {
            var registration = Find(type);
            if (registration == null)
            {
                resolved = null;
                return false;
            }

            _resolving ??= new HashSet<Type>();
            if (!_resolving.Add(type))
                throw new MvxIoCResolveException("Circular reference while resolving {0}", type.FullName);
            try
            {
                resolved = registration.Create(this);
            }
            finally
            {
                _resolving.Remove(type);
            }
            return true;
        }

        public T GetSingleton<T>() where T : class => (T)GetSingleton(typeof(T));

        public object GetSingleton(Type type)
        {
            var registration = Find(type);
            if (registration == null || !registration.IsSingleton)
                throw new MvxIoCResolveException("No singleton registered for {0}", type.FullName);
            return Resolve(type);
        }

        public void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class
            => RegisterSingleton(typeof(TInterface), theObject);

        public void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class
            => RegisterSingleton(typeof(TInterface), () => theConstructor());

        public void RegisterSingleton(Type tInterface, object theObject)
            => Register(tInterface, new Registration { Create = _ => theObject, IsSingleton = true });

        /// <summary>Built on the first resolve; a constructor that throws is tried again on the next.</summary>
        public void RegisterSingleton(Type tInterface, Func<object> theConstructor)
        {
            var gate = new object();
            object instance = null;
            Register(tInterface, new Registration
            {
                IsSingleton = true,
                Create = _ =>
                {
                    lock (gate) return instance ??= theConstructor();
                }
            });
        }

        public void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom
            => RegisterType(typeof(TFrom), typeof(TTo));

        public void RegisterType<TInterface>(Func<TInterface> constructor) where TInterface : class
            => Register(typeof(TInterface), new Registration { Create = _ => constructor() });

        /// <summary>A new instance on each resolve, built by the container that resolves it.</summary>
        public void RegisterType(Type tFrom, Type tTo)
            => Register(tFrom, new Registration { Create = container => container.IoCConstruct(tTo) });

        public TType ConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface
        {
            var instance = IoCConstruct<TType>();
            RegisterSingleton<TInterface>(instance);
            return instance;
        }

        public void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface
            => RegisterSingleton(typeof(TInterface), () => IoCConstruct(typeof(TType)));

        public void LazyConstructAndRegisterSingleton<TInterface>(Func<TInterface> constructor) where TInterface : class
            => RegisterSingleton(constructor);

        public T IoCConstruct<T>() where T : class => (T)IoCConstruct(typeof(T));

        public T IoCConstruct<T>(IDictionary<string, object> arguments) where T : class => (T)IoCConstruct(typeof(T), arguments);

        /// <summary>The public properties of the object (e.g. an anonymous one) give arguments by name.</summary>
        public T IoCConstruct<T>(object arguments) where T : class
            => (T)IoCConstruct(typeof(T), arguments?.GetType().GetProperties().ToDictionary(p => p.Name, p => p.GetValue(arguments)));

        /// <summary>
        /// Takes the public constructor with the most parameters that can all be filled, from the
        /// named arguments first, then from the container, then from their defaults.
        /// </summary>
        public object IoCConstruct(Type type, IDictionary<string, object> arguments = null)
        {
            Exception lastError = null;
            foreach (var constructor in type.GetConstructors().OrderByDescending(c => c.GetParameters().Length))
            {
                var parameters = constructor.GetParameters();
                var values = new object[parameters.Length];
                var complete = true;
                for (var i = 0; i < parameters.Length && complete; i++)
                {
                    var parameter = parameters[i];
                    if (arguments != null && arguments.TryGetValue(parameter.Name, out var argument)
                        && (argument == null || parameter.ParameterType.IsInstanceOfType(argument)))
                        values[i] = argument;
                    else if (TryResolve(parameter.ParameterType, out var resolved))
                        values[i] = resolved;
                    else if (parameter.IsOptional)
                        values[i] = parameter.DefaultValue is DBNull ? null : parameter.DefaultValue;
                    else
                    {
                        complete = false;
                        lastError = new MvxIoCResolveException("Failed to resolve parameter {0} ({1}) of {2}",
                            parameter.Name, parameter.ParameterType.Name, type.FullName);
                    }
                }
                if (!complete)
                    continue;

                object instance;
                try
                {
                    instance = constructor.Invoke(values);
                }
                catch (TargetInvocationException e) when (e.InnerException != null)
                {
                    throw new MvxIoCResolveException(e.InnerException, "Failed to construct {0}", type.FullName);
                }
                if (_options.PropertyInjectorOptions?.InjectIntoProperties == MvxPropertyInjection.AllInterfaceProperties)
                    _propertyInjector.Inject(instance, _options.PropertyInjectorOptions, this);
                return instance;
            }
            throw lastError ?? new MvxIoCResolveException("No public constructor for {0}", type.FullName);
        }

        public IMvxIoCProvider CreateChildContainer() => new MvxIoCContainer(_options, this);
    }

    public class ServiceTypeAndImplementationTypePair
    {
        public ServiceTypeAndImplementationTypePair(List<Type> serviceTypes, Type implementationType)
        {
            ServiceTypes = serviceTypes;
            ImplementationType = implementationType;
        }

        public List<Type> ServiceTypes { get; }
        public Type ImplementationType { get; }
    }

    /// <summary>Registration by convention: the creatable types of an assembly, filtered, under their interfaces.</summary>
    public static class MvxTypeExtensions
    {
        public static IEnumerable<Type> CreatableTypes(this Assembly assembly)
        {
            Type[] types;
            try { types = assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            return types.Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters
                                    && t.GetConstructors().Length > 0);
        }

        public static IEnumerable<Type> EndingWith(this IEnumerable<Type> types, string endingWith)
            => types.Where(t => t.Name.EndsWith(endingWith, StringComparison.Ordinal));

        public static IEnumerable<Type> WithAttribute<TAttribute>(this IEnumerable<Type> types) where TAttribute : Attribute
            => types.Where(t => t.GetCustomAttributes(typeof(TAttribute), true).Length > 0);

        public static IEnumerable<ServiceTypeAndImplementationTypePair> AsInterfaces(this IEnumerable<Type> types)
            => types.Select(t => new ServiceTypeAndImplementationTypePair(t.GetInterfaces().ToList(), t));

        /// <summary>One instance per implementation, built on the first resolve of any of its interfaces.</summary>
        public static void RegisterAsLazySingleton(this IEnumerable<ServiceTypeAndImplementationTypePair> pairs)
            => Mvx.IoCProvider.RegisterAsLazySingleton(pairs);

        public static void RegisterAsLazySingleton(this IMvxIoCProvider ioc, IEnumerable<ServiceTypeAndImplementationTypePair> pairs)
        {
            foreach (var pair in pairs)
            {
                var implementation = pair.ImplementationType;
                var gate = new object();
                object instance = null;
                foreach (var serviceType in pair.ServiceTypes)
                    ioc.RegisterSingleton(serviceType, () => { lock (gate) return instance ??= ioc.IoCConstruct(implementation); });
            }
        }

        /// <summary>One instance per implementation, built now.</summary>
        public static void RegisterAsSingleton(this IEnumerable<ServiceTypeAndImplementationTypePair> pairs)
        {
            var ioc = Mvx.IoCProvider;
            foreach (var pair in pairs)
            {
                // Builds every implementation, even one with no interfaces to register it under;
                // MvvmCross skips a pair whose service type list is empty.
                var instance = ioc.IoCConstruct(pair.ImplementationType);
                foreach (var serviceType in pair.ServiceTypes)
                    ioc.RegisterSingleton(serviceType, instance);
            }
        }
    }
}
