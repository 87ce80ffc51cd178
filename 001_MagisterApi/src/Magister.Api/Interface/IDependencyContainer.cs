/*
 * Registration and resolution contract for a dependency container. Types map to implementations,
 * either plainly, by name, with constructor arguments or as singletons; instances can be
 * registered directly; Resolve retrieves registrations by type or by source type and name.
 */
namespace Magister.Api.Interface
{
    using global::System;

    public interface IDependencyContainer
    {
        void RegisterType<TInterface>();

        void RegisterType(Type source, Type dest, string name);

        /// <summary>
        /// The constraint where T : TInterface makes the compiler reject an implementation that is
        /// not assignable to TInterface; the overloads that take Type arguments have no such
        /// compile-time check.
        /// </summary>
        void RegisterType<TInterface, T>() where T : TInterface;

        void RegisterType<TInterface, T>(string name) where T : TInterface;

        /// <summary>
        /// The object[] argument carries parameters for constructing T.
        /// </summary>
        void RegisterType<TInterface, T>(object[] param) where T : TInterface;

        void RegisterType(Type Source, Type Dest);

        void RegisterInstance<T>(T instance);

        void RegisterInstance(Type type, object instance);

        void RegisterTypeSingleton<T>();

        void RegisterTypeSingleton<TInterface, T>() where T : TInterface;

        void RegisterTypeSingleton<TInterface, T>(object param) where T : TInterface;

        void RegisterTypeSingleton(Type Source, Type Dest);

        void RegisterTypeSingleton(Type Source, Type Dest, string name);

        T Resolve<T>();

        /// <summary>
        /// Takes a source Type and a name, which matches the shape of the named Type-based
        /// registrations.
        /// </summary>
        T Resolve<T>(Type source, string name);

        void Reset();        
    }
}
