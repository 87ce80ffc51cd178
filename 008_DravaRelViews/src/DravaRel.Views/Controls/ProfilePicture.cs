/*
 * Shows a profile photo clipped to a circle with a colored border on a cached image view. Bound
 * bytes become the image source, and a bundled placeholder is used when the bytes are null. Border
 * changes update the shared circle transformation and reload the image.
 */
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using DravaRel.ViewModels.Extensions;
using System.Collections.Generic;
using System.IO;
using Xamarin.Forms;

namespace DravaRel.Views.Controls
{
    public class ProfilePicture : CachedImage
    {
        /// <summary>
        /// One transformation instance is kept so border changes can update it in place instead of
        /// rebuilding the list.
        /// </summary>
        private readonly CircleTransformation circleTransformation;

        public ProfilePicture()
        {
            // Failed loads, such as unreadable bytes, also show the placeholder.
            ErrorPlaceholder = NoPhotoIcon;
            // At this point BorderColor and BorderSize still hold their defaults, white and 16.
            circleTransformation = new CircleTransformation()
            {
                BorderHexColor = BorderColor.ToHexString(true),
                BorderSize = BorderSize
            };

            Transformations = new List<FFImageLoading.Work.ITransformation>()
            {
                circleTransformation
            };

            Source = NoPhotoIcon;
        }

        public byte[] Image
        {
            get { return (byte[])GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public double BorderSize
        {
            get => (double)GetValue(BorderSizeProperty);
            set
            {
                SetValue(BorderSizeProperty, value);
                circleTransformation.BorderSize = value;
            }
        }

        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(ProfilePicture), Colors.White, BindingMode.TwoWay, propertyChanged: (bindable, _, v) => (bindable as ProfilePicture).OnBorderPropertyChanged());

        public static readonly BindableProperty BorderSizeProperty =
            BindableProperty.Create(nameof(BorderSize), typeof(double), typeof(ProfilePicture), 16.0, BindingMode.TwoWay, propertyChanged: (bindable, _, v) => (bindable as ProfilePicture).OnBorderPropertyChanged());

        public static readonly BindableProperty ImageProperty =
            BindableProperty.Create(nameof(Image), typeof(byte[]), typeof(ProfilePicture), null, BindingMode.TwoWay, propertyChanged: ImagePropertyChanged);

        private static void ImagePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ProfilePicture c = (ProfilePicture)bindable;

            byte[] imageBytes = (byte[])newValue;

            // The factory opens a new stream over the same bytes on each call, so a reload reads
            // the image from the start again.
            c.Source = imageBytes != null ? ImageSource.FromStream(() => new MemoryStream(imageBytes)) : NoPhotoIcon;
        }

        /// <summary>
        /// Bindings set values through SetValue directly, so this callback, not the property
        /// setters, keeps the transformation in step.
        /// </summary>
        private void OnBorderPropertyChanged()
        {
            circleTransformation.BorderHexColor = BorderColor.ToHexString(true);
            circleTransformation.BorderSize = BorderSize;
            // Changing the transformation alone does not redraw, and the reload applies it to the
            // current source again.
            ReloadImage();
        }

        /// <summary>
        /// Static, so all instances share one placeholder source, and it is initialized before any
        /// constructor uses it.
        /// </summary>
        private static readonly ImageSource NoPhotoIcon = ImageSource.FromResource("NoPhotoIcon.png");
    }
}
