/*
 * Exception carrying a login failure message, serializable through the protected constructor that
 * runtime deserialization calls.
 */
using System;
using System.Runtime.Serialization;

namespace DravaRel.Models.Exceptions
{
	[Serializable]
	public class LoginException : Exception
	{
		public LoginException(string message) : base (message)
		{

		}

		protected LoginException(SerializationInfo info, StreamingContext context) : base(info, context)
		{

		}
	}
}
