/*
 * A static registry that maps an interface type to one implementation type. Register must run
 * before Get for that interface, and registering the same interface a second time throws. A
 * singleton is created at registration and that same instance is returned by every Get, while
 * other entries get a new instance from Activator on each Get.
 */
using System;
using System.Collections.Generic;

namespace GALDALIA.X._4_HAL.DependencyService
{
    public static class DependencyService
    {
        public static void Register<Interface, Realisation>(bool asSingleton = false)
        {
            var interfaceType = typeof(Interface);
            if (dependencies.ContainsKey(interfaceType)) {
                // A duplicate is rejected with UnauthorizedAccessException, and the existing
                // registration is left untouched.
                throw new UnauthorizedAccessException("There can only be one! An implementation for '" + typeof(Interface).Name + "' was already registered... ");
            }
            
            var entry = new DependencyInfo
            {
                Dependency = typeof(Realisation),
                IsSingleton = asSingleton,
            };
            
            if (entry.IsSingleton) {
                // Activator needs a public parameterless constructor. If creation throws, it does
                // so before the entry is stored, so the interface stays unregistered.
                entry.SingletonInstance = Activator.CreateInstance(entry.Dependency);
            }
            
            dependencies[interfaceType] = entry;
        }
        
        public static Interface Get<Interface>()
        {
            var interfaceType = typeof(Interface);
            if (!dependencies.ContainsKey(interfaceType)) {
                // A missing registration throws NullReferenceException instead of returning a
                // default value.
                throw new NullReferenceException("No implementation found for '" + typeof(Interface).Name+"'");
            }
            DependencyInfo info = dependencies[interfaceType];
            if (info.IsSingleton) {
                // Register does not constrain Realisation, so a type that does not implement
                // Interface fails with InvalidCastException here, at Get time.
                return (Interface) info.SingletonInstance;
            }
            return (Interface) Activator.CreateInstance(info.Dependency);
        }

        private static Dictionary<Type, DependencyInfo> dependencies 
            = new Dictionary<Type, DependencyInfo>();
    }
    
    /// <summary>
    /// One registration: SingletonInstance is set only when IsSingleton is true.
    /// </summary>
    internal class DependencyInfo
    {
        public bool IsSingleton;
        public object SingletonInstance;
        public Type Dependency;
    }
}
