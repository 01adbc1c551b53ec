using System;
using System.Collections.Generic;
using Torvitec.Core;
using MvvmCross.IoC;

namespace Torvitec.App.Core.Setups
{
    /// <summary>
    /// Generic setup that allows to combine multiple setups.
    /// </summary>
    public class ComponentsSetup : IComponentSetup
    {
        /// <summary>
        /// Being a set, adding the same instance twice runs it once, and adding the same type twice
        /// via Add(Type) also runs it once. HashSet keeps no insertion order, so setups must not
        /// depend on the order they were added.
        /// </summary>
        private readonly ISet<IComponentSetup> _setups = new HashSet<IComponentSetup>();

        /// <summary>
        /// Adds a new nested component setup to this cumulative service.
        /// </summary>
        /// <typeparam name="T">The type of the nested service setup.</typeparam>
        /// <returns>The service itself to allow method chaining.</returns>
        public ComponentsSetup Add<T>()
            where T : IComponentSetup, new()
        {
            // The new() constraint guarantees the parameterless constructor TypeSetup needs.
            // Add(Type) checks only the interface, so a type without one fails later, in
            // Initialize.
            return Add(typeof(T));
        }

        /// <summary>
        /// Adds a new nested component setup to this cumulative service.
        /// </summary>
        /// <param name="type">The type to instantiate for resolving the setup.</param>
        /// <returns>The service itself to allow method chaining.</returns>
        public ComponentsSetup Add(Type type)
        {
            Guard.NotNull(type, nameof(type));
            Guard.That<ArgumentException>(typeof(IComponentSetup).IsAssignableFrom(type), $"The given type {type.FullName} does not implement {nameof(IComponentSetup)}", nameof(type));

            // Nothing is instantiated yet. A fresh instance is created each time Initialize runs.
            _setups.Add(new TypeSetup(type));
            return this;
        }

        /// <summary>
        /// Adds a new nested component setup to this cumulative service.
        /// </summary>
        /// <param name="setup">An existing setup object.</param>
        /// <returns>The service itself to allow method chaining.</returns>
        public ComponentsSetup Add(IComponentSetup setup)
        {
            Guard.NotNull(setup, nameof(setup));
            _setups.Add(setup);
            return this;
        }

        /// <inheritdoc />
        public void Initialize(IMvxIoCProvider ioc)
        {
            foreach (var setup in _setups)
            {
                setup.Initialize(ioc);
            }
        }

        private class TypeSetup : IComponentSetup
        {
            private readonly Type _type;

            public TypeSetup(Type type)
            {
                Guard.NotNull(type, nameof(type));

                _type = type;
            }

            /// <inheritdoc />
            public void Initialize(IMvxIoCProvider ioc)
            {
                // Activator.CreateInstance needs a public parameterless constructor and throws
                // MissingMethodException here if there is none.
                var target = (IComponentSetup)Activator.CreateInstance(_type);
                target.Initialize(ioc);
            }

            public override bool Equals(object obj)
            {
                // Equality by type lets the set drop duplicate types. A type added via Add(Type)
                // and an instance of it added via Add(IComponentSetup) are different entries, so
                // both run.
                return obj is TypeSetup setup && _type == setup._type;
            }

            public override int GetHashCode()
            {
                return _type.GetHashCode();
            }
        }
    }
}
