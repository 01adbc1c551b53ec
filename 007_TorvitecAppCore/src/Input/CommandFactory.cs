using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross;
using MvvmCross.IoC;

namespace Torvitec.App.Core.Input
{
    /// <summary>
    /// Builds commands through the IoC container. Arguments the container can't supply are given
    /// as the properties of an object, matched to the constructor parameters by name (ignoring
    /// case) or else by type, or as a <see cref="TypedArgument{T}"/>, matched by type.
    /// </summary>
    public class CommandFactory
    {
        /// <summary>
        /// Builds with the app's container, as it is when a command is created.
        /// </summary>
        public static CommandFactory Default => new CommandFactory(Mvx.IoCProvider);

        private readonly IMvxIoCProvider _iocProvider;

        public CommandFactory(IMvxIoCProvider iocProvider)
        {
            _iocProvider = iocProvider ?? throw new ArgumentNullException(nameof(iocProvider));
        }

        public T Create<T>() where T : class => _iocProvider.IoCConstruct<T>();

        public T Create<T, TArgument>(TArgument argument) where T : class => Create<T>(new TypedArgument<TArgument>(argument));

        public T Create<T>(object arguments) where T : class
        {
            if (arguments == null)
            {
                return Create<T>();
            }

            var given = arguments is ITypedArgument typed
                ? new List<(string Name, Type Type, object Value)> { (null, typed.Type, typed.Value) }
                : arguments.GetType().GetProperties().Select(p => (Name: p.Name, Type: p.PropertyType, Value: p.GetValue(arguments))).ToList();

            var named = new Dictionary<string, object>();
            foreach (var parameter in typeof(T).GetConstructors().SelectMany(c => c.GetParameters()))
            {
                if (named.ContainsKey(parameter.Name))
                {
                    continue;
                }

                var match = given.FirstOrDefault(g => string.Equals(g.Name, parameter.Name, StringComparison.OrdinalIgnoreCase));
                if (match.Type == null)
                {
                    match = given.FirstOrDefault(g => parameter.ParameterType.IsAssignableFrom(g.Type) || parameter.ParameterType.IsInstanceOfType(g.Value));
                }

                if (match.Type != null)
                {
                    named[parameter.Name] = match.Value;
                }
            }

            return _iocProvider.IoCConstruct<T>(named);
        }
    }
}
