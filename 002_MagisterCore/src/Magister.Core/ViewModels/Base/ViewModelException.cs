/*
 * Exception for view model failures, with constructors for a message alone or a message wrapping
 * an inner exception.
 */
using System;


namespace Magister.Core.ViewModels.Base
{
    public class ViewModelException : Exception
    {
        public ViewModelException(string message, Exception ex) : base(message, ex) { }
        public ViewModelException(string message) : base(message) { }
    }
}
