/*
 * Message-only exception that derives from Exception directly, not from ServiceException.
 */
using System;

namespace DravaRel.Utils.Http.ServiceExceptions
{
    public class ServiceNotFoundException : Exception
    {
        public ServiceNotFoundException()
        {
        }

        public ServiceNotFoundException(string message) : base(message)
        {
        }
    }
}
