/*
 * Exception that wraps an inner failure with a message and also carries a Url, a FileName and a
 * LogThis flag, all set after construction.
 */
using System;

namespace Magister.Api.Exceptions
{
    public class FileManagerException : Exception
    {
        public FileManagerException(string message, Exception ex) : base(message, ex)
        {
        }

        public string Url { get; set; }
        public string FileName { get; set; }
        public bool LogThis { get; set; }
    }
}
