using System.Net.Http;
using DravaRel.Utils.Net;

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
