using System;
using System.Net.Http;

namespace Magister.Api.Service.Base
{
    public class ServiceException : Exception
    {
        public ServiceException(string message, HttpResponseMessage responseMessage, string content) : base(message)
        {
            ResponseMessage = responseMessage;
            Content = content;
        }

        public HttpResponseMessage ResponseMessage { get; set; }
        public string Content { get; set; }
    }
}
