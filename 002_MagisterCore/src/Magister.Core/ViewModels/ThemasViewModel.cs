/*
 * Offers a choice among all Theme values, or following the device theme, and marks which entry is
 * active. Each command hands the choice to IThemesService, recomputes the selection marks from
 * IAppSettings and announces UseDeviceSettings again. When UseDeviceSettings is true no entry is
 * marked; otherwise only the entry equal to ActieveThema is marked.
 */
using Magister.Api.Enum;
using Magister.Api.Interface;
using Magister.Core.Interfaces;
using Magister.Core.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

using Xamarin.Forms;
using Xamarin.Forms.Extensions;

namespace Magister.Core.ViewModels
{
    public class ThemasViewModel : BaseViewModel
    {
        private readonly IAppSettings appSettings;
        private readonly IThemesService themesService;
        public IEnumerable<ThemaViewModel> Themas { get; }

        public bool DeviceSupportsTheming { get; }

        /// <summary>
        /// Following the device counts only when the device supports theming, even if
        /// GetThemeFromDevice is set.
        /// </summary>
        public bool UseDeviceSettings => DeviceSupportsTheming && appSettings.GetThemeFromDevice;

        public ICommand SetThemeCommand
        {
            get => new Command<Theme>((theme) =>
            {
                themesService.SetTheme(theme);
                UpdateCurrentThemeDisplay();
                this.RaisePropertyChanged(() => UseDeviceSettings);
            });
        }

        /// <summary>
        /// The command is disabled on devices without theming support.
        /// </summary>
        public ICommand ChangeDeviceBoundTheming
        {
            get => new Command(() =>
            {
                themesService.UseThemeFromDevice();
                UpdateCurrentThemeDisplay();
                this.RaisePropertyChanged(() => UseDeviceSettings);
            }, () => DeviceSupportsTheming);
        }

        public ThemasViewModel(IAppSettings appSettings, IThemesService themesService)
        {
            this.appSettings = appSettings ?? throw new ArgumentNullException(nameof(appSettings));
            this.themesService = themesService ?? throw new ArgumentNullException(nameof(themesService));
            DeviceSupportsTheming = this.themesService.DeviceSupportsTheming;

            // Distinct drops repeated values that aliased enum names would produce. ToList yields
            // the List that UpdateCurrentThemeDisplay casts to.
            Themas = System.Enum.GetValues(typeof(Theme)).Cast<Theme>().Distinct().Select(item => new ThemaViewModel(item)).ToList();
        }

        public override void Initialize(object parameter)
        {
            base.Initialize(parameter);

            PageTitle = "Thema's";

            UpdateCurrentThemeDisplay();
        }

        /// <summary>
        /// All flags are cleared first so a previous mark never remains; First throws when
        /// ActieveThema matches no entry.
        /// </summary>
        private void UpdateCurrentThemeDisplay()
        {
            (Themas as List<ThemaViewModel>).ForEach(t => t.IsSelected = false);

            if (!UseDeviceSettings)
            {
                Themas.First(t => t.Theme == appSettings.ActieveThema).IsSelected = true;
            }
        }
    }
}
