/*
 * Holds four severity values, Info, Warning, Error and Failure, numbered 0 to 3 in that order, so
 * they can be compared as numbers.
 */
using System.Net.Http;

// ReSharper disable InconsistentNaming

namespace Magister.Api.Providers.Base
{
    public enum ProviderExceptionSeverity
    {
        Info,
        Warning,
        Error,
        Failure
    }
}
