/*
 * Exception types for failing HTTP statuses. The forbidden exception, its session-specific
 * subclass and the conflict exception carry the response and body through ServiceException. The
 * unauthorized exception derives from Exception directly, so a catch of ServiceException does not
 * catch a 401.
 */
using System;
using System.Net.Http;

namespace DravaRel.Utils.Http.ServiceExceptions
{
    public class UnauthorizedException : Exception
    {
        public UnauthorizedException() : base("Niet geautoriseerd")
        {
        }

        public UnauthorizedException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }

    public class ForbiddenException : ServiceException
    {
        public ForbiddenException(HttpResponseMessage responseMessage, string content)
            : base("Onvoldoende rechten", responseMessage, content)
        {
        }
    }

    /// <summary>
    /// Raised for a 403 whose body marks an invalid session. Because it subclasses
    /// ForbiddenException, any catch of that type also catches it, and the message is the same.
    /// </summary>
    public class NoAccessToMagisterException : ForbiddenException
    {
        public NoAccessToMagisterException(HttpResponseMessage responseMessage, string content)
            : base(responseMessage, content)
        {
        }
    }

    public class ConflictException : ServiceException
    {
        public ConflictException(HttpResponseMessage responseMessage, string content)
            : base("Conflict", responseMessage, content)
        {
        }
    }
}
