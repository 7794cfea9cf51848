/*
 * Prints WPF content through the local default print queue, which is looked up on each call and
 * not stored. PrintMultiple gathers ready-made pages into one fixed document and sends it in one
 * write. GetPagedDoc cuts a tall element into page-high strips shown through visual brushes, and
 * PerformTransform shrinks each page horizontally to leave side margins.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Printing;

namespace TORVIRIA.GUI.WPF
{
    public class Print
    {
        static private PrintQueue GetPrintQueue()
        {
            LocalPrintServer ps = new LocalPrintServer();

            return ps.DefaultPrintQueue;
        }

        /// <summary>
        /// All pages go to the default queue as one document, since a writer takes one Write call.
        /// </summary>
        static public void PrintMultiple(List<PageContent> docsToPrint)
        {
            XpsDocumentWriter pq = PrintQueue.CreateXpsDocumentWriter(GetPrintQueue());
            FixedDocument fd = new FixedDocument();
            foreach(PageContent pc in docsToPrint)
            {
                fd.Pages.Add(pc);
            }
            pq.Write(fd);
        }
        static private FixedDocument GetPagedDoc(UIElement element, PrintQueue pq, double width, double height)
        {
            PrintCapabilities capabilities = pq.GetPrintCapabilities();
            // Each strip is the caller's width by the printable height of the imageable area, so
            // that height, not the height argument, sets how much content fits on one page.
            Size actualSize = new Size(width, capabilities.PageImageableArea.ExtentHeight);

            FixedDocument fd = new FixedDocument();
            element.Measure(new Size(width, height));
            element.Arrange(new Rect(new Point(0,0), element.DesiredSize));

            Size pageSize = new Size(width, height);
            // y advances by one strip height until it reaches the laid-out height; for example a
            // height of 2000 with a printable height of 1000 gives strips at y=0 and y=1000, so
            // two pages.
            for (double y = 0; y < pageSize.Height; )
            {
                // The absolute viewbox moves down by y on each pass while Stretch.None keeps
                // natural scale, so each page shows the next strip of the same element.
                VisualBrush vb = new VisualBrush(element) {
                    Opacity = 1d,
                    Stretch = Stretch.None,
                    AlignmentX = AlignmentX.Left,
                    AlignmentY = AlignmentY.Top,
                    ViewboxUnits = BrushMappingMode.Absolute,
                    TileMode  = TileMode.None,
                    Viewbox = new Rect(0, y, actualSize.Width, actualSize.Height)
                };
                
                PageContent pc = new PageContent();
                FixedPage fp = new FixedPage();
                pc.Child = fp;
                fd.Pages.Add(pc);

                fp.Width = pq.UserPrintTicket.PageMediaSize.Width.Value;
                fp.Height = pq.UserPrintTicket.PageMediaSize.Height.Value;

                Canvas cv = new Canvas()
                {
                    Width = actualSize.Width,
                    Height = actualSize.Height,
                    Background = vb,
                    Opacity = 1d
                };
                FixedPage.SetLeft(cv, capabilities.PageImageableArea.OriginWidth);
                FixedPage.SetTop(cv, capabilities.PageImageableArea.OriginHeight);
                fp.Children.Add(cv);

                PerformTransform(ref fp, pq);
                y += actualSize.Height;

            }
            return fd;
        }

        private static void PerformTransform(ref FixedPage fp, PrintQueue pq)
        {
            const double HorizontalMarginInDPoints = 28.799999999999997;
            const double VerticalMarginsInDPoints = 0;
            var PrintTicket = pq.UserPrintTicket;
            // With 28.8 units per side on an 816-unit-wide page, x = 1 - 57.6/816 ≈ 0.929; y stays
            // 1. Scaling is about the top-left corner, so content shrinks toward the left edge.
            double x = 1 - (2 * HorizontalMarginInDPoints / PrintTicket.PageMediaSize.Width.Value);
            double y = 1 - (2 * VerticalMarginsInDPoints / PrintTicket.PageMediaSize.Height.Value);

            fp.RenderTransform = new MatrixTransform(x, 0, 0, y, 0, 0);
        }
    }
}
