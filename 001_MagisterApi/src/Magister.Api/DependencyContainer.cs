/*
 * Wraps one Unity container behind IDependencyContainer and offers a shared process-wide wrapper
 * through Instance. Every register and resolve method forwards to the current inner container.
 * Reset disposes that container and swaps in an empty one, so every earlier registration is lost
 * and must be made again, for example through ModuleInitializer.Register, before anything is
 * resolved. The singleton overloads use ContainerControlledLifetimeManager, so the container keeps
 * one object per registration until it is reset.
 */
#region

using System;
using Magister.Api.Interface;
using System.Diagnostics.CodeAnalysis;
using Unity;

#endregion

namespace Magister.Api
{
    public class DependencyContainer : IDependencyContainer
    {
        /// <summary>
        /// Created once at type initialization; Reset replaces the inner container, not this
        /// object, so references held to Instance stay usable.
        /// </summary>
        public static DependencyContainer Instance { get; private set; } = new DependencyContainer();
        /// <summary>
        /// Not readonly because Reset assigns a new container here.
        /// </summary>
        IUnityContainer unityContainer = new UnityContainer();

        /// <summary>
        /// The old container is disposed before it is replaced, and none of its registrations carry
        /// over to the new one.
        /// </summary>
        public void Reset()
        {
            unityContainer.Dispose();
            unityContainer = new UnityContainer();
        }

        public T Resolve<T>()
        {
            return unityContainer.Resolve<T>();
        }

        public T Resolve<T>(string name)
        {
            return unityContainer.Resolve<T>(name);
        }

        /// <summary>
        /// The cast throws InvalidCastException if the object resolved for type and name is not a
        /// T.
        /// </summary>
        public T Resolve<T>(Type type, string name)
        {
            return (T)unityContainer.Resolve(type, name);
        }

        public object Resolve(Type type)
        {
            return unityContainer.Resolve(type);
        }

        public void RegisterInstance<T>(T instance)
        {
            unityContainer.RegisterInstance(instance);
        }

        public void RegisterInstance(Type type, object instance)
        {
            unityContainer.RegisterInstance(type, instance);
        }

        public void RegisterType(Type source, Type dest, string name)
        {
            unityContainer.RegisterType(source, dest, name);
        }

        public void RegisterType<TInterface, T>() where T : TInterface
        {
            unityContainer.RegisterType<TInterface, T>();
        }

        public void RegisterType(Type Source, Type Dest)
        {
            unityContainer.RegisterType(Source, Dest);
        }

        public void RegisterType<TInterface, T>(string name) where T : TInterface
        {
            unityContainer.RegisterType<TInterface, T>(name);
        }

        [SuppressMessage("ReSharper", "CoVariantArrayConversion")]
        public void RegisterType<TInterface, T>(object[] param) where T : TInterface
        {
            // The array elements become the constructor arguments, and Unity chooses the
            // constructor of T that matches these values.
            unityContainer.RegisterType<TInterface, T>(new Unity.Injection.InjectionConstructor(param));
        }

        public void RegisterType<T>()
        {
            unityContainer.RegisterType<T>();
        }

        public void RegisterTypeSingleton<T>()
        {
            // The first Resolve creates the object, and later resolves return that same object for
            // as long as this container lives.
            unityContainer.RegisterType<T>(new Unity.Lifetime.ContainerControlledLifetimeManager());
        }

        [SuppressMessage("ReSharper", "CoVariantArrayConversion")]
        public void RegisterTypeSingleton<TInterface, T>(object param) where T : TInterface
        {
            // param is passed as the single constructor argument; ModuleInitializer, for example,
            // passes a five-second TimeSpan to the memory cache.
            unityContainer.RegisterType<TInterface, T>(new Unity.Lifetime.ContainerControlledLifetimeManager(),
                new Unity.Injection.InjectionConstructor(param));
        }

        public void RegisterTypeSingleton<TInterface, T>() where T : TInterface
        {
            unityContainer.RegisterType<TInterface, T>(new Unity.Lifetime.ContainerControlledLifetimeManager());
        }

        public void RegisterTypeSingleton(Type Source, Type Dest)
        {
            // Has the same container-lifetime behaviour as the generic RegisterTypeSingleton
            // overloads, but takes its types at runtime.
            unityContainer.RegisterSingleton(Source, Dest);
        }

        public void RegisterTypeSingleton(Type Source, Type Dest, string name)
        {
            unityContainer.RegisterSingleton(Source, Dest, name);
        }
    }
}
