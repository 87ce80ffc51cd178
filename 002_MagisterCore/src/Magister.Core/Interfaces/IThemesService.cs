/*
 * Theme control: a device-support flag, setup calls, and choosing either the device theme or an
 * explicit one.
 */
using Magister.Api.Enum;

namespace Magister.Core.Interfaces
{
	public interface IThemesService
	{
		bool DeviceSupportsTheming { get; }
		void Init();
		void SetupThemeChangedAction();
		void UseThemeFromDevice();
		void SetTheme(Theme theme);
	}
}
