/*
 * Immutable settings for one snackbar message. Without arguments it uses the info icon, the
 * primary default color and a three-second duration.
 */
using System;
using DravaRel.ViewModels.Extensions;
using Xamarin.Forms;

namespace DravaRel.ViewModels.Services
{
    public class SnackbarData
    {
        public SnackbarData(string text, string icon = null, Color? color = null, TimeSpan? duration = null,
            Action<Action> onTap = null)
        {
            Text = text;
            Icon = icon ?? Icons.Info;
            Color = color ?? Colors.PrimaryDefault;
            Duration = duration ?? TimeSpan.FromSeconds(3);
            // When a tap handler is given, OnTap calls it with a callback that sets IsAfgehandeld
            // to true. When no handler is given, OnTap stays null.
            OnTap = onTap == null ? (Action) null : () => onTap(() => IsAfgehandeld = true);
        }

        public string Text { get; }
        public string Icon { get; }
        public Color Color { get; }
        public TimeSpan Duration { get; }
        public Action OnTap { get; }
        public bool IsAfgehandeld { get; private set; }
    }
}
