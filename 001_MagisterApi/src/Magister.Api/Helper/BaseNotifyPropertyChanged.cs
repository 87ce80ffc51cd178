using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Magister.Api.Helper
{
    public class BaseNotifyPropertyChanged : INotifyPropertyChanged
    {
        private const string WrongExpressionMessage =
            "Wrong expression\nshould be called with expression like\n() => PropertyName";

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Returns false and raises nothing when Equals finds the value unchanged; propertyName
        /// defaults to the calling member's name.
        /// </summary>
        public bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(storage, value))
            {
                return false;
            }

            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        public void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            var propertyName = GetPropertyNameFromExpression(property);

            RaisePropertyChanged(propertyName);
        }

        /// <summary>
        ///     Fire when a single property changes
        ///     Prefferably use SetProperty so you dont have to write property changed
        /// </summary>
        /// <param name="propertyName">Property name to fire that it has changed</param>
        protected virtual void RaisePropertyChanged(string propertyName)
        {
            // The delegate is copied to a local so that a handler removed between the check and
            // the call cannot cause a null reference.
            PropertyChangedEventHandler handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        ///     Get the property name from an expression
        /// </summary>
        /// <param name="expression">() => PropertyName</param>
        /// <param name="expression">PropertyName is any property of this class</param>
        public string GetPropertyNameFromExpression<T>(Expression<Func<T>> expression)
        {
            if (expression == null)
            {
                throw new ArgumentNullException(nameof(expression));
            }

            // Only a bare member access such as () => Name is accepted; any other body, or a field
            // instead of a property, throws ArgumentException.
            MemberExpression mExpression = expression.Body as MemberExpression;
            if (mExpression == null)
            {
                throw new ArgumentException(WrongExpressionMessage, nameof(expression));
            }

            PropertyInfo pInfo = mExpression.Member as PropertyInfo;
            if (pInfo == null)
            {
                throw new ArgumentException(WrongExpressionMessage, nameof(expression));
            }

            if (pInfo.DeclaringType == null)
            {
                throw new ArgumentException(WrongExpressionMessage, nameof(expression));
            }

            return pInfo.Name;
        }
    }
}
