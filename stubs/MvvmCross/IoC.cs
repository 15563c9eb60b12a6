/*
 * Stand-in for MvvmCross's IoC container (Mvx.IoCProvider): singletons from an instance or a lazy
 * factory, Resolve, constructor injection, and the CreatableTypes().EndingWith().AsInterfaces()
 * .RegisterAsLazySingleton() scan.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.IoC;

namespace MvvmCross
{
    public static class Mvx
    {
        public static IMvxIoCProvider IoCProvider { get; set; } = new MvxIoCContainer();
    }
}

namespace MvvmCross.IoC
{
    public interface IMvxIoCProvider
    {
        void RegisterSingleton<TInterface>(TInterface instance) where TInterface : class;
        void RegisterSingleton<TInterface>(Func<TInterface> factory) where TInterface : class;
        void RegisterSingleton(Type type, Func<object> factory);
        T Resolve<T>() where T : class;
        object Resolve(Type type);
        object IoCConstruct(Type type);
    }

    public class MvxIoCContainer : IMvxIoCProvider
    {
        readonly Dictionary<Type, Lazy<object>> _singletons = new Dictionary<Type, Lazy<object>>();

        public void RegisterSingleton<TInterface>(TInterface instance) where TInterface : class =>
            RegisterSingleton(typeof(TInterface), () => instance);

        public void RegisterSingleton<TInterface>(Func<TInterface> factory) where TInterface : class =>
            RegisterSingleton(typeof(TInterface), factory);

        public void RegisterSingleton(Type type, Func<object> factory)
        {
            lock (_singletons)
                _singletons[type] = new Lazy<object>(factory);
        }

        public T Resolve<T>() where T : class => (T)Resolve(typeof(T));

        public object Resolve(Type type)
        {
            Lazy<object> singleton;
            // An unregistered type throws InvalidOperationException in this stub, where MvvmCross
            // throws its own MvxIoCResolveException.
            lock (_singletons)
                if (!_singletons.TryGetValue(type, out singleton))
                    throw new InvalidOperationException($"Nothing is registered for {type}");
            return singleton.Value;
        }

        /// <summary>Builds the type through its widest public constructor, resolving each argument.</summary>
        public object IoCConstruct(Type type)
        {
            var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            return constructor.Invoke(constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
        }
    }

    public class MvxTypeRegistration
    {
        public Type Implementation { get; set; }
        public Type[] Services { get; set; }
    }

    public static class MvxTypeExtensions
    {
        public static IEnumerable<Type> EndingWith(this IEnumerable<Type> types, string suffix) =>
            types.Where(t => t.Name.EndsWith(suffix));

        public static IEnumerable<MvxTypeRegistration> AsInterfaces(this IEnumerable<Type> types) =>
            types.Select(t => new MvxTypeRegistration { Implementation = t, Services = t.GetInterfaces() });

        /// <summary>One instance per class, built on the first resolve of any of its interfaces.</summary>
        public static void RegisterAsLazySingleton(this IEnumerable<MvxTypeRegistration> registrations)
        {
            foreach (var registration in registrations)
            {
                var instance = new Lazy<object>(() => Mvx.IoCProvider.IoCConstruct(registration.Implementation));
                foreach (var service in registration.Services)
                    Mvx.IoCProvider.RegisterSingleton(service, () => instance.Value);
            }
        }
    }
}
