using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using TORVIRIA;

namespace TORVIRIA.GUI.WPF.Controls.Print
{
    /// <summary>
    /// A InnerPage is a dynamic Grid. It caches elements added via AddElementOnFit
    /// to calculate its own height.
    /// </summary>
    public class InnerPage : Grid
    {
        #region Class Properties

        private FrameworkElement HeadContent;
        private FrameworkElement FootContent;
        private StackPanel MainContent = new StackPanel();

        #endregion

        public InnerPage(double _width, double _height)
        {
            this.Width = _width;
            this.Height = _height;

            //Inner Table for calculatiing the remaining space.
            RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            // The star row takes whatever height the auto-sized head and foot leave over; the main
            // stack panel sits here.
            RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });


            //Add to new Grid
            base.Children.Add(MainContent);
            Grid.SetRow(MainContent, 1);
        }

        //Performs internal recalcuations
        private double GetRemainingHeight()
        {
            // Counts only the elements already stacked in the middle row; the head and foot live
            // in the outer grid and take their height from the page before the middle row.
            this.Measure(new Size(this.Width, this.Height));
            double sum = 0;
            foreach (UIElement d in this.Children)
                sum += d.DesiredSize.Height;
            double room = this.Height - (HeadContent == null ? 0 : HeadContent.DesiredSize.Height) - (FootContent == null ? 0 : FootContent.DesiredSize.Height);

            // Clamped to zero so an overfull page reports no room instead of a negative height.
            if (room - sum < 0)
                return 0;

            return room - sum;
        }

        /// <summary>Adds an element to this InnerPage, if it fits in the available area.</summary>
        /// <param name="ContentItem">The element to add.</param>
        /// <returns>True on success.</returns>
        public bool AddElementOnFit(FrameworkElement ContentItem)
        {
            // The item is stretched to the page width before measuring, so its desired height
            // reflects the wrapping it will have on the page.
            ContentItem.Width = this.Width;
            ContentItem.Measure(new Size(this.Width, double.PositiveInfinity));

            // An item taller than the remaining height is rejected and not added; the caller is
            // expected to start a new page.
            if (ContentItem.DesiredSize.Height > this.GetRemainingHeight())
                return false;

            this.Children.Add(ContentItem);
            return true;
        }

        public virtual FrameworkElement Head
        {
            get { return HeadContent; }
            set
            {
                // The previous head is removed first so that assigning a new one never leaves two
                // elements in row 0.
                if (base.Children.Contains(HeadContent))
                    base.Children.Remove(HeadContent);
                HeadContent = value;
                base.Children.Add(HeadContent);
                Grid.SetRow(HeadContent, 0);
            }
        }

        /// <summary>
        /// Hides Grid.Children: anything added through this property lands in the middle stack
        /// panel, while head and foot go to the outer grid via base.Children.
        /// </summary>
        public virtual UIElementCollection Children
        {
            get
            {
                return MainContent.Children;
            }
        }

        public virtual FrameworkElement Foot
        {
            get { return FootContent; }
            set
            {
                // The previous foot is removed first so that row 2 only ever holds one element.
                if (base.Children.Contains(FootContent))
                    base.Children.Remove(FootContent);
                FootContent = value;
                base.Children.Add(FootContent);
                Grid.SetRow(FootContent, 2);
            }
        }

    }

}
