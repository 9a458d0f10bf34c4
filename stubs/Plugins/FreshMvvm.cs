// Stand-in for the FreshMvvm package, which NuGet does not serve here: only its IOC container, as a
// tiny real one. Each registration gives one instance, created on its first Resolve; constructor
// parameters are resolved from the same container.
using System;
using System.Collections.Generic;
using System.Linq;

namespace FreshMvvm
{
    public interface IFreshIOC
    {
        void Register<TInterface, TImplementation>()
            where TInterface : class
            where TImplementation : class, TInterface;

        T Resolve<T>() where T : class;
    }

    public static class FreshIOC
    {
        public static IFreshIOC Container { get; } = new FreshIOCContainer();
    }

    public class FreshIOCContainer : IFreshIOC
    {
        private readonly Dictionary<Type, Lazy<object>> _registrations = new Dictionary<Type, Lazy<object>>();
        private readonly object _lock = new object();

        public void Register<TInterface, TImplementation>()
            where TInterface : class
            where TImplementation : class, TInterface
        {
            lock (_lock)
            {
                _registrations[typeof(TInterface)] = new Lazy<object>(() => Create(typeof(TImplementation)));
            }
        }

        public T Resolve<T>() where T : class
        {
            return (T)Resolve(typeof(T));
        }

        private object Resolve(Type type)
        {
            Lazy<object> registration;
            lock (_lock)
            {
                if (!_registrations.TryGetValue(type, out registration))
                {
                    throw new InvalidOperationException($"FreshIOC: nothing is registered for {type.FullName}.");
                }
            }

            return registration.Value;
        }

        private bool IsRegistered(Type type)
        {
            lock (_lock)
            {
                return _registrations.ContainsKey(type);
            }
        }

        /// <summary>
        /// Uses the public constructor with the most parameters that are all registered.
        /// </summary>
        private object Create(Type type)
        {
            var constructor = type.GetConstructors()
                .OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault(c => c.GetParameters().All(p => IsRegistered(p.ParameterType)));
            if (constructor == null)
            {
                throw new InvalidOperationException($"FreshIOC: {type.FullName} has no constructor whose parameters are all registered.");
            }

            var arguments = constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray();
            return constructor.Invoke(arguments);
        }
    }
}
