/*
 * Opens a link in a browser, given either a Uri or a string, with a Xamarin.Essentials launch
 * mode.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Magister.Core.Interfaces
{
	public interface IBrowser
	{
		Task OpenAsync(Uri uri, BrowserLaunchMode browserLaunchMode);

		Task OpenAsync(string url, BrowserLaunchMode browserLaunchMode);
	}
}
