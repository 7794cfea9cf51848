using System;
using System.Linq;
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
        /// Page height and width in dots come from the DIN paper of the named media size (ISO A0
        /// to A6), as in the print dialog's paper list. The media defaults to ISO A4.
        /// </summary>
        static public System.Windows.Documents.FixedPage GetFixedPage(PageMediaSizeName Media = PageMediaSizeName.ISOA4)
        {
            var Size = (Modules.Printing.Internal.Page.DINPage)Modules.Printing.Internal.Page.GetDINPapers().Select().First(Row => Media.Equals(Row["PageMediaSizeName"]))["Object"];
            return new System.Windows.Documents.FixedPage
            {
                Height = Size.Height.dots,
                Width = Size.Width.dots

            };
        }
    }
}
