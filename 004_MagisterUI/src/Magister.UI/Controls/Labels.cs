/*
 * Label and Entry subclasses that give XAML separate types to target, with extra bindable
 * properties or a changed default. No drawing is done in this file: the line count, curved colours
 * and corner radius are only stored as bindable values.
 */
using Xamarin.Forms;

namespace Magister.UI.Controls
{
    public class HtmlLabel : Label
    {
        /// <summary>
        /// Defaults to 0. This class stores the value but does not read it.
        /// </summary>
        public static readonly BindableProperty NrOfLinesProperty =
            BindableProperty.Create(nameof(NrOfLines), typeof(int), typeof(HtmlLabel), 0);

        public int NrOfLines
        {
            get => (int) GetValue(NrOfLinesProperty);
            set => SetValue(NrOfLinesProperty, value);
        }
    }

    public class MultiLineLabel : Label
    {
        public MultiLineLabel()
        {
            // Word wrap is only a starting value; XAML or a style can still override it.
            LineBreakMode = LineBreakMode.WordWrap;
        }
    }

    public class RoundedBorderLabel : Label
    {
        public static readonly BindableProperty CurvedBackgroundColorProperty =
            BindableProperty.Create(nameof(CurvedBackgroundColor), typeof(Color), typeof(RoundedBorderLabel), Color.Default);

        public static readonly BindableProperty CurvedBorderColorProperty =
            BindableProperty.Create(nameof(CurvedBorderColor), typeof(Color), typeof(RoundedBorderLabel), Color.Default);

        /// <summary>
        /// The corner radius defaults to 12.0 device-independent units.
        /// </summary>
        public static readonly BindableProperty CurvedCornerRadiusProperty =
            BindableProperty.Create(nameof(CurvedCornerRadius), typeof(double), typeof(RoundedBorderLabel), 12.0);

        public Color CurvedBackgroundColor
        {
            get => (Color) GetValue(CurvedBackgroundColorProperty);
            set => SetValue(CurvedBackgroundColorProperty, value);
        }

        public Color CurvedBorderColor
        {
            get => (Color) GetValue(CurvedBorderColorProperty);
            set => SetValue(CurvedBorderColorProperty, value);
        }

        public double CurvedCornerRadius
        {
            get => (double) GetValue(CurvedCornerRadiusProperty);
            set => SetValue(CurvedCornerRadiusProperty, value);
        }
    }

    /// <summary>
    /// Adds nothing to Entry; it exists only to give a separate type that styles or a renderer can
    /// target.
    /// </summary>
    public class SquareEntry : Entry
    {
    }
}
