/*
 * Extends the Xamarin.Forms carousel page with a page-change event that outside code raises by
 * hand, plus bindable settings for a pager indicator. The event carries an int page value and has
 * one raising point, TriggerPageChanged. Each setting is a BindableProperty with a matching CLR
 * wrapper, so XAML bindings and styles can set it and it raises property-change notifications.
 * Nothing in this class reads the pager settings back or keeps them in step with the carousel's
 * own current page.
 */
using Xamarin.Forms;

namespace Magister.UI.Controls
{
    public class PaginationCarouselPage : CarouselPage
    {
        /// <summary>
        /// The int argument is whatever value the caller passes to TriggerPageChanged; the class
        /// never raises this event by itself.
        /// </summary>
        public event System.EventHandler<int> PageChanged;

        /// <summary>
        /// With no subscribers the null-conditional call does nothing, so calling this before
        /// anything subscribes is harmless.
        /// </summary>
        public void TriggerPageChanged(int p)
        {
                PageChanged?.Invoke(this, p);
        }

        /// <summary>
        /// The pager starts visible, because the default value is true.
        /// </summary>
        public static readonly BindableProperty IsPagerVisibleProperty =
            BindableProperty.Create("IsPagerVisible", typeof(bool), typeof(PaginationCarouselPage), true);

        public bool IsPagerVisible
        {
            get { return (bool)GetValue(IsPagerVisibleProperty); }
            set { SetValue(IsPagerVisibleProperty, value); }
        }

        public static readonly BindableProperty PagerItemColorProperty =
            BindableProperty.Create("PagerItemColor", typeof(Color), typeof(PaginationCarouselPage), Color.Default);
        public Color PagerItemColor
        {
            get { return (Color)GetValue(PagerItemColorProperty); }
            set { SetValue(PagerItemColorProperty, value); }
        }

        /// <summary>
        /// Only code in this assembly can use the CLR setter, but the public
        /// PagerMinimumWidthProperty field still lets any caller use SetValue directly.
        /// </summary>
        public static readonly BindableProperty PagerMinimumWidthProperty =
            BindableProperty.Create("PagerMinimumWidth", typeof(double), typeof(PaginationCarouselPage), (double)0);
        public double PagerMinimumWidth
        {
            get { return (double)GetValue(PagerMinimumWidthProperty); }
            internal set { SetValue(PagerMinimumWidthProperty, value); }
        }

        /// <summary>
        /// Thickness takes left, top, right, bottom, so the default gives 30 units of padding at
        /// the bottom only.
        /// </summary>
        public static readonly BindableProperty PagerPaddingProperty =
            BindableProperty.Create("PagerPadding", typeof(Thickness), typeof(PaginationCarouselPage), new Thickness(0, 0, 0, 30));
        public Thickness PagerPadding
        {
            get { return (Thickness)GetValue(PagerPaddingProperty); }
            set { SetValue(PagerPaddingProperty, value); }
        }

        /// <summary>
        /// TextAlignment is used here as a placement value; the defaults centre the pager
        /// horizontally and put it at the end vertically.
        /// </summary>
        public static readonly BindableProperty PagerXAlignProperty =
            BindableProperty.Create("PagerXAlign", typeof(TextAlignment), typeof(PaginationCarouselPage), TextAlignment.Center);
        public TextAlignment PagerXAlign
        {
            get { return (TextAlignment)GetValue(PagerXAlignProperty); }
            set { SetValue(PagerXAlignProperty, value); }
        }

        public static readonly BindableProperty PagerYAlignProperty =
            BindableProperty.Create("PagerYAlign", typeof(TextAlignment), typeof(PaginationCarouselPage), TextAlignment.End);
        public TextAlignment PagerYAlign
        {
            get { return (TextAlignment)GetValue(PagerYAlignProperty); }
            set { SetValue(PagerYAlignProperty, value); }
        }

        public static readonly BindableProperty SelectedPagerItemColorProperty =
            BindableProperty.Create("SelectedPagerItemColor", typeof(Color), typeof(PaginationCarouselPage), Color.Default);
        public Color SelectedPagerItemColor
        {
            get { return (Color)GetValue(SelectedPagerItemColorProperty); }
            set { SetValue(SelectedPagerItemColorProperty, value); }
        }

        /// <summary>
        /// PageCount and SelectedIndex both default to 0, and nothing here checks that
        /// SelectedIndex stays between 0 and PageCount - 1.
        /// </summary>
        public static readonly BindableProperty PageCountProperty =
            BindableProperty.Create("PageCount", typeof(int), typeof(PaginationCarouselPage), 0);
        public int PageCount
        {
            get { return (int)GetValue(PageCountProperty); }
            set { SetValue(PageCountProperty, value); }
        }

        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create("SelectedIndex", typeof(int), typeof(PaginationCarouselPage), 0);
        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        /// <summary>
        /// A plain flag that defaults to false; this class never sets or reads it.
        /// </summary>
        public static readonly BindableProperty CurrentPageSetByUserProperty =
            BindableProperty.Create("CurrentPageSetByUser", typeof(bool), typeof(PaginationCarouselPage), false);

        public bool CurrentPageSetByUser
        {
            get { return (bool)GetValue(CurrentPageSetByUserProperty); }
            set { SetValue(CurrentPageSetByUserProperty, value); }
        }
    }
}
