/*
 * Renders an AfspraakCell as a native Android row. The row is inflated from the AfspraakCell
 * layout, or a recycled convertView is reused. GetCellCore stores the row in View, and SetupView
 * fills every sub-view from the cell's properties through the Set... helpers. The helpers share
 * the three typefaces loaded once in the constructor and the rounded badge drawables built by
 * GetRoundedBorderWithColor. OnCellPropertyChanged reruns SetupView on colour changes, so it
 * depends on GetCellCore having set View first. Rows whose DisplayState is Vervallen are dimmed to
 * 60% opacity and get a "Vervallen" badge.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Magister.Api.Enum;
using Magister.Api.Model;
using Magister.UI.Controls;
using Magister.UI.Extension;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Xamarin.Forms.Color;
using Console = System.Console;

namespace Magister.Droid.Renderers
{
    public class AfspraakCellRenderer : ViewCellRenderer, INativeElementView
    {
        /// <summary>
        /// Icon font for the bijlage glyph in SetBijlageView. fontawesome is used for lesuurIcon
        /// and the online indicator, and fontArboria for onderwerp and the lesuur text.
        /// </summary>
        readonly Typeface font;
        readonly Typeface fontawesome;
        readonly Typeface fontArboria;
        public AfspraakCellRenderer()
        {
            // Typefaces are read from the app assets once per renderer instance, so every row this
            // instance builds shares them instead of reloading the files.
            var context = Android.App.Application.Context;
            font = Typeface.CreateFromAsset(context.Assets, "ico.ttf");
            fontArboria = Typeface.CreateFromAsset(context.Assets, "Type-O-Tones - Arboria-Bold.otf");
            fontawesome = Typeface.CreateFromAsset(context.Assets, "fa-regular-400.ttf");
        }

        public Xamarin.Forms.Element Element { get; set; }

        /// <summary>
        /// Holds the row most recently bound by GetCellCore, so OnCellPropertyChanged refreshes
        /// that row. It is set to null when setup hits a disposed view.
        /// </summary>
        public Android.Views.View View { get; set; }

        /// <summary>
        /// Android may pass a recycled row in convertView, so SetupView must reset every
        /// visibility, alpha and colour it touches, or values from the previous item would show
        /// through.
        /// </summary>
        protected override Android.Views.View GetCellCore(Cell item, Android.Views.View convertView, ViewGroup parent, Context context)
        {
            var afspraakCell = (AfspraakCell)item;
            View = convertView;
            if (View == null)
            {
                // Precondition: context is an Activity, whose LayoutInflater builds the row from
                // Resource.Layout.AfspraakCell.
                View = (context as Activity).LayoutInflater.Inflate(Resource.Layout.AfspraakCell, null);
            }

            SetupView(afspraakCell);

            return View;
        }

        /// <summary>
        /// Returns the filled View, or null after clearing View if the native row was already
        /// disposed.
        /// </summary>
        private Android.Views.View SetupView(AfspraakCell afspraakCell) 
        {
            try
            {
                SetCellBackground(afspraakCell, View);

                var bijlageView = View.FindViewById<TextView>(Resource.Id.bijlage);
                var lesuurView = View.FindViewById<TextView>(Resource.Id.lesuur);
                var afspraakTijd = View.FindViewById<TextView>(Resource.Id.tijd);
                var onderwerp = View.FindViewById<TextView>(Resource.Id.onderwerp);

                var lesuurIcon = View.FindViewById<TextView>(Resource.Id.lesuurIcon);
                var objectstate = View.FindViewById<TextView>(Resource.Id.objectstate);

                // Both indicators start invisible on every bind. SetObjectStateindicator and
                // SetBijlageView then decide whether they show for this item.
                objectstate.Visibility = ViewStates.Invisible;
                bijlageView.Visibility = ViewStates.Invisible;

                var keuzeView = View.FindViewById<TextView>(Resource.Id.keuze);

                afspraakTijd.Text = afspraakCell.Tijd;
                afspraakTijd.SetTextColor(afspraakCell.MainTextColor.ToAndroid());

                onderwerp.Typeface = fontArboria;
                onderwerp.Text = afspraakCell.Onderwerp;
                onderwerp.SetTextColor(afspraakCell.MainTextColor.ToAndroid());

                var huiswerkType = View.FindViewById<TextView>(Resource.Id.huiswerktype);
                // The huiswerktype view is looked up with a null check. Its text must be set here,
                // before SetHuiswerkView runs, because that helper hides the badge when the text
                // is empty.
                if (huiswerkType != null)
                    huiswerkType.Text = afspraakCell.HWType;
                
                var keuzewerktijdStatusTextView = View.FindViewById<TextView>(Resource.Id.keuze);
                // Helper order matters: the huiswerk badge reads the text set above, and the
                // online view is hidden just below before its helper decides whether to show it.
                SetKeuzewerktijdView(afspraakCell, keuzewerktijdStatusTextView);
                SetLesurenView(afspraakCell, lesuurView, lesuurIcon);
                SetObjectStateindicator(afspraakCell, View);
                TextView textView = View.FindViewById<TextView>(Resource.Id.huiswerktype);
                SetHuiswerkView(afspraakCell, textView);
                TextView bijlage = View.FindViewById<TextView>(Resource.Id.bijlage);
                SetBijlageView(afspraakCell, bijlage);
                // Hidden first so that a recycled row only shows the online icon when
                // SetOnlineDeelnameView finds IsOnlineDeelname true.
                View.FindViewById<TextView>(Resource.Id.onlineafspraak).Visibility = ViewStates.Gone;
                TextView isOnlineDeelname = View.FindViewById<TextView>(Resource.Id.onlineafspraak);
                SetOnlineDeelnameView(afspraakCell, isOnlineDeelname);

                // Vervallen items are dimmed to alpha 0.6. The else branch restores 1 explicitly
                // because a recycled row may still carry the dimmed value.
                if (afspraakCell.DisplayState == DisplayState.Vervallen)
                {
                    onderwerp.Alpha = 0.6f;
                    afspraakTijd.Alpha = 0.6f;
                    lesuurView.Alpha = 0.6f;
                    bijlage.Alpha = 0.6f;
                    keuzeView.Alpha = 0.6f;
                    lesuurIcon.Alpha = 0.6f;
                    isOnlineDeelname.Alpha = 0.6f;
                }
                else
                {
                    onderwerp.Alpha = 1;
                    afspraakTijd.Alpha = 1;
                    lesuurView.Alpha = 1;
                    bijlage.Alpha = 1;
                    keuzeView.Alpha = 1;
                    lesuurIcon.Alpha = 1;
                    isOnlineDeelname.Alpha = 1;
                }
            }
            catch (ObjectDisposedException)
            {
                View = null;
                return null;
            }

            return View;
        }

        /// <summary>
        /// Only property names containing "Color" trigger a full SetupView, e.g. a change to
        /// MainTextColor redraws the row, while a change to Tijd does not.
        /// </summary>
        protected override void OnCellPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnCellPropertyChanged(sender, e);

            var afspraakCell = sender as AfspraakCell;

            if (afspraakCell != null && View != null && e.PropertyName.Contains("Color"))
            {
                SetupView(afspraakCell);
            }
        }

        /// <summary>
        /// Builds a new rounded drawable with a 2-pixel border. The radius is in pixels, so callers
        /// convert from dp with DpToPixels first.
        /// </summary>
        GradientDrawable GetRoundedBorderWithColor(Color background, Color border, float radius)
        {
            var borderBackground = new GradientDrawable();
            borderBackground.SetCornerRadius(radius);
            borderBackground.SetStroke(2, border.ToAndroid());
            borderBackground.SetColor(background.ToAndroid());
            return borderBackground;
        }

        /// <summary>
        /// Converts dp to pixels using the display density, e.g. 4 dp becomes 8 px at density 2.0
        /// and 12 px at density 3.0.
        /// </summary>
        public static float DpToPixels(Context context, float valueInDp)
        {
            var metrics = context.Resources.DisplayMetrics;
            return TypedValue.ApplyDimension(ComplexUnitType.Dip, valueInDp, metrics);
        }

        /// <summary>
        /// The lesuur text and the lesuur icon are mutually exclusive: the text shows when
        /// HasLesuur is true and the icon when it is false.
        /// </summary>
        private void SetLesurenView(AfspraakCell afspraakCell, TextView lesuurVanTextView, TextView lesuurIcon)
        {
            float radius = DpToPixels(lesuurVanTextView.Context, Convert.ToSingle(4));

            if (lesuurVanTextView != null)
            {
                lesuurVanTextView.Typeface = fontArboria;
                // For Huiswerk rows the badge is filled with PrimaryAccent, bordered in
                // LesuurBackgroundColor and given white text. Otherwise fill and border both use
                // LesuurBackgroundColor with LesuurTextColor.
                lesuurVanTextView.SetBackground(GetRoundedBorderWithColor(afspraakCell.DisplayState == DisplayState.Huiswerk ? Colors.PrimaryAccent : afspraakCell.LesuurBackgroundColor, afspraakCell.LesuurBackgroundColor, radius));
                lesuurVanTextView.SetTextColor(afspraakCell.DisplayState == DisplayState.Huiswerk ? Colors.White.ToAndroid() : afspraakCell.LesuurTextColor.ToAndroid());
                lesuurVanTextView.Text = afspraakCell.Lesuur;
                lesuurVanTextView.Visibility = !afspraakCell.HasLesuur ? ViewStates.Gone : ViewStates.Visible;

                // A range replaces the single hour, e.g. Lesuur "3" with LesuurTM "4" shows "3-4".
                if (afspraakCell.HasLesuurTM)
                {
                    lesuurVanTextView.Text = afspraakCell.Lesuur + "-" + afspraakCell.LesuurTM;
                }
            }

            if (lesuurIcon != null)
            {
                lesuurIcon.Typeface = fontawesome;
                lesuurIcon.SetBackground(GetRoundedBorderWithColor(afspraakCell.DisplayState == DisplayState.Huiswerk ? Colors.PrimaryAccent : afspraakCell.LesuurBackgroundColor, afspraakCell.LesuurBackgroundColor, radius));
                lesuurIcon.SetTextColor(afspraakCell.DisplayState == DisplayState.Huiswerk ? Colors.White.ToAndroid() : afspraakCell.LesuurTextColor.ToAndroid());

                // Persoonlijk maps to Icons.Personal, Toets to Icons.Planning, and every other
                // AfspraakType to Icons.CalendarDay.
                lesuurIcon.Text = afspraakCell.AfspraakType == AfspraakType.Persoonlijk ? Icons.Personal : afspraakCell.AfspraakType == AfspraakType.Toets ? Icons.Planning : Icons.CalendarDay;
                lesuurIcon.Visibility = afspraakCell.HasLesuur ? ViewStates.Gone : ViewStates.Visible;
            }
        }

        private void SetHuiswerkView(AfspraakCell afspraakCell, TextView huiswerkType)
        {
            if (huiswerkType != null || afspraakCell.DisplayState == DisplayState.Vervallen)
            {
                // The badge is hidden when HuiswerkState is None or the HWType text set in
                // SetupView is empty. Vervallen then forces it visible.
                huiswerkType.Visibility = afspraakCell.HuiswerkState == HuiswerkState.None || string.IsNullOrEmpty(huiswerkType.Text) ? ViewStates.Invisible : ViewStates.Visible;

                if (afspraakCell.DisplayState == DisplayState.Vervallen)
                {
                    huiswerkType.Visibility = ViewStates.Visible;
                }
                // Badges use a 12 dp corner radius, versus 4 dp for the lesuur views.
                float radius = DpToPixels(huiswerkType.Context, Convert.ToSingle(12));
                huiswerkType.SetTextColor(afspraakCell.MainTextColor.ToAndroid());

                // Done uses the success colours, Planned the default colours, and Toets the
                // primary colours. Any other state leaves the background the view already had.
                switch (afspraakCell.HuiswerkState)
                {
                    case HuiswerkState.Done:
                        huiswerkType.SetBackground(GetRoundedBorderWithColor(afspraakCell.BadgeBackgroundColorSuccess, afspraakCell.BadgeBorderColorSuccess, radius));
                        break;
                    case HuiswerkState.Planned:
                        huiswerkType.SetBackground(GetRoundedBorderWithColor(afspraakCell.BadgeBackgroundColorDefault, afspraakCell.BadgeBorderColorDefault, radius));
                        break;
                    case HuiswerkState.Toets:
                        huiswerkType.SetBackground(GetRoundedBorderWithColor(afspraakCell.BadgeBackgroundColorPrimary, afspraakCell.BadgeBorderColorPrimary, radius));
                        // Toets overrides the MainTextColor set just above with white.
                        huiswerkType.SetTextColor(Colors.White.ToAndroid()); 
                        break;
                }

                // Applied after the switch so the Vervallen text and danger colours win over any
                // HuiswerkState styling.
                if (afspraakCell.DisplayState == DisplayState.Vervallen)
                {
                    huiswerkType.Text = "Vervallen";
                    huiswerkType.SetBackground(GetRoundedBorderWithColor(afspraakCell.BadgeBackgroundColorDanger, afspraakCell.BadgeBorderColorDanger, radius));
                }
            }
        }

        /// <summary>
        /// Hidden when KeuzewerktijdStatus is null or whitespace. The status is matched lowercased,
        /// so "Ingeschreven" gets the success colours, "verplicht" the primary colours, and
        /// anything else, including null, the default colours.
        /// </summary>
        private void SetKeuzewerktijdView(AfspraakCell afspraakCell, TextView keuzewerktijdStatusTextView)
        {
            if (keuzewerktijdStatusTextView != null)
            {
                keuzewerktijdStatusTextView.Visibility = string.IsNullOrWhiteSpace(afspraakCell.KeuzewerktijdStatus) ? ViewStates.Gone : ViewStates.Visible;
                keuzewerktijdStatusTextView.Text = afspraakCell.KeuzewerktijdStatus;
                keuzewerktijdStatusTextView.SetTextColor(afspraakCell.MainTextColor.ToAndroid());

                float radius = DpToPixels(keuzewerktijdStatusTextView.Context, Convert.ToSingle(12));
                switch (afspraakCell.KeuzewerktijdStatus?.ToLower())
                {
                    case "ingeschreven":
                        keuzewerktijdStatusTextView.SetBackground(GetRoundedBorderWithColor(afspraakCell.BadgeBackgroundColorSuccess, afspraakCell.BadgeBorderColorSuccess, radius));
                        break;

                    case "verplicht":
                        keuzewerktijdStatusTextView.SetBackground(GetRoundedBorderWithColor(afspraakCell.BadgeBackgroundColorPrimary, afspraakCell.BadgeBorderColorPrimary, radius));
                        break;

                    default:
                        keuzewerktijdStatusTextView.SetBackground(GetRoundedBorderWithColor(afspraakCell.BadgeBackgroundColorDefault, afspraakCell.BadgeBorderColorDefault, radius));
                        break;
                }
            }
        }

        /// <summary>
        /// Unsaved and Saved share ChangedIndicatorColor and Deleted uses DeletedIndicatorColor.
        /// The strip is invisible only for ObjectState.None.
        /// </summary>
        private void SetObjectStateindicator(AfspraakCell afspraakCell, Android.Views.View view)
        {
            TextView objectstate = view.FindViewById<TextView>(Resource.Id.objectstate);

            if (afspraakCell.ObjectState == ObjectState.Unsaved || afspraakCell.ObjectState == ObjectState.Saved)
            {
                objectstate.SetBackgroundColor(afspraakCell.ChangedIndicatorColor.ToAndroid());
            }

            if (afspraakCell.ObjectState == ObjectState.Deleted)
            {
                objectstate.SetBackgroundColor(afspraakCell.DeletedIndicatorColor.ToAndroid());
            }

            objectstate.Visibility = afspraakCell.ObjectState == ObjectState.None ? ViewStates.Invisible : ViewStates.Visible;
        }

        /// <summary>
        /// Huiswerk rows get CellHighlightedBackgroundColor and all others
        /// CellDefaultBackgroundColor. A disposed view is ignored here and setup carries on.
        /// </summary>
        void SetCellBackground(AfspraakCell afspraakCell, Android.Views.View view)
        {
            try
            {
                if (afspraakCell.DisplayState == DisplayState.Huiswerk)
                {
                    view.SetBackgroundColor(afspraakCell.CellHighlightedBackgroundColor.ToAndroid());
                }
                else
                {
                    view.SetBackgroundColor(afspraakCell.CellDefaultBackgroundColor.ToAndroid());
                }
            }
            catch (ObjectDisposedException)
            {
                
            }

        }

        private void SetBijlageView(AfspraakCell afspraakCell, TextView bijlage)
        {
            if (bijlage != null)
            {
                bijlage.Typeface = font;
                // The icon takes its colour from BijlageIconColor only when there is a bijlage.
                // Otherwise the view is Gone and its colour is left as is.
                bijlage.Visibility = afspraakCell.HasBijlage ? ViewStates.Visible : ViewStates.Gone;

                if (afspraakCell.HasBijlage)
                {
                    bijlage.SetTextColor(afspraakCell.BijlageIconColor.ToAndroid());
                }
            }
        }

        private void SetOnlineDeelnameView(AfspraakCell item, TextView isOnlineDeelname)
        {
            if(isOnlineDeelname != null)
            {
                isOnlineDeelname.Typeface = fontawesome;
                // Shown only when IsOnlineDeelname equals true, and Gone for any other value.
                isOnlineDeelname.Visibility = item.IsOnlineDeelname == true ? ViewStates.Visible : ViewStates.Gone;
            }
        }
    }
}
