/*
 * Static registry that maps an interface type to one implementing type. Register stores the
 * mapping and, for singletons, creates the instance right away. Get returns that instance, or else
 * a new instance built with the parameterless constructor on every call. Registering the same
 * interface twice throws until UnregisterAll clears the table.
 */
using System;
using System.Collections.Generic;

namespace UTIL.DependencyService
{
	public static class DependencyService
	{
		static Dictionary<Type, DependencyInfo> dependencies = new Dictionary<Type, DependencyInfo>();
        public static void UnregisterAll()
		{
            dependencies.Clear();
        }
        public static bool AreDependenciesRegistered()
        {
            return dependencies.Count != 0;
        }

        public static void Register<Interface, Realisation>(bool asSingleton = false, object param = null)
		{
			Type type = typeof(Interface);
			// A duplicate registration throws instead of replacing the existing one, so each
			// interface has at most one implementation.
			if(dependencies.ContainsKey(type))
			{
				throw new UnauthorizedAccessException("There can only be one! An implementation for '" + typeof(Interface).Name + "' was already registered... ");
			}

			//Create Info
			DependencyInfo info = new DependencyInfo();
			info.Dependency = typeof(Realisation);
			info.IsSingleton = asSingleton;

			//Create instance if singleton
			if(info.IsSingleton)
			{
				// param is used only for singletons: null selects the parameterless constructor,
				// and any other value is passed as the single constructor argument.
				if(param == null)
				{
                    info.SingletonInstance = Activator.CreateInstance(info.Dependency);
                }
				else
				{
                    info.SingletonInstance = Activator.CreateInstance(info.Dependency, param);
                }
			}

			//Write dependency info
			dependencies[type] = info;
		}

		public static Interface Get<Interface>()
		{
			Type type = typeof(Interface);
			if(!dependencies.ContainsKey(type))
			{
				throw new NullReferenceException("No implementation found for '" + typeof(Interface).Name + "'");
			}

			//From Info construct instance of implementation
			DependencyInfo info = dependencies[type];
			if(info.IsSingleton)
			{
				return (Interface)info.SingletonInstance;
			}
			// Non-singletons are built without arguments, so the implementing type needs a public
			// parameterless constructor.
			return (Interface) Activator.CreateInstance(info.Dependency);
		}
	}
}
