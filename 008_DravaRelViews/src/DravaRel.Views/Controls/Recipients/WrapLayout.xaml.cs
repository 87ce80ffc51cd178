/*
 * A flow layout that places children left to right and starts a new row when the next one would
 * pass the available width, with Spacing between items and between rows. OnMeasure clamps the
 * constraints to any positive size requests and passes them to DoHorizontalMeasure, which
 * estimates the size by counting rows. LayoutChildren re-measures each visible child and positions
 * it: Tag children keep their measured width, while any other child stretches to the end of its
 * row. Changing Spacing forces a new layout pass.
 */
using System;
using System.Linq;
using Xamarin.Forms;

namespace DravaRel.Views.Controls
{
    public class WrapLayout : Layout<View>
    {
        /// <summary>
        /// Spacing defaults to 4 and is used both horizontally and vertically.
        /// </summary>
        public static readonly BindableProperty SpacingProperty =
            BindableProperty.Create("Spacing", typeof(double), typeof(WrapLayout), (double) 4,
            propertyChanged: (bindable, oldvalue, newvalue) => ((WrapLayout)bindable).OnSizeChanged());

        public double Spacing
        {
            get => (double) GetValue(SpacingProperty);
            set => SetValue(SpacingProperty, value);
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            // WidthRequest/HeightRequest can override widthConstraint/heightConstraint
            if (WidthRequest > 0)
            {
                // A positive request narrows the constraint; for example, a 300 constraint with a
                // WidthRequest of 250 measures against 250.
                widthConstraint = Math.Min(widthConstraint, WidthRequest);
            }
            if (HeightRequest > 0)
            {
                heightConstraint = Math.Min(heightConstraint, HeightRequest);
            }

            // WidthRequest/HeightRequest can be -1
            double actualWidth = double.IsPositiveInfinity(widthConstraint) ? double.PositiveInfinity : Math.Max(0, widthConstraint);
            double actualHeight = double.IsPositiveInfinity(heightConstraint) ? double.PositiveInfinity : Math.Max(0, heightConstraint);

            return DoHorizontalMeasure(actualWidth, actualHeight);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            double maxChildHeightInRow = 0;
            var curY = y;
            var curX = x;

            // Hidden children are skipped here, but DoHorizontalMeasure counts every child.
            foreach (View child in Children.Where(c => c.IsVisible))
            {
                var sizeRequest = child.Measure(width, height);

                double childWidth = sizeRequest.Request.Width;
                double childHeight = sizeRequest.Request.Height;

                maxChildHeightInRow = Math.Max(maxChildHeightInRow, childHeight);

                // Example with width 200, Spacing 4 and tags 80 wide: the first two tags go at 0
                // and 84, then 168 + 80 = 248 exceeds 200, so the third tag starts a new row.
                if ((curX + childWidth) > width)
                {
                    // Move to next row
                    curX = x;
                    curY += maxChildHeightInRow + Spacing;
                    maxChildHeightInRow = 0.0;
                }

                // children other than tags take the remaining width of the row
                if (!(child is Controls.Tag))
                {
                    // After a stretched child, curX moves past the row end, so the next child
                    // normally wraps.
                    childWidth = width - curX;
                }

                var region = new Rectangle(curX, curY, childWidth, childHeight);
                LayoutChildIntoBoundingRegion(child, region);

                // This advances by the placed region's width, which for a non-Tag child is the
                // stretched width.
                curX += region.Width + Spacing;
            }
        }

        /// <summary>
        /// Example: constraint 200, Spacing 4, and three children each 80 wide and 24 high. The
        /// widths accumulate to 84 and then 168, and the third child gives 252 &gt; 200, so a
        /// second run starts at 80. The result is a width of max(80, 168) = 168 and a height of 24
        /// × 2 + 2 × 4 = 56.
        /// </summary>
        SizeRequest DoHorizontalMeasure(double widthConstraint, double heightConstraint)
        {
            // Control measurements
            double horizontalSpacing = Spacing;
            double verticalSpacing = Spacing;
            // Runs measurements
            double runHeight = 0;
            double runWidth = 0;
            double actualHorizontalSpacing = horizontalSpacing;
            int internalRunsCount = 1; //Hack to readjust the height in case there's more than a line

            // Measured Sizes
            double measuredRunWidth = 0;

            // Minimum Sizes
            double minimumHeight = 0;
            double minimumWidth = 0;

            foreach (var child in Children)
            {
                if (child is CustomEntry)
                {
                    float i = 0;
                    // Dividing 1 by a float zero gives positive infinity. From this child onward,
                    // every measure uses an unbounded width and the wrap test below can no longer
                    // be true.
                    widthConstraint = 1/i;
                }
                var childDesiredSize = child.Measure(widthConstraint, heightConstraint);

                // runHeight tracks the tallest child across all rows, not per row, and is later
                // multiplied by the row count.
                runHeight = Math.Max(runHeight, childDesiredSize.Request.Height);
                var accumulatedWidth = runWidth + childDesiredSize.Request.Width + actualHorizontalSpacing;
                if (accumulatedWidth > widthConstraint)
                {
                    internalRunsCount += 1;
                    // Each accumulated width includes one Spacing per child, so the widest
                    // finished row carries a trailing spacing.
                    measuredRunWidth = Math.Max(runWidth, measuredRunWidth);

                    runWidth = childDesiredSize.Request.Width;
                }
                else
                {
                    runWidth = accumulatedWidth;
                }

                minimumHeight = Math.Max(minimumHeight, childDesiredSize.Minimum.Height);
                // The minimum size is the largest single child minimum, not a sum.
                minimumWidth = Math.Max(minimumWidth, childDesiredSize.Minimum.Width);
            }

            if (internalRunsCount > 1)
            {
                runWidth = Math.Max(runWidth, measuredRunWidth);
                runHeight *= internalRunsCount;
                // Spacing is added once per row, including the first row.
                runHeight += internalRunsCount * verticalSpacing;
            }

            return new SizeRequest(new Size(runWidth, runHeight), new Size(minimumWidth, minimumHeight));
        }

        void OnSizeChanged()
        {
            // This invalidates the layout so a new Spacing value is applied to the children's
            // positions.
            ForceLayout();
        }
    }
}
