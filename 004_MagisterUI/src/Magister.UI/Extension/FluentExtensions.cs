/*
 * Chainable helpers for building views in code: both methods return the object they were called
 * on, so further calls can follow on it.
 */
using System;
using Xamarin.Forms;

namespace Magister.UI
{
    public static class FluentExtensions
    {
        public static T SetBinding<T>(this T bindable, BindableProperty targetProperty, string path) where T : BindableObject
        {
            // This resolves to BindableObject's own SetBinding instance method, not to this
            // extension, because instance methods take precedence.
            bindable.SetBinding(targetProperty, new Binding(path));
            return bindable;
        }

        public static T InvokeUsing<T>(this T bindable, Action<T> action)
        {
            action(bindable);
            return bindable;
        }
    }
}
