/*
 * Publish/subscribe hub where Send and Subscribe meet only when message name, sender type and
 * argument type all match in one string key. Subscribers are held weakly. Each callback is stored
 * in a ConditionalWeakTable keyed by its subscriber, so the callback lives as long as the
 * subscriber without keeping it alive, even when the closure captures it. Publish purges dead
 * entries and copies the matches under a lock, then invokes the callbacks outside it. An optional
 * source limits a subscription to one sender instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Magister.Api.Interface;

namespace Magister.Core.Services
{
    public class MessengerService : IMessengerService
    {
        private readonly List<Subscription> subscriptions = new List<Subscription>();

        public void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class
        {
            Publish(Key<TSender>(message, typeof(TArgs)), sender, args);
        }

        public void Send<TSender>(TSender sender, string message) where TSender : class
        {
            Publish(Key<TSender>(message, null), sender, null);
        }

        public void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source = null) where TSender : class
        {
            // The typed callback is wrapped into an untyped Action; the casts hold because the key
            // already fixes the sender and args types.
            Add(subscriber, Key<TSender>(message, typeof(TArgs)), source, (sender, args) => callback((TSender)sender, (TArgs)args));
        }

        public void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class
        {
            Add(subscriber, Key<TSender>(message, null), source, (sender, args) => callback((TSender)sender));
        }

        public void Unsubscribe<TSender, TArgs>(object subscriber, string message) where TSender : class
        {
            Remove(subscriber, Key<TSender>(message, typeof(TArgs)));
        }

        public void Unsubscribe<TSender>(object subscriber, string message) where TSender : class
        {
            Remove(subscriber, Key<TSender>(message, null));
        }

        private static string Key<TSender>(string message, Type argsType)
        {
            // Message "Saved" with sender type A.B and int args gives "Saved|A.B|System.Int32";
            // without an args type the key ends in "|", so one-argument and two-argument
            // subscriptions never cross.
            return $"{message}|{typeof(TSender).FullName}|{argsType?.FullName}";
        }

        private void Add(object subscriber, string key, object source, Action<object, object> callback)
        {
            // ConditionalWeakTable also rejects a null key, so a null subscriber is refused before
            // anything is stored.
            if (subscriber == null)
            {
                throw new ArgumentNullException(nameof(subscriber));
            }

            lock (subscriptions)
            {
                // Duplicates are not checked: subscribing twice with the same subscriber and key
                // adds two entries, and the callback runs twice per Send.
                subscriptions.Add(new Subscription(subscriber, key, source, callback));
            }
        }

        private void Remove(object subscriber, string key)
        {
            lock (subscriptions)
            {
                // Drops this subscriber's entries for the key, and also any entries for the key
                // whose subscriber has been collected.
                subscriptions.RemoveAll(s => s.Key == key && (!s.Subscriber.IsAlive || ReferenceEquals(s.Subscriber.Target, subscriber)));
            }
        }

        private void Publish(string key, object sender, object args)
        {
            List<Subscription> matches;
            lock (subscriptions)
            {
                subscriptions.RemoveAll(s => !s.Subscriber.IsAlive);
                // ToList copies the matches inside the lock, so callbacks run outside it against a
                // fixed list and may subscribe or unsubscribe without changing the loop.
                matches = subscriptions.Where(s => s.Key == key && s.Accepts(sender)).ToList();
            }

            foreach (var subscription in matches)
            {
                // The subscriber may be collected between the copy and this call; Callback would
                // then return a no-op anyway.
                if (subscription.Subscriber.IsAlive)
                {
                    subscription.Callback(sender, args);
                }
            }
        }

        private class Subscription
        {
            private readonly WeakReference source;

            private readonly ConditionalWeakTable<object, Action<object, object>> callbacks = new ConditionalWeakTable<object, Action<object, object>>();

            public Subscription(object subscriber, string key, object source, Action<object, object> callback)
            {
                Subscriber = new WeakReference(subscriber);
                Key = key;
                this.source = source == null ? null : new WeakReference(source);
                callbacks.Add(subscriber, callback);
            }

            public WeakReference Subscriber { get; }

            public string Key { get; }

            public Action<object, object> Callback
            {
                get
                {
                    var target = Subscriber.Target;
                    Action<object, object> callback;
                    // If the subscriber is gone, an empty delegate is returned instead of null, so
                    // callers can invoke the result unconditionally.
                    return target != null && callbacks.TryGetValue(target, out callback) ? callback : (s, a) => { };
                }
            }

            /// <summary>
            /// Without a source, any sender matches; with one, only that exact instance, and once
            /// the source is collected no non-null sender matches.
            /// </summary>
            public bool Accepts(object sender) => source == null || ReferenceEquals(source.Target, sender);
        }
    }
}
