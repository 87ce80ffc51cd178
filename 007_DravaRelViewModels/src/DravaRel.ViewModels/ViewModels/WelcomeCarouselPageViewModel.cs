/*
 * Holds the data for one welcome carousel page, with an optional link that the command opens
 * through the platform launcher.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using static DravaRel.ViewModels.Commands;

namespace DravaRel.ViewModels
{
    public class WelcomeCarouselPageViewModel
    {
        public WelcomeCarouselPageViewModel(string title, string text, string image, Color color, string linkText = "", Uri linkUri = null)
        {
            Title = title;
            Text = text;
            Image = image;
            Color = color;
            LinkText = linkText;
            LinkUri = linkUri;
        }

        public string Title { get; private set; }
        public string Text { get; private set; }
        public string Image { get; private set; }
        public Color Color { get; private set; }

        public string LinkText { get; private set; }
        public ICommand LinkClickedCommand => GetLogCommand(OnLinkClicked, null, nameof(LinkClickedCommand));
        public Uri LinkUri { get; private set; }

        private Task OnLinkClicked()
        {
            // Every page gets the command, but clicking does nothing when LinkUri is null, which
            // is the constructor's default.
            if (LinkUri != null)
            {
                return Launcher.OpenAsync(LinkUri);
            }
            return Task.CompletedTask;
        }
    }
}
