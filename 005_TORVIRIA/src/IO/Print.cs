using System;
using System.Printing;

namespace TORVIRIA.IO
{
    public class Print
    {
        static private JBPrintQueueList printQueues;
        /// <summary>
        /// Created on first access. Update() runs on every read, not only on creation.
        /// </summary>
        static public JBPrintQueueList Queues
        {
            get
            {
                if (printQueues == null)
                {
                    printQueues = new JBPrintQueueList();
                }
                printQueues.Update();
                return printQueues;
            }
        }

        static private JBPrintConverter printConverter;
        /// <summary>
        /// Created once on first access and shared after that.
        /// </summary>
        static public JBPrintConverter Converter
        {
            get
            {
                if (printConverter == null)
                {
                    printConverter = new JBPrintConverter();
                }
                return printConverter;
            }
        }

        /// <summary>
        /// Page height and width come from the named media size, converted by Converter. The media
        /// defaults to ISO A4.
        /// </summary>
        static public System.Windows.Documents.FixedPage GetFixedPage(PageMediaSizeName Media = PageMediaSizeName.ISOA4)
        {
            var Size = new PageMediaSize(Media);
            return new System.Windows.Documents.FixedPage
            {
                Height = Converter.From_μm(Size.Height.Value).To_dots(),
                Width = Converter.From_μm(Size.Width.Value).To_dots()

            };
        }
    }
}
