using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive;
using System.Reflection;
using DravaRel.Models.Entities;
using DravaRel.Utils;

namespace DravaRel.Models
{
    /// <summary>
    /// Provides reflection based operations for <see cref="EntityBase"/>s.
    /// </summary>
    internal static class EntityExtension
    {
        /// <summary>
        /// Copies all properties from one <see cref="EntityBase"/> to another <see cref="EntityBase"/>.
        /// Child <see cref="EntityBase"/>s will recursively be copied as well. Lists will also be recursively copied upon a extension; these objects will then reference the new parent class.
        /// </summary>
        /// <param name="source"><see cref="EntityBase"/> to copy upon</param>
        /// <param name="destination"><see cref="EntityBase"/> to copy too</param>
        /// <param name="includeExternalData"><c>true</c> to copy properties where
        /// the <see cref="ExternalDataAttribute"/> is true. Default: <c>true</c>.</param>
        public static Unit CopyProperties(this EntityBase source, EntityBase destination, bool includeExternalData = true)
        {
            Type destinationType = destination.GetType();
            BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
            var list = new List<PropertyInfo>();
            // Every property info comes from the destination's type, so source must be that type
            // or a subtype, or GetValue throws. The direct base type's properties are listed
            // before the type's own.
            list.AddRange(destinationType.BaseType.GetProperties(flags));
            list.AddRange(destinationType.GetProperties(flags));
            foreach (PropertyInfo propertyInfo in list)
            {
                if (!includeExternalData &&
                    Attribute.IsDefined(propertyInfo, typeof(ExternalDataAttribute)))
                    continue;
                // A read-only property is never replaced; only its list contents are synchronised.
                // Write-only properties are skipped.
                if (!propertyInfo.CanWrite && propertyInfo.CanRead)
                    CopyReadOnlyProperty(source, destination, propertyInfo, includeExternalData);
                else if (propertyInfo.CanWrite)
                    CopyWritableProperty(source, destination, propertyInfo, includeExternalData);
            }
            return Unit.Default;
        }

        /// <summary>
        /// Copies the <see cref="EntityBase"/> with the given expression. If the provided object is a <see cref="EntityBase"/>, the properties will be copied.
        /// If the object value is null, the property will be overwritten with the source value.
        /// </summary>
        /// <typeparam name="Ts">Source <see cref="EntityBase"/>.</typeparam>
        /// <typeparam name="Td">Destination <see cref="EntityBase"/>.</typeparam>
        /// <param name="source"><see cref="EntityBase"/> to copy upon</param>
        /// <param name="destination"><see cref="EntityBase"/> to copy too</param>
        /// <param name="expression">Expression retrieving an object from the <c>destination</c>, should be a <c>EntityBase</c>.</param>
        /// <param name="includeExternalData"><c>true</c> to copy properties where
        /// the <see cref="ExternalDataAttribute"/> is true. Default: <c>true</c>.</param>
        public static Unit CopyObjectOrProperties<Ts, Td>(this Ts source, Td destination, Expression<Func<Td, Ts>> expression,
            bool includeExternalData = true)
            where Ts : EntityBase
            where Td : EntityBase
        {
            // A null destination member receives the source instance itself, so both then share
            // it. Otherwise values are copied into the existing instance, which keeps its
            // identity.
            Ts destinationProperty = expression.Compile().Invoke(destination);
            if (destinationProperty == null)
                destination.SetPropertyValue(expression, source);
            else
                source.CopyProperties(destinationProperty, includeExternalData);
            return Unit.Default;
        }

        private static void CopyReadOnlyProperty(EntityBase source, EntityBase destination, PropertyInfo propertyInfo,
            bool includeExternalData)
        {
            var type = propertyInfo.PropertyType;
            // Only generic lists qualify, and any type whose name contains "ReadOnly" or
            // "Immutable" is excluded, e.g. ReadOnlyCollection<T>. Other read-only properties stay
            // untouched.
            if (type.IsGenericType && type.GetGenericTypeDefinition().GetInterfaces().Contains(typeof(IList)) 
                && type.Name.IndexOf("ReadOnly", StringComparison.OrdinalIgnoreCase) < 0
                && type.Name.IndexOf("Immutable", StringComparison.OrdinalIgnoreCase) < 0
                && type.GetGenericArguments().Length != 0)
            {
                var destList = propertyInfo.GetValue(destination, null) as IList;
                var toCopy = propertyInfo.GetValue(source, null) as IList;
                // If either side's list is null, nothing is copied.
                if (destList != null && toCopy != null)
                {
                    if (type.GetGenericArguments()[0].IsSubclassOf(typeof(EntityBase)))
                    {
                        MethodInfo methodInfo = typeof(EntityListExtension).GetFirstMethod("MergeWith");
                        methodInfo.InvokeGenericMethod(type.GetGenericArguments()[0], toCopy, destList, false,
                            includeExternalData);
                    }
                    else if (typeof(ICloneable).IsAssignableFrom(type.GetGenericArguments()[0]))
                    {
                        // Cloneable items are first pruned from the destination, then clones of
                        // source items it does not yet contain are appended. Contains relies on
                        // the element's Equals. Lists of other element types stay unchanged.
                        MethodInfo methodInfo = typeof(EntityListExtension).GetFirstMethod("RemoveMissing");
                        methodInfo.InvokeGenericMethod(type.GetGenericArguments()[0], destList, toCopy);
                        foreach (var d in toCopy)
                        {
                            if (!destList.Contains(d))
                                destList.Add((d as ICloneable).Clone());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// First throws InvalidOperationException when no public method has this name. With
        /// overloads, whichever reflection lists first is used.
        /// </summary>
        private static MethodInfo GetFirstMethod(this Type classType, string method)
        {
            return classType.GetMethods().First(m => m.Name == method);
        }

        private static object InvokeGenericMethod(this MethodInfo methodInfo, Type genericType, params object[] parameters)
        {
            // Invoke with a null target only works for static methods, and the argument count must
            // match the generic method's parameters exactly.
            return methodInfo.MakeGenericMethod(genericType).Invoke(null, parameters);
        }

        private static void CopyWritableProperty(EntityBase source, EntityBase destination,
            PropertyInfo propertyInfo, bool includeExternalData)
        {
            if (!propertyInfo.CanRead) return;

            var value = propertyInfo.GetValue(source, null);
            // Copying into an existing child entity keeps the destination's instance. Only a
            // missing child is replaced by a clone.
            if (value is EntityBase @base && @base != null)
            {
                var dest = propertyInfo.GetValue(destination, null) as EntityBase;
                if (dest != null)
                    @base.CopyProperties(dest, includeExternalData);
                else
                    // Clone, otherwise extension is shared between sources.
                    propertyInfo.SetValue(destination, @base.Clone(), null);
            }
            else if (value is ICloneable cloneable && cloneable != null)
            {
                // Clone, otherwise source and destination will be linked.
                propertyInfo.SetValue(destination, cloneable.Clone(), null);
            }
            else
            {
                // Values that are neither entities nor cloneable are assigned as-is, so a null
                // source value overwrites the destination.
                propertyInfo.SetValue(destination, value, null);
            }
        }
    }
}
