/*
 * Exception that keeps the failing HTTP response and its body text alongside the message.
 */
using System;
using System.Net.Http;

namespace DravaRel.Utils.Http.ServiceExceptions
{
    public class ServiceException : Exception
    {
        public ServiceException(string message, HttpResponseMessage responseMessage, string content) : base(message)
        {
            ResponseMessage = responseMessage;
            // Content is stored as passed in; it is never read from ResponseMessage here.
            Content = content;
        }

        public HttpResponseMessage ResponseMessage { get; set; }
        public string Content { get; set; }
    }
}
