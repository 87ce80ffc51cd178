/*
 * Empty exception type that adds no message or data to Exception.
 */
using System;

namespace Magister.Api.Service.Base
{
    public class NoActiveUserException : Exception
    {
    }
}
