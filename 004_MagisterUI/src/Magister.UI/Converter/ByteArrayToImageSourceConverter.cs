/*
 * Turns a byte array into an ImageSource that is read from memory. Any value that is not a byte[],
 * null included, falls back to the NoPhotoIcon.png file image.
 */
using System;
using System.Globalization;
using System.IO;
using Xamarin.Forms;

namespace Magister.UI.Converter
{
    public class ByteArrayToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var photoStream = value as byte[];

            if (photoStream == null) return ImageSource.FromFile("NoPhotoIcon.png");

            // The factory wraps the same array in a new MemoryStream on each call, so the image
            // source can ask for a stream more than once.
            return ImageSource.FromStream(() => { return new MemoryStream(photoStream); });
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }



}
