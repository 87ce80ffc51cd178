/*
 * Event argument types carrying a page position, scroll offsets in fractional and pixel form, or a
 * scroll state for a view pager indicator.
 */
using System;

namespace Magister.Droid.Renderers.ViewPagerIndicator
{
    public class PageScrolledEventArgs : EventArgs
    {
        public int Position { get; set; }

        public float PositionOffset { get; set; }

        public int PositionOffsetPixels { get; set; }
    }

    public class PageSelectedEventArgs : EventArgs
    {
        public int Position { get; set; }
    }

    public class PageScrollStateChangedEventArgs : EventArgs
    {
        public int State { get; set; }
    }

    public class TabReselectedEventArgs : EventArgs
    {
        public int Position { get; set; }
    }
}
