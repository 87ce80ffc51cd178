/*
 * Keeps the app's theme in line with two settings: GetThemeFromDevice, which decides whether to
 * follow the operating system, and ActieveThema, the chosen theme. UpdateTheme decides which theme
 * applies, and ApplyAppTheme swaps the merged theme dictionary. Init applies the theme once, and
 * SetupThemeChangedAction routes later system changes into UpdateTheme. SetTheme and
 * UseThemeFromDevice change the settings and then apply the result straight away.
 */
using System;
using System.Linq;
using Magister.Api.Enum;
using Magister.Api.Interface;
using Magister.Core.Interfaces;
using Xamarin.Forms;

namespace Magister.UI.Themes
{
    public class ThemesService:IThemesService
    {
        private readonly IAppSettings settings;
        private readonly IApplication application;

        public ThemesService(IAppSettings settings, IApplication application)
        {
            this.settings = settings ?? throw new ArgumentNullException();
            this.application = application ?? throw new ArgumentNullException();
        }

        /// <summary>
        /// False only when the device reports Unsupported.
        /// </summary>
        public bool DeviceSupportsTheming => application.RequestedAppTheme != OSTheme.Unsupported;

        /// <summary>
        /// Init the themes service by applying the theming.
        /// </summary>
        public void Init()
        {
            UpdateTheme(application.RequestedAppTheme);
        }

        public void SetupThemeChangedAction()
        {
            application.SetRequestedAppThemeChangedAction(UpdateTheme);
        }

        /// <summary>
        /// Sets a specific theme, overriding the automatic mode if active.
        /// </summary>
        /// <param name="theme">Theme to use</param>
        public void SetTheme(Theme theme)
        {
            // Turning off device-following makes later system theme changes go to the else branch
            // of UpdateTheme, so the chosen theme stays in place.
            settings.GetThemeFromDevice = false;
            settings.ActieveThema = theme;
            // Any theme other than Regular maps to Dark. For example, Theme.Dark sets UserAppTheme
            // to Dark.
            Application.Current.UserAppTheme = theme == Theme.Regular ? OSAppTheme.Light : OSAppTheme.Dark;
            ApplyAppTheme(theme);
        }

        /// <summary>
        /// Use the theme from the device.
        /// </summary>
        public void UseThemeFromDevice()
        {
            settings.GetThemeFromDevice = true;
            UpdateTheme(application.RequestedAppTheme);
        }

        /// <summary>
        /// Update the application's theme based on the current settings
        /// </summary>
        /// <param name="requestedTheme">Theme asked by the system.</param>
        private void UpdateTheme(OSTheme requestedTheme)
        {
            // Example: with device-following on and an OS theme of Dark, the switch picks
            // Theme.Dark. With device-following off, ActieveThema is used whatever the OS reports.
            if (settings.GetThemeFromDevice)
            {
                switch (requestedTheme)
                {
                    case OSTheme.Dark:
                    case OSTheme.Light:
                        // Unspecified leaves the light or dark choice to the operating system.
                        Application.Current.UserAppTheme = OSAppTheme.Unspecified;
                        ApplyAppTheme(requestedTheme == OSTheme.Light ? Theme.Regular : Theme.Dark);
                        break;
                    case OSTheme.Unsupported:
                        // When the device cannot report a theme, the stored ActieveThema is
                        // applied instead.
                        Application.Current.UserAppTheme = settings.ActieveThema == Theme.Regular ? OSAppTheme.Light : OSAppTheme.Dark;
                        ApplyAppTheme(settings.ActieveThema);
                        break;
                }
            }
            else
            {
                Application.Current.UserAppTheme = settings.ActieveThema == Theme.Regular ? OSAppTheme.Light : OSAppTheme.Dark;
                ApplyAppTheme(settings.ActieveThema);
            }
        }

        /// <summary>
        /// Applied the given theme
        /// </summary>
        /// <param name="theme">Theme to use</param>
        private void ApplyAppTheme(Theme theme)
        {
            ResourceDictionary resources = application.AppResources;
            // Finds the first merged dictionary whose DictionaryType entry is the string Theme. A
            // non-string value under that key throws InvalidCastException.
            ResourceDictionary themedictionairy = resources.MergedDictionaries
                .FirstOrDefault(x => x.ContainsKey("DictionaryType") && (string) x["DictionaryType"] == "Theme");

            // When no marked dictionary is present, nothing is removed and the new one is simply
            // added.
            if (themedictionairy != null)
            {
                resources.MergedDictionaries.Remove(themedictionairy);
            }
            // Removing before adding means that, when the added dictionary carries the same
            // marker, the next call finds and replaces it instead of stacking dictionaries. A new
            // instance is created on each call.
            resources.MergedDictionaries.Add(theme == Theme.Regular ? new MagisterLoLight() : (ResourceDictionary)new MagisterLoDark());
        }
    }
}
