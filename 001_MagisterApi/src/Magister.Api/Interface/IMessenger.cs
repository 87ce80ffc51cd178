/*
 * Message-bus contract. Senders publish under a message string, optionally with an argument of
 * type TArgs, and subscribers register callbacks per subscriber and message, with an optional
 * source sender that defaults to null. Overloads with one type parameter and with two type
 * parameters each have a matching Unsubscribe.
 */
namespace Magister.Api.Interface
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Text;
    using global::System.Threading.Tasks;

    public interface IMessengerService
    {
        void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class;

        void Send<TSender>(TSender sender, string message) where TSender : class;

        /// <summary>
        /// The callback receives the sender typed as TSender and the argument typed as TArgs.
        /// </summary>
        void Subscribe<TSender, TArgs>(Object subscriber, string message, Action<TSender, TArgs> callback, TSender source = null) where TSender : class;

        void Subscribe<TSender>(Object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class;

        void Unsubscribe<TSender, TArgs>(Object subscriber, string message) where TSender : class;

        /// <summary>
        /// Takes only the subscriber and message, plus the sender type.
        /// </summary>
        void Unsubscribe<TSender>(Object subscriber, string message) where TSender : class;
    }
}
