 using System;

namespace Magister.Api.Providers.Base
{
    /// <summary>
    /// Carries request context and a severity. LogThis starts as true in both constructors.
    /// </summary>
    public class ProviderException : Exception
    {
        /// <summary>
        /// ProviderException constructor
        /// </summary>
        /// <param name="message"></param>
        /// <param name="ex"></param>
        /// <param name="severity"></param>
        public ProviderException(string message, Exception ex = null, ProviderExceptionSeverity severity = ProviderExceptionSeverity.Error)
            : base(message, ex)
        {
            // Verb, StatusCode, Provider, Method and Url stay null with this constructor.
            this.Severity = severity;
            this.LogThis = true;
        }

        /// <summary>
        /// ProviderException constructor
        /// </summary>
        /// <param name="message"></param>
        /// <param name="ex"></param>
        /// <param name="verb"></param>
        /// <param name="statusCode"></param>
        /// <param name="provider"></param>
        /// <param name="method"></param>
        /// <param name="severity"></param>
        public ProviderException(
            string message,
            Exception ex,
            string verb,
            string statusCode,
            string provider,
            string method,
            ProviderExceptionSeverity severity = ProviderExceptionSeverity.Error)
            : base(message, ex)
        {
            // Severity defaults to Error here too. Url is left for the caller to assign.
            this.LogThis = true;
            this.Verb = verb;
            this.StatusCode = statusCode;
            this.Provider = provider;
            this.Method = method;
            this.Severity = severity;
        }

        /// <summary>
        /// Should we let the person calling know about this exception?
        /// </summary>
        public bool LogThis { get; set; }

        /// <summary>
        /// URL that caused the exception.
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// Method
        /// </summary>
        public string Verb { get; set; }

        /// <summary>
        /// Http status code
        /// </summary>
        public string StatusCode { get; set; }

        /// <summary>
        /// Name of the provider that caused the exception
        /// </summary>
        public string Provider { get; set; }

        /// <summary>
        /// The method that caused an exception
        /// </summary>
        public string Method { get; set; }

        /// <summary>
        /// Severity
        /// </summary>
        public ProviderExceptionSeverity Severity { get; set; }
    }
}
