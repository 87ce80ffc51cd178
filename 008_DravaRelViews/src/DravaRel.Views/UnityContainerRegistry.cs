/*
 * Adapts a Unity container to the registry and provider interfaces used by the module
 * initializers. Plain type mappings, singletons and instances are forwarded to one private
 * container, and Resolve reads from that same container. Every other registration form and both
 * IsRegistered checks throw NotSupportedException. Each Register method returns the registry
 * itself so calls can be chained.
 */
using System;
using Prism.Ioc;
using Unity;

namespace DravaRel.Views
{
    /// <summary>
    /// De registraties van de module initializers en het resolven van pagina's en viewmodels op een Unity container.
    /// </summary>
    public class UnityContainerRegistry : IContainerRegistry, IContainerProvider
    {
        /// <summary>
        /// One container per registry object, so registrations and resolves made through the same
        /// object share state.
        /// </summary>
        private readonly IUnityContainer container = new UnityContainer();

        public object Resolve(Type type) => container.Resolve(type);

        public IContainerRegistry Register(Type from, Type to)
        {
            // Unity's RegisterType without a lifetime manager creates a new instance on every
            // resolve.
            container.RegisterType(from, to);
            return this;
        }

        public IContainerRegistry RegisterSingleton(Type from, Type to)
        {
            // Unity creates one instance on first resolve and returns it for the container's
            // lifetime.
            container.RegisterSingleton(from, to);
            return this;
        }

        public IContainerRegistry RegisterInstance(Type type, object instance)
        {
            // The given object itself is returned on every resolve of this type.
            container.RegisterInstance(type, instance);
            return this;
        }

        /// <summary>
        /// Named, factory, scoped and multi-type registrations are all rejected. Callers may only
        /// use the three overloads above.
        /// </summary>
        public IContainerRegistry Register(Type from, Type to, string name) => throw new NotSupportedException();
        public IContainerRegistry Register(Type type, Func<object> factoryMethod) => throw new NotSupportedException();
        public IContainerRegistry Register(Type type, Func<IContainerProvider, object> factoryMethod) => throw new NotSupportedException();
        public IContainerRegistry RegisterInstance(Type type, object instance, string name) => throw new NotSupportedException();
        public IContainerRegistry RegisterSingleton(Type from, Type to, string name) => throw new NotSupportedException();
        public IContainerRegistry RegisterSingleton(Type type, Func<object> factoryMethod) => throw new NotSupportedException();
        public IContainerRegistry RegisterSingleton(Type type, Func<IContainerProvider, object> factoryMethod) => throw new NotSupportedException();
        public IContainerRegistry RegisterManySingleton(Type type, params Type[] serviceTypes) => throw new NotSupportedException();
        public IContainerRegistry RegisterMany(Type type, params Type[] serviceTypes) => throw new NotSupportedException();
        public IContainerRegistry RegisterScoped(Type from, Type to) => throw new NotSupportedException();
        public IContainerRegistry RegisterScoped(Type type, Func<object> factoryMethod) => throw new NotSupportedException();
        public IContainerRegistry RegisterScoped(Type type, Func<IContainerProvider, object> factoryMethod) => throw new NotSupportedException();
        /// <summary>
        /// IsRegistered is not available either, so code cannot probe the container before
        /// resolving.
        /// </summary>
        public bool IsRegistered(Type type) => throw new NotSupportedException();
        public bool IsRegistered(Type type, string name) => throw new NotSupportedException();
    }
}
