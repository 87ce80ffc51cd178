/*
 * Declares the event delegates and the contract for a page indicator tied to an AndroidX
 * ViewPager. As an IOnPageChangeListener itself, an indicator receives the pager's scroll and
 * selection callbacks; the contract adds binding to a pager, optionally at a start position, a
 * further listener and refreshing.
 */
using AndroidX.ViewPager.Widget;
namespace Magister.Droid.Renderers.ViewPagerIndicator
{
    public delegate void PageScrolledEventHandler(object sender, PageScrolledEventArgs args);

    public delegate void PageSelectedEventHandler(object sender, PageSelectedEventArgs args);

    public delegate void PageScrollStateChangedEventHandler(object sender, PageScrollStateChangedEventArgs args);

    public delegate void TabReselectedEventHandler(object sender, TabReselectedEventArgs args);

    public interface IPageIndicator : ViewPager.IOnPageChangeListener
    {
        void SetViewPager(ViewPager view);

        void SetViewPager(ViewPager view, int initialPosition);

        int CurrentItem { get; set; }

        void SetOnPageChangeListener(ViewPager.IOnPageChangeListener listener);

        void NotifyDataSetChanged();
    }
}
