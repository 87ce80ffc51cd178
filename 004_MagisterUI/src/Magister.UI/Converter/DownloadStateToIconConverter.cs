/*
 * Maps a DownloadState to an icon from Icons. Ready and Downloaded share the download icon,
 * Downloading shows the next icon and Canceling shows the cancel icon.
 */
using System;
using System.Globalization;
using Magister.Api.Enum;
using Magister.UI.Extension;
using Xamarin.Forms;

namespace Magister.UI.Converter
{
    public class DownloadStateToIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxing requires a DownloadState, so a null value throws here.
            var downloadState = (DownloadState) value;
            switch (downloadState)
            {
                case DownloadState.Downloading:
                    return Icons.Next;
                case DownloadState.Ready:
                    return Icons.Download;
                case DownloadState.Canceling:
                    return Icons.Cancel;
                case DownloadState.Downloaded:
                    return Icons.Download;
                default:
                    // Values not listed above are passed to the content-type mapper as a string.
                    return Icons.ContentTypeToIconMapper((string) value);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
