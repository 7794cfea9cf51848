using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Printing;
using System.Linq;
using System.Data;

namespace TORVIRIA.Modules.Printing.Internal
{
    public class Page
    {

        /// <summary>
        /// Gibt eine Datatable mit den DINPapierformaten A(X) zurück, die X-ten 
        /// Ungeraden Wurzeln und zwar 0 bis 6 der System.Math.Pow(0,5,Index) sind.
        /// </summary>
        public static DataTable GetDINPapers()
        {
            #region " Find Possible TableNames & Possible indexes from PaperRow & Data.DINPage"
            string[] PossTableNames = System.Enum.GetNames(typeof(PaperRow));
            #endregion

            #region " Create DataTables"
            DataTable DinTable = new DataTable("DIN Papers");

            DinTable.Columns.Add("Caption", typeof(string));
            DinTable.Columns.Add("Object", typeof(object));
            DinTable.Columns.Add("PageMediaSizeName", typeof(object));

            List<DataColumn> Columns = new List<DataColumn>();

            Columns.Add(DinTable.Columns["Caption"]);

            // Caption is the primary key, so two paper entries with the same name would make
            // Rows.Add throw.
            DinTable.PrimaryKey = Columns.ToArray();
            #endregion

            foreach (string Name in PossTableNames)
            {
                #region " New DataRow From DINPage "
                PaperRow P = (PaperRow)Enum.Parse(typeof(PaperRow), Name);
                const int MaxIndex = 6;
                for (int PageIndex = 0; PageIndex <= MaxIndex; PageIndex++)
                {
                    DINPage D = new DINPage(P, PageIndex, false);
                    // Relies on PageMediaSizeName having a member named "ISO" plus the caption,
                    // e.g. ISOA4; a name with no such member makes Enum.Parse throw.
                    PageMediaSizeName PMSN = (PageMediaSizeName)Enum.Parse(typeof(PageMediaSizeName), "ISO" + D.ToString(), true);
                    DinTable.Rows.Add(new object[] { D.ToString(), D,PMSN });
                }
                #endregion
            }

            return DinTable;
        }
       
        #region " Declarations"

        /// <summary>
        /// The different paper rows or paper types like A, B, C...
        /// </summary>
        public enum PaperRow : int
        {
            A = 0,
        }

        /// <summary>
        /// Especially for DIN Papers, but it could be used for other Types.
        /// </summary>
        public class DINPage
        {
            PaperRow type;
            int index;

            #region " Sizes "
            PageLengthSI width;
            PageLengthSI height;
            #endregion

            public DINPage ToLandscape()
            {
                return new DINPage(this.type,this.index,true);
            }
            #region " Cm To Dots "
            private double cmTodots(double cm)
            {
                // 96 device-independent pixels per inch times 0.3937 inches per cm, so 1 cm is
                // about 37.8 dots.
                return cm * 96.00 * 0.393700787;
            }
            #endregion
            #region " NewPage "
            /// <summary>
            /// Returns a new page content from the current document with the given margins(in cm)
            /// </summary>
            /// <param name="MarginLeft"></param>
            /// <param name="MarginRight"></param>
            /// <param name="MarginBottom"></param>
            /// <param name="MarginTop"></param>
            public System.Windows.Documents.PageContent NewPage(double MarginLeft, double MarginRight, double MarginBottom, double MarginTop)
            {

                System.Windows.Documents.PageContent result = new System.Windows.Documents.PageContent();
                System.Windows.Documents.FixedPage fixPage = new System.Windows.Documents.FixedPage();
                fixPage.Height = Height.dots;
                fixPage.Width = Width.dots;
                fixPage.Measure(Size);
                fixPage.UpdateLayout();

                Grid grid = new Grid();
                grid.VerticalAlignment = VerticalAlignment.Top;
                grid.HorizontalAlignment = HorizontalAlignment.Left;
                // Uses the field width, so a virtual Width override does not affect the grid width
                // while it does affect the page size above.
                grid.Width = (width.dots - cmTodots(MarginLeft + MarginRight)) < 0 ? 0 : width.dots - cmTodots(MarginLeft + MarginRight);
                grid.Margin = new Thickness(cmTodots(MarginLeft),cmTodots(MarginTop),cmTodots(MarginRight),cmTodots(MarginBottom));
                fixPage.Children.Add(grid);

                result.Child = fixPage;
                return result;
            }
            #endregion

            public virtual System.Windows.Size Size
            {
                get
                {
                    return new System.Windows.Size(this.Width.dots, this.Height.dots);
                }
            }


            /// <summary>
            /// Constructor of new DINPage. Pass DIN type and the Index, where Index must be 0..6.
            /// 0 is the Input for A0 and so on. The Result will be the given a size (in metres) from the calculation of
            /// Math.Pow(2, -(index / 2.0) +/- 0.25);
            /// </summary>
            /// <param name="_Type">A</param>
            /// <param name="_Index">0 to 6</param>
            /// <param name="isLandscape"></param>
            public DINPage(PaperRow _Type, int _Index, bool isLandscape = false)
            {
                type = _Type;
                index = _Index;

                double  dshiftX=0;
                double  dshiftU=0;
                if (_Type == PaperRow.A)
                {
                    dshiftX = 0.25;
                    dshiftU = -1 * dshiftX;
                }

                // Landscape only swaps which of the two lengths becomes the width; the values stay
                // the same.
                if (isLandscape)
                {
                    height = new PageLengthSI(Math.Pow(2, (-(_Index / 2.0))+dshiftU));
                    width = new PageLengthSI(Math.Pow(2, (-(_Index / 2.0))+dshiftX));
                }
                else
                {
                    width = new PageLengthSI(Math.Pow(2, (-(_Index / 2.0))+dshiftU));
                    height = new PageLengthSI(Math.Pow(2, (-(_Index / 2.0))+dshiftX));
                }
            }

            #region " Properties Width And Height "
            /// <summary>
            /// Width of the sheet.
            /// </summary>
            public virtual PageLengthSI Width
            {
                get
                {
                    return width;
                }
            }

            /// <summary>
            /// Height of the sheet.
            /// </summary>
            public virtual PageLengthSI Height
            {
                get
                {
                    return height;
                }
            }
            #endregion

            /// <summary>
            /// Produces for example "A4"; the ISO media lookup and the DIN table key depend on this
            /// exact format.
            /// </summary>
            public string ToString()
            {
                return Enum.GetName(typeof(PaperRow), type) + index.ToString();
            }

            /// <summary>
            /// SI - Length measurement
            /// </summary>
            public class PageLengthSI
            {
                private double sizeInMetre;

                public PageLengthSI(double _SizeInMetre)
                {
                    sizeInMetre = _SizeInMetre;
                }

                ///<summary>SI  Meter</summary>
                public virtual double m
                {
                    get
                    {
                        return sizeInMetre;
                    }
                }

                ///<summary>SI /10  Meter</summary>
                public virtual double dm
                {
                    get
                    {
                        return sizeInMetre * 10;
                    }
                }

                ///<summary>SI /100   Meter</summary>
                public virtual double cm
                {
                    get
                    {
                        return sizeInMetre * 100;
                    }
                }

                ///<summary>SI /1000   Meter</summary>
                public virtual double mm
                {
                    get
                    {
                        return sizeInMetre * 1000;
                    }
                }

                public virtual double inch
                {
                    get
                    {
                        double inControl = 0;
                        inControl = this.cm * 0.393700787;

                        return inControl;
                    }
                }

                /// <summary>
                /// Dots in .NET Der Länge bezieht sich auf die in .NET definierte Strecke des Geräteunabhängigkeitspixels , die ein logischer Zoll ist. Dadurch kann eine logische (oder verlängerte) Einheit einfacher mit einer physischen Einheit umgerechnet werden , mit der die meisten Benutzer vertraut sind.
                /// (Linked to Windows-Hilfe)
                /// </summary>
                public virtual double dots
                {
                    get
                    {
                        // WPF units are 1/96 inch; an A4 width of 0.21 m is 8.27 in, which is
                        // about 793.7 dots.
                        return inch * 96;
                    }
                }
            }

        }/// END CLASS DinPage
      #endregion

    }

}
