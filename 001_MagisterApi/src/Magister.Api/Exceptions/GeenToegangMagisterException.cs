/*
 * Exception with a parameterless form and a form that wraps an inner exception under the fixed
 * message "OngeldigeSessieStatus".
 */
using System;

namespace Magister.Api.Exceptions
{
    public class GeenToegangMagisterException : Exception
    {
        public GeenToegangMagisterException() : base()
        {
        }

        public GeenToegangMagisterException(Exception e) : base("OngeldigeSessieStatus", e)
        {
        }
    }
}
