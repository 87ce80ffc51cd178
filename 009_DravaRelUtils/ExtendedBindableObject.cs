/*
 * Adds change-notification helpers to the Xamarin.Forms BindableObject: setters that compare,
 * store and notify, notification for several names at once, notification named by a lambda, and a
 * reflection-based copy of properties between instances. Every notification passes through the
 * virtual OnPropertyChanged(PropertyChangedEventArgs), which forwards the name to BindableObject,
 * so an override there sees each notification raised here.
 */
namespace DravaRel.Utils
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using Xamarin.Forms;

    public class ExtendedBindableObject : BindableObject
    {
        public static class ParamKeys
        {
            public const string Mededeling = "mededeling";
            public const string Refresh = "refresh";
        }

        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            // Uses object.Equals, so value types are boxed for the comparison. Returns whether the
            // value changed, and notifies only then.
            if (Equals(storage, value))
            {
                return false;
            }
            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected bool SetField<T>(ref T field, T value, Action onChanged = null, [CallerMemberName] string propertyName = null)
        {
            // Unlike SetProperty, this compares with EqualityComparer<T>.Default and, only after a
            // change, runs onChanged after the notification.
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }
            field = value;
            OnPropertyChanged(propertyName);
            onChanged?.Invoke();
            return true;
        }

        protected Action OnPropertyChanged(string propertyName, params string[] propertyNames)
        {
            // propertyName goes first, e.g. ("A", "B", "C") raises A, B, C in that order. The
            // returned action raises the same names again whenever it is called.
            var names = new[] { propertyName }.Concat(propertyNames).ToArray();
            RaisePropertiesChanged(names);
            return () => RaisePropertiesChanged(names);
        }

        private void RaisePropertiesChanged(IEnumerable<string> names)
        {
            foreach (var name in names)
            {
                OnPropertyChanged(new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Calls the base string overload explicitly, so this does not loop back into
        /// OnPropertyChanged(string, params string[]).
        /// </summary>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs eventArgs) => base.OnPropertyChanged(eventArgs.PropertyName);

        /// <summary>
        /// Takes the name from a lambda such as () =&gt; this.IsConnected, so renaming the property
        /// keeps the notification correct.
        /// </summary>
        public void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            var name = GetMemberInfo(property).Name;
            this.OnPropertyChanged(name);
        }

        protected void OnPropertyChanged<T>(Expression<Func<T>> property) => RaisePropertyChanged(property);

        /// <summary>
        /// Copies from this instance to destination, walking from T up to but not including
        /// ExtendedBindableObject. This instance must be a T or derive from it, since T's getters
        /// are invoked on it. Properties declared only below T are not copied, because the walk
        /// starts at typeof(T).
        /// </summary>
        protected void CopyProperties<T>(T destination, bool copyPrivateProperties) where T : ExtendedBindableObject
        {
            if (destination == null)
            {
                throw new ArgumentNullException(nameof(destination));
            }

            // DeclaredOnly makes each level of the walk return only its own properties, so no
            // property is copied twice.
            var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly;
            if (copyPrivateProperties)
            {
                flags |= BindingFlags.NonPublic;
            }

            for (var type = typeof(T); type != null && type != typeof(ExtendedBindableObject); type = type.BaseType)
            {
                foreach (var property in type.GetProperties(flags))
                {
                    // Indexers, write-only and get-only properties are never assigned; get-only
                    // lists get the item copy below.
                    if (property.GetIndexParameters().Length > 0 || !property.CanRead || !property.CanWrite)
                    {
                        // a get-only list (e.g. a Toets's vakken and groepen) gets the items of the source's list
                        if (property.GetIndexParameters().Length == 0 && typeof(IList).IsAssignableFrom(property.PropertyType) && property.GetGetMethod(copyPrivateProperties) is MethodInfo get
                            && get.Invoke(this, null) is IList from && get.Invoke(destination, null) is IList to && !to.IsReadOnly && from != to)
                        {
                            // The from != to check keeps a list shared by both objects from being
                            // cleared. Items implementing ICloneable are cloned, and other items
                            // are added as the same reference.
                            to.Clear();
                            foreach (var item in from) to.Add(item is ICloneable cloneable ? cloneable.Clone() : item);
                        }
                        continue;
                    }

                    var getter = property.GetGetMethod(copyPrivateProperties);
                    var setter = property.GetSetMethod(copyPrivateProperties);
                    // A readable, writable property can still have a non-public accessor, which
                    // comes back as null unless copyPrivateProperties is set.
                    if (getter == null || setter == null)
                    {
                        continue;
                    }

                    // The getter's value goes straight to destination's setter, without cloning.
                    setter.Invoke(destination, new[] { getter.Invoke(this, null) });
                }
            }
        }

        private System.Reflection.MemberInfo GetMemberInfo(Expression expression)
        {
            MemberExpression operand;
            var lambdaExpression = (LambdaExpression)expression;
            // A converted body, e.g. a value-type property read through Func<object>, arrives as a
            // Convert UnaryExpression around the member access, so the operand is unwrapped first.
            // Any other body must be a member access, or the cast throws.
            if (((LambdaExpression)expression).Body is UnaryExpression)
            {
                var unaryExpression = (UnaryExpression)lambdaExpression.Body;
                operand = (MemberExpression)unaryExpression.Operand;
            }
            else
            {
                operand = (MemberExpression)lambdaExpression.Body;
            }

            return operand.Member;
        }
    }
}
