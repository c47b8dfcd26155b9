// Stand-in for MvvmCross (5.x layout): the static service locator, its IoC container and trace.
// Not the real library: plain code written from this project's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MvvmCross.Platform.IoC;
using MvvmCross.Platform.Platform;

namespace MvvmCross.Platform
{
    public static class Mvx
    {
        public static IMvxIoCProvider IoCProvider { get; set; } = new MvxIoCProvider();

        public static T Resolve<T>() where T : class => IoCProvider.Resolve<T>();
        public static bool CanResolve<T>() where T : class => IoCProvider.CanResolve<T>();
        public static void RegisterType<TInterface, TType>() where TInterface : class where TType : class, TInterface
            => IoCProvider.RegisterType<TInterface, TType>();
        public static void RegisterType<TInterface>(Func<TInterface> constructor) where TInterface : class
            => IoCProvider.RegisterType(constructor);
        public static void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class
            => IoCProvider.RegisterSingleton(theObject);
        public static void RegisterSingleton<TInterface>(Func<TInterface> constructor) where TInterface : class
            => IoCProvider.RegisterSingleton(constructor);
        public static T IocConstruct<T>() where T : class => IoCProvider.IoCConstruct<T>();
        public static void Warning(string message, params object[] args) => MvxTrace.Warning(message, args);
    }
}

namespace MvvmCross.Platform.IoC
{
    public interface IMvxIoCProvider
    {
        T Resolve<T>() where T : class;
        object Resolve(Type type);
        bool CanResolve<T>() where T : class;
        bool CanResolve(Type type);
        void RegisterType<TInterface, TType>() where TInterface : class where TType : class, TInterface;
        void RegisterType<TInterface>(Func<TInterface> constructor) where TInterface : class;
        void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class;
        void RegisterSingleton<TInterface>(Func<TInterface> constructor) where TInterface : class;
        void RegisterSingleton(Type type, Func<object> constructor);
        void ConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface;
        void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface;
        T IoCConstruct<T>() where T : class;
        object IoCConstruct(Type type);
    }

    /// <summary>
    /// Keeps a factory per type: types build anew on each resolve, singletons once (at once or on
    /// first resolve). Constructors get their parameters resolved from the container.
    /// </summary>
    public class MvxIoCProvider : IMvxIoCProvider
    {
        private readonly Dictionary<Type, Func<object>> _factories = new Dictionary<Type, Func<object>>();
        private readonly object _lock = new object();

        public T Resolve<T>() where T : class => (T)Resolve(typeof(T));

        public object Resolve(Type type)
        {
            Func<object> factory;
            lock (_lock)
                _factories.TryGetValue(type, out factory);
            // A type with no registration fails with InvalidOperationException in this stub.
            // MvvmCross throws its own IoC resolve exception type.
            if (factory == null)
                throw new InvalidOperationException("Failed to resolve type " + type.FullName);
            return factory();
        }

        public bool CanResolve<T>() where T : class => CanResolve(typeof(T));

        public bool CanResolve(Type type)
        {
            lock (_lock)
                return _factories.ContainsKey(type);
        }

        public void RegisterType<TInterface, TType>() where TInterface : class where TType : class, TInterface
            => Set(typeof(TInterface), () => IoCConstruct(typeof(TType)));

        public void RegisterType<TInterface>(Func<TInterface> constructor) where TInterface : class
            => Set(typeof(TInterface), constructor);

        public void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class
            => Set(typeof(TInterface), () => theObject);

        public void RegisterSingleton<TInterface>(Func<TInterface> constructor) where TInterface : class
            => RegisterSingleton(typeof(TInterface), constructor);

        public void RegisterSingleton(Type type, Func<object> constructor)
        {
            var lazy = new Lazy<object>(constructor);
            Set(type, () => lazy.Value);
        }

        public void ConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface
            => RegisterSingleton<TInterface>(IoCConstruct<TType>());

        public void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface
            => RegisterSingleton<TInterface>(() => IoCConstruct<TType>());

        public T IoCConstruct<T>() where T : class => (T)IoCConstruct(typeof(T));

        public object IoCConstruct(Type type)
        {
            var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault(c => c.GetParameters().All(p => CanResolve(p.ParameterType) || p.IsOptional));
            if (constructor == null)
                throw new InvalidOperationException("No constructor of " + type.FullName + " can be resolved");
            var args = constructor.GetParameters()
                .Select(p => CanResolve(p.ParameterType) ? Resolve(p.ParameterType) : p.DefaultValue).ToArray();
            return constructor.Invoke(args);
        }

        private void Set(Type type, Func<object> factory)
        {
            lock (_lock)
                _factories[type] = factory;
        }
    }

    /// <summary>Registration by convention over a list of types.</summary>
    public static class MvxTypeExtensions
    {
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

        public static IEnumerable<Type> CreatableTypes(this Assembly assembly)
            => assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters
                                              && t.GetConstructors().Any());

        public static IEnumerable<Type> EndingWith(this IEnumerable<Type> types, string endingWith)
            => types.Where(t => t.Name.EndsWith(endingWith, StringComparison.Ordinal));

        public static IEnumerable<ServiceTypeAndImplementationTypePair> AsInterfaces(this IEnumerable<Type> types)
            => types.Select(t => new ServiceTypeAndImplementationTypePair(t.GetInterfaces().ToList(), t));

        public static void RegisterAsLazySingleton(this IEnumerable<ServiceTypeAndImplementationTypePair> pairs)
        {
            foreach (var pair in pairs)
            {
                var implementation = pair.ImplementationType;
                // One instance shared by all of the type's interfaces, built on first resolve.
                var lazy = new Lazy<object>(() => Mvx.IoCProvider.IoCConstruct(implementation));
                foreach (var serviceType in pair.ServiceTypes)
                    Mvx.IoCProvider.RegisterSingleton(serviceType, () => lazy.Value);
            }
        }
    }
}

namespace MvvmCross.Platform.Platform
{
    public static class MvxTrace
    {
        public static void Trace(string message, params object[] args) => Write("Diagnostic", message, args);
        public static void Warning(string message, params object[] args) => Write("Warning", message, args);
        public static void Error(string message, params object[] args) => Write("Error", message, args);

        /// <summary>
        /// This stub writes straight to the console. MvvmCross routes trace output through its
        /// registered trace implementation.
        /// </summary>
        private static void Write(string level, string message, object[] args)
            => Console.WriteLine("mvx:" + level + ": " + (args != null && args.Length > 0 ? string.Format(message, args) : message));
    }
}

namespace MvvmCross.Platform.UI
{
    public struct MvxColor
    {
        public MvxColor(int argb)
        {
            ARGB = argb;
        }

        public MvxColor(int red, int green, int blue, int alpha = 255)
        {
            ARGB = ((alpha & 0xFF) << 24) | ((red & 0xFF) << 16) | ((green & 0xFF) << 8) | (blue & 0xFF);
        }

        public int ARGB { get; }
        public int A => (ARGB >> 24) & 0xFF;
        public int R => (ARGB >> 16) & 0xFF;
        public int G => (ARGB >> 8) & 0xFF;
        public int B => ARGB & 0xFF;
    }
}
