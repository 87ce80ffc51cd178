/*
 * Exception that carries only a message supplied by the caller.
 */
using System;

namespace Magister.Api.Exceptions
{
    public class OnvoldoendePrivilegeException : Exception
    {
        public OnvoldoendePrivilegeException(string message) : base(message)
        {
        }
    }
}
