/*
 * Contract for app settings that are read and written as properties; DeviceID is the only property
 * without a setter. Most property names match members of the Key enum.
 */
namespace Magister.Api.Interface
{
    using global::Magister.Api.Auth;
    using global::Magister.Api.Enum;
    using global::System;

    public interface IAppSettings
    {
        string PNSHandle { get; set; }

        Guid DeviceID { get; }

        Guid NSUserAccountId { get; set; }

        Version LastKnownAppVersion { get; set; }

        TokenState TokenState { get; set; }

        Boolean LeermiddelLoginWarning { get; set; }

        /// <summary>
        /// Typed as Theme, whose Light and Dark values differ from the OSTheme values that
        /// IApplication reports.
        /// </summary>
        Theme ActieveThema { get; set; }

        Boolean GetThemeFromDevice { get; set; }
    }
}
