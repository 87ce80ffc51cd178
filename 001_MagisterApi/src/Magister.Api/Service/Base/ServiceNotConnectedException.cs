/*
 * Exception with a fixed message that can optionally wrap an inner exception.
 */
using System;

namespace Magister.Api.Service.Base
{
    public class ServiceNotConnectedException : Exception
    {
        /// <summary>
        /// Chains to the wrapping constructor with no inner exception.
        /// </summary>
        public ServiceNotConnectedException() : this(null)
        {
        }

        public ServiceNotConnectedException(Exception ex) : base("Service not connected exception", ex)
        {
        }
    }
}
