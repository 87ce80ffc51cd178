/*
 * Lets Prism code register and resolve types through Magister's IDependencyContainer, because it
 * serves as both IContainerRegistry and IContainerProvider. Register, RegisterSingleton and
 * RegisterInstance calls forward to RegisterType, RegisterTypeSingleton and RegisterInstance on
 * the wrapped container. Each of these returns this, so Prism's fluent registration chains keep
 * working, and Resolve forwards to the container's generic Resolve.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Magister.Api.Interface;
using Prism.Ioc;

namespace Magister.UI.OPCompatibility
{
    public class ContainerRegistryAdapter : IContainerRegistry, IContainerProvider
    {
        /// <summary>
        /// The wrapped container. It is stored exactly as passed in.
        /// </summary>
        private readonly IDependencyContainer container;

        public ContainerRegistryAdapter(IDependencyContainer container)
        {
            this.container = container;
        }

        /// <summary>
        /// Resolves with object as the generic argument and null as the second argument, so callers
        /// get an untyped instance back and cast it themselves.
        /// </summary>
        public object Resolve(Type type) => container.Resolve<object>(type, null);

        public bool IsRegistered(Type type)
        {
            throw new NotImplementedException();
        }

        public bool IsRegistered(Type type, string name)
        {
            throw new NotImplementedException();
        }

        public IContainerRegistry Register(Type @from, Type to)
        {
            // For example, Register(typeof(IFoo), typeof(Foo)) forwards unchanged as
            // RegisterType(IFoo, Foo).
            container.RegisterType(from, to);
            // Returning the adapter itself lets calls chain, as in registry.Register(a,
            // b).RegisterSingleton(c, d).
            return this;
        }

        public IContainerRegistry Register(Type @from, Type to, string name)
        {
            // The name is passed straight through, so resolving by name depends on how the
            // container handles named registrations.
            container.RegisterType(from, to, name);
            return this;
        }

        public IContainerRegistry Register(Type type, Func<object> factoryMethod)
        {
            throw new NotImplementedException();
        }

        public IContainerRegistry Register(Type type, Func<IContainerProvider, object> factoryMethod)
        {
            throw new NotImplementedException();
        }

        public IContainerRegistry RegisterInstance(Type type, object instance)
        {
            // The given object itself is registered for the type, not a type to construct.
            container.RegisterInstance(type, instance);
            return this;
        }

        public IContainerRegistry RegisterInstance(Type type, object instance, string name)
        {
            throw new NotImplementedException();
        }

        public IContainerRegistry RegisterMany(Type type, params Type[] serviceTypes)
        {
            throw new NotImplementedException();
        }

        public IContainerRegistry RegisterManySingleton(Type type, params Type[] serviceTypes)
        {
            throw new NotImplementedException();
        }

        public IContainerRegistry RegisterScoped(Type from, Type to)
        {
            throw new NotImplementedException();
        }

        public IContainerRegistry RegisterScoped(Type type, Func<object> factoryMethod)
        {
            throw new NotImplementedException();
        }

        public IContainerRegistry RegisterScoped(Type type, Func<IContainerProvider, object> factoryMethod)
        {
            throw new NotImplementedException();
        }

        public IContainerRegistry RegisterSingleton(Type from, Type to)
        {
            // Goes to RegisterTypeSingleton instead of RegisterType, so lifetime handling is left
            // to the wrapped container.
            container.RegisterTypeSingleton(@from, to);
            return this;
        }

        public IContainerRegistry RegisterSingleton(Type from, Type to, string name)
        {
            // Named variant of the singleton registration, with the name passed through unchanged.
            container.RegisterTypeSingleton(@from, to, name);
            return this;
        }

        public IContainerRegistry RegisterSingleton(Type type, Func<object> factoryMethod)
        {
            throw new NotImplementedException();
        }

        public IContainerRegistry RegisterSingleton(Type type, Func<IContainerProvider, object> factoryMethod)
        {
            throw new NotImplementedException();
        }
    }
}
