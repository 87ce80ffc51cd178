/*
 * Declares an Exception subclass with no members, so only its parameterless constructor exists.
 */
using System;

namespace DravaRel.Models.Exceptions.ServiceExceptions
{
	public class NoInternetConnectionException : Exception
	{
	}
}
