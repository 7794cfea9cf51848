/*
 * Models DIN A paper sizes and offers them as a table for data binding. Each DINPage works out its
 * width and height in metres from the series and index, keeps them as PageLengthSI values that
 * convert to other units and to 96-per-inch dots, and uses the dots to size a FixedPage inside a
 * new PageContent. GetDINPapers walks every PaperRow value with indices 0 to 6 and stores each
 * DINPage beside its caption and the matching System.Printing media size name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;
using System.Data;
using TORVIRIA;
using System.Windows.Controls;
using System.Printing;

namespace TORVIRIA.GUI.WPF.Controls.Print
{
    public class Page
    {

        //For DataBinding
        public static DataTable GetDINPapers()
        {
            // With A as the only declared value, the loop below yields seven rows, A0 to A6.
            string[] types = Enum.GetNames(typeof(PaperRow));

            DataTable DT = new DataTable("DIN Papers");
            DT.Columns.Add("Caption", typeof(string));
            DT.Columns.Add("Object", typeof(object));
            DT.Columns.Add("PageMediaSizeName", typeof(object));

            // Caption is the primary key, so two pages with the same caption would make Rows.Add
            // throw a ConstraintException.
            List<DataColumn> PK = new List<DataColumn>();
            PK.Add(DT.Columns["Caption"]);
            DT.PrimaryKey = PK.ToArray();

            foreach (string s in types)
            {
                
                PaperRow DS = (PaperRow)Enum.Parse(typeof(PaperRow), s);
                for (int i = 0; i <= 6; i++)
                {
                    DINPage sPage = new DINPage(DS, i);
                    // The media size is looked up by name, "ISO" plus the caption (for example
                    // "ISOA4"), ignoring case. A caption with no such enum member makes Enum.Parse
                    // throw.
                    PageMediaSizeName pmsn = (PageMediaSizeName)Enum.Parse(typeof(PageMediaSizeName), "ISO" + sPage.ToString(), true);
                    DT.Rows.Add(new object[] { sPage.ToString(), sPage, pmsn  });
                }
            }

            return DT;
        }

        /// <summary>
        /// DIN PaperRow Size Enumerator (DIN 476-1)
        /// </summary>
        public enum PaperRow
        {
            A
        }

        public class DINPage
        {
            private PaperRow type;
            private int index;
            private PageLengthSI width;
            private PageLengthSI height;

            public DINPage ToLandscape()
            {
                return new DINPage(type, index, true);
            }


            /// <summary>
            /// Converts centimetres to dots at 96 per inch, so 1 cm is about 37.8 dots.
            /// PageLengthSI.dots uses the same factor.
            /// </summary>
            private double cmTodots(double cm)
            {
                return cm * 96 * 0.393700787;
            }
            /// <summary>
            /// Margins are in centimetres. The FixedPage takes the full page size, and its only
            /// child is a top-left Grid inset by the margins; callers reach that Grid through the
            /// FixedPage in page.Child.
            /// </summary>
            public PageContent NewPage(double MarginLeft, double MarginRight, double MarginBottom, double MarginTop)
            {
                PageContent page = new PageContent();
                //This is for changing printer-margins
                FixedPage fixedPage = new FixedPage();
                fixedPage.Height = this.Height.dots;
                fixedPage.Width = this.Width.dots;
                fixedPage.Measure(this.Size);

                fixedPage.UpdateLayout();

                //This is the remaining Page area
                Grid c = new Grid();
                c.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                c.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;

                // Page width minus the left and right margins, clamped at 0. For A4 portrait,
                // about 794.5 dots, with 2 cm on each side: 794.5 − 151.2 ≈ 643.3 dots. No height
                // is set here.
                c.Width = (width.dots - cmTodots(MarginLeft + MarginRight) < 0 ? 0 : width.dots - cmTodots(MarginLeft + MarginRight));
                c.Margin = new System.Windows.Thickness(cmTodots(MarginLeft), cmTodots(MarginTop), cmTodots(MarginRight), cmTodots(MarginBottom));

                fixedPage.Children.Add(c);

                //Add untouched page
                page.Child = fixedPage;
                return page;
            }

            public virtual System.Windows.Size Size
            {
                get
                {
                    return new System.Windows.Size(this.Width.dots, this.Height.dots);
                }
            }


            /// <summary>
            /// Each side is 2^(−index/2 ± 1/4) metres, so the sides differ by a factor of √2 and
            /// their product is 2^(−index) m². For A4 portrait the width is 2^(−2.25) ≈ 0.2102 m
            /// and the height is 2^(−1.75) ≈ 0.2973 m.
            /// </summary>
            public DINPage(PaperRow _Type, int _Index, bool isLandscape = false)
            {
                this.type = _Type;
                this.index = _Index;

                double LowerLength = 0;
                double HigherLength = 0;

                if (_Type == PaperRow.A)
                {
                    LowerLength = 1.0 / 4.0;
                    HigherLength = -1.0 / 4.0;
                }

                // Landscape swaps the two exponents, so the longer side becomes the width.
                if (isLandscape)
                {
                    this.height = new PageLengthSI(Math.Pow(2, -(double)_Index / 2 + HigherLength));
                    this.width = new PageLengthSI(Math.Pow(2, -(double)_Index / 2 + LowerLength));
                }
                else
                {
                    this.width = new PageLengthSI(Math.Pow(2, -(double)_Index / 2 + HigherLength));
                    this.height = new PageLengthSI(Math.Pow(2, -(double)_Index / 2 + LowerLength));
                }
            }

            /// <summary>
            /// Holds a single length in metres and computes every other unit on each read. dots
            /// goes through cm and inch: 0.2102 m gives 21.02 cm, 8.276 in and about 794.5 dots.
            /// </summary>
            public class PageLengthSI
            {
                private double sizeInMetre;

                public PageLengthSI(double _SizeInMetre)
                {
                    this.sizeInMetre = _SizeInMetre;
                }

                public virtual double m
                {
                    get
                    {
                        return this.sizeInMetre;
                    }
                }
                public virtual double dm
                {
                    get
                    {
                        return this.sizeInMetre * 10;
                    }
                }
                public virtual double cm
                {
                    get
                    {
                        return this.sizeInMetre * 100;
                    }
                }
                public virtual double mm
                {
                    get
                    {
                        return this.sizeInMetre * 1000;
                    }
                }
                public virtual double inch
                {
                    get
                    {
                        return this.cm * 0.393700787;
                    }
                }
                public virtual double dots
                {
                    get
                    {
                        return this.inch * 96;
                    }
                }
            }

            public virtual PageLengthSI Width
            {
                get
                {
                    return width;
                }
            }

            public virtual PageLengthSI Height
            {
                get
                {
                    return height;
                }
            }

            /// <summary>
            /// Caption is the series name plus the index, e.g. "A4". This method hides
            /// object.ToString rather than overriding it, so it runs only when called through a
            /// DINPage reference.
            /// </summary>
            public string ToString()
            {
                return Enum.GetName(typeof(PaperRow), this.type) + this.index.ToString();
            }
        }
    }

}
