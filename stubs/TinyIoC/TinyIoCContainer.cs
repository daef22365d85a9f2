// Stand-in for the TinyIoC container (its source package is not served), compiled into the app
// beside src/TinyIoC/TinyIoC.cs: the registrations and resolutions that PageModelLocator calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TinyIoC
{
    public sealed class TinyIoCContainer
    {
        // A type registered under an interface is made once and shared; a type registered as
        // itself is made new for each resolution.
        readonly Dictionary<Type, Type> implementations = new Dictionary<Type, Type>();
        readonly Dictionary<Type, object> singletons = new Dictionary<Type, object>();
        readonly object gate = new object();

        public void Register<RegisterType, RegisterImplementation>()
            where RegisterType : class
            where RegisterImplementation : class, RegisterType
        {
            lock (gate)
            {
                implementations[typeof(RegisterType)] = typeof(RegisterImplementation);
                singletons.Remove(typeof(RegisterType));
            }
        }

        public void Register<RegisterType>() where RegisterType : class
        {
            lock (gate)
                implementations[typeof(RegisterType)] = typeof(RegisterType);
        }

        public ResolveType Resolve<ResolveType>() where ResolveType : class
        {
            return (ResolveType)Resolve(typeof(ResolveType));
        }

        public object Resolve(Type resolveType)
        {
            lock (gate)
            {
                if (!implementations.TryGetValue(resolveType, out var implementation))
                    implementation = resolveType;
                var shared = implementation != resolveType;
                if (shared && singletons.TryGetValue(resolveType, out var instance))
                    return instance;
                if (implementation.IsInterface() || implementation.IsAbstract())
                    throw new InvalidOperationException("Nothing is registered for " + resolveType.FullName);
                instance = Construct(implementation);
                if (shared)
                    singletons[resolveType] = instance;
                return instance;
            }
        }

        /// <summary>
        /// Uses the constructor marked [TinyIoCConstructor], else the one with the most parameters
        /// that the registrations can fill.
        /// </summary>
        object Construct(Type implementation)
        {
            var constructors = implementation.GetConstructors();
            var constructor = constructors.FirstOrDefault(c => c.GetCustomAttribute<TinyIoCConstructorAttribute>() != null)
                ?? constructors.Where(c => c.GetParameters().All(p => CanResolve(p.ParameterType)))
                               .OrderByDescending(c => c.GetParameters().Length)
                               .FirstOrDefault()
                ?? throw new InvalidOperationException("No usable constructor for " + implementation.FullName);
            var arguments = constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray();
            return constructor.Invoke(arguments);
        }

        bool CanResolve(Type type)
        {
            return implementations.ContainsKey(type) || (type.IsClass() && !type.IsAbstract() && !type.IsPrimitive() && type != typeof(string));
        }
    }
}
