using System.Collections.Generic;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;

namespace TORVIRIA.GUI.WPF.Controls.Print
{
    /// <summary>
    /// Manages a Table with a defined number of columns with variable width.
    /// </summary>
    public partial class TableSplitter
    {
        #region Class Methods
        /// <summary>
        /// Width and height of the area the columns are arranged in; each setter triggers
        /// ForceReCalc.
        /// </summary>
        private double width;
        private double height;
        private List<TableSplitterColumn> columns = new List<TableSplitterColumn>();
        #endregion

        /// <summary>
        /// Arranges Columns with the given width and height.
        /// </summary>
        /// <param name="_width">The width of the TableSplitter.</param>
        /// <param name="_height">The height of the TableSplitter.</param>
        public TableSplitter(double _width = 0, double _height = 0)
        {
            this.width = _width;
            this.height = _height;
        }

        /// <summary>
        /// The list is returned live, so callers add or remove columns directly and no
        /// recalculation runs for that.
        /// </summary>
        public virtual List<TableSplitterColumn> Columns
        {
            get
            {
                return this.columns;
            }
        }

        public virtual double Width
        {
            get
            {
                return width;
            }
            set
            {
                width = value;
                ForceReCalc();
            }
        }

        public virtual double Height
        {
            get
            {
                return height;
            }
            set
            {
                height = value;
                ForceReCalc();
            }
        }

        /// <summary>
        /// A column in the TableSplitter.
        /// </summary>
        public class TableSplitterColumn
        {
            #region Class Methods
            /// <summary>
            /// The GridLength of the column (Width)
            /// </summary>
            public GridLength Width = new GridLength(1, GridUnitType.Auto);

            /// <summary>
            /// The Column caption.
            /// </summary>
            public string Caption = "";

            /// <summary>
            /// The background color of the TableSplitterColumn.
            /// </summary>
            public Brush Background;

            /// <summary>
            /// The foreground color of the TableSplitterColumn.
            /// </summary>
            public Brush Foreground;

            /// <summary>
            /// The FontWeight of the TableSplitterColumn.
            /// </summary>
            public FontWeight FontWeight = FontWeights.Normal;
            #endregion
        }
    }
}
