/*
 * Holds two exceptions: a base whose wrapping constructor uses the fixed message
 * "OngeldigeSessie", and a subclass that also keeps a content string that is set once and only
 * read afterwards.
 */
using System;

namespace Magister.Api.Exceptions
{
    public class OngeldigeSessieException : Exception
    {
        public OngeldigeSessieException() : base()
        { 
        }

        public OngeldigeSessieException(Exception e) : base("OngeldigeSessie", e)
        {
        }
    }

    public class OngeldigeSessieInvalidRefreshTokenException : OngeldigeSessieException
    {
        public string Content { get; }

        /// <summary>
        /// The inner exception goes to the base constructor, so Message becomes "OngeldigeSessie";
        /// content is stored as given, null included.
        /// </summary>
        public OngeldigeSessieInvalidRefreshTokenException(Exception ex, string content): base(ex)
        {
            Content = content;
        }
    }
}
