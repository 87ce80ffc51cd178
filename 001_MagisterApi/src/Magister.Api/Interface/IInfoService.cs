/*
 * Exposes only the app version as a string.
 */
namespace Magister.Api.Interface
{
    using global::System;

    public interface IInfoService
    {
        string AppVersion { get; }
    }
}
