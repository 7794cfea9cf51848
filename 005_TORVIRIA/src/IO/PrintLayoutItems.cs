/*
 * Models the items of a print layout and the lengths used to size them. JBPrintLayoutItemBase
 * carries the shared visual settings and an order made of ZIndex and LayoutIndex.
 * JBPrintLayoutItemStackBase holds child items in a sorted set, sets their Parent and LayoutIndex
 * while they belong to it, and refuses items that already have a parent. Text and image items add
 * their content. JBPrintPageLength keeps lengths in metres; JBPrintConverter builds them from
 * other units, and they convert back, including to device dots at a chosen dpi.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using TORVIRIA.Interfaces;

namespace TORVIRIA.IO
{
    public class JBPrintLayoutImageItem : JBPrintLayoutItemBase
    {
        public ImageSource Source { get; set; }

        public System.Windows.Media.Stretch Stretch { get; set; }

        public JBPrintPageLength Width { get; set; }
        public JBPrintPageLength Height { get; set; }
    }

    public class JBPrintLayoutItemBase : IAmDocumentLayoutItem, System.IComparable<IAmDocumentLayoutItem>
    {
        #region IComparable<IAmDocumentLayoutItem> Member

        /// <summary>
        /// Orders by ZIndex first and by LayoutIndex among equal ZIndex values; example: ZIndex 1
        /// with LayoutIndex 5 sorts before ZIndex 2 with LayoutIndex 0.
        /// </summary>
        public int CompareTo(IAmDocumentLayoutItem CompareMe)
        {
            int _cmp = this.ZIndex.CompareTo(CompareMe.ZIndex);
            if (0 == _cmp)
                _cmp = this.LayoutIndex.CompareTo(CompareMe.LayoutIndex);
            return _cmp;
        }

        #endregion IComparable<IAmDocumentLayoutItem> Member

        public IAmDocumentLayoutItem Parent { get; set; }

        public double ZIndex { get; set; }

        public long LayoutIndex { get; set; }

        public System.Windows.Thickness Margin { get; set; }

        public System.Windows.Thickness Padding { get; set; }

        public System.Windows.Thickness BorderThickness { get; set; }

        public System.Windows.Media.Brush Foreground { get; set; }

        public System.Windows.Media.Brush Background { get; set; }

        public System.Windows.Media.Brush BorderBrush { get; set; }

        public JBPrintLayoutItemBase()
        {
            LayoutIndex = 0;
        }
    }

    public class JBPrintLayoutItemStackBase : JBPrintLayoutItemBase
    {
        private SortedSet<IAmDocumentLayoutItem> InternalList = new SortedSet<IAmDocumentLayoutItem>();

        public bool Add(IAmDocumentLayoutItem ItemToAdd)
        {
            // Bereits in einem Parent?
            if (null != ItemToAdd.Parent)
                throw new Exception("Item is already part of a Stack");

            // Parent is set before the insertion and undone below if the set rejects the item, so
            // a refused item is left unparented.
            ItemToAdd.Parent = this;

            // The index follows the highest one in use, so new items sort after existing items
            // that share their ZIndex, also after a Remove.
            ItemToAdd.LayoutIndex = InternalList.Select(Item => Item.LayoutIndex + 1).DefaultIfEmpty(0).Max();

            // Example: with held LayoutIndex values 0 and 3, the new item got 4; in an empty stack
            // it gets 0.
            bool _Result = InternalList.Add(ItemToAdd);

            if (!_Result)
            {
                ItemToAdd.Parent = null;
                ItemToAdd.LayoutIndex = 0;
                throw new Exception("Item was not added successfull");
            }

            return _Result;
        }

        public bool Remove(IAmDocumentLayoutItem ItemToRemove)
        {
            // Removing an item that isn't held throws; a removed item has its Parent and
            // LayoutIndex cleared, so it can be added to a stack again.
            bool _Result = InternalList.Remove(ItemToRemove);
            if (!_Result)
                throw new Exception("Item was not removed successfull");

            ItemToRemove.Parent = null;
            ItemToRemove.LayoutIndex = 0;

            return _Result;
        }

        /// <summary>
        /// Returns the set itself, enumerated in its sorted order.
        /// </summary>
        public IEnumerable<IAmDocumentLayoutItem> Items { get { return InternalList; } }
    }

    public class JBPrintLayoutTextItem : JBPrintLayoutItemBase
    {
        public string Text { get; set; }

        public System.Windows.TextAlignment TextAlignment { get; set; }

        public System.Windows.FontWeight FontWeight { get; set; }

        public System.Windows.Media.FontFamily FontFamily { get; set; }

        public double FontSize { get; set; }
    }

    /// <summary>
    /// Internal representation of a 'size'
    /// </summary>
    public class JBPrintPageLength
    {
        #region "Oldfields"

        /// <summary>
        /// WPF's device-independent units per inch, used when no dpi is given.
        /// </summary>
        internal const double defaultDpi = 96.0;
        /// <summary>
        /// Centimetres-to-inches factor, 1 / 2.54.
        /// </summary>
        internal const double inchFactor = 0.393700787;

        #endregion "Oldfields"

        // store our length in meters

        private double sizeInMetre;
        private double dpi;

        /// <summary>
        /// Stores the length in metres together with the dpi that To_dots uses when none is passed.
        /// </summary>
        public JBPrintPageLength(double _SizeInMetre, double _dpi = defaultDpi)
        {
            this.sizeInMetre = _SizeInMetre;
            this.dpi = _dpi;
        }

        public double To_m()
        {
            return sizeInMetre;
        }

        public double To_cm()
        {
            return sizeInMetre * 100;
        }

        public double To_mm()
        {
            return sizeInMetre * 1000;
        }

        public double To_inch()
        {
            // Example: 0.0254 m is 2.54 cm, which times the factor gives about 1 inch.
            return To_cm() * inchFactor;
        }

        public double To_dots(double? _dpi = null)
        {
            // An explicit dpi overrides the stored one; example: 0.0254 m at the stored 96 dpi
            // gives about 96 dots, at 300 dpi about 300.
            double useDpi = _dpi.HasValue ? _dpi.Value : this.dpi;

            return To_inch() * useDpi;
        }
    }

    public class JBPrintConverter
    {
        public JBPrintPageLength From_m(double value, double _dpi = JBPrintPageLength.defaultDpi)
        {
            return new JBPrintPageLength(value, _dpi);
        }

        public JBPrintPageLength From_cm(double value, double _dpi = JBPrintPageLength.defaultDpi)
        {
            return new JBPrintPageLength(value / 100.0, _dpi);
        }

        public JBPrintPageLength From_mm(double value, double _dpi = JBPrintPageLength.defaultDpi)
        {
            return new JBPrintPageLength(value / 1000.0, _dpi);
        }
        /// <summary>
        /// Scales micrometres to millimetres and lets From_mm finish the conversion; example: 1500
        /// μm → 1.5 mm → 0.0015 m.
        /// </summary>
        public JBPrintPageLength From_μm(double value, double _dpi = JBPrintPageLength.defaultDpi)
        {
            return From_mm(value / 1000.0, _dpi);
        }

        public JBPrintPageLength From_inch(double value, double _dpi = JBPrintPageLength.defaultDpi)
        {
            // Dividing by the cm-to-inch factor turns inches into centimetres; example: 1 inch →
            // about 2.54 cm → 0.0254 m.
            return From_cm(value / JBPrintPageLength.inchFactor, _dpi);
        }

        public JBPrintPageLength From_dots(double value, double _dpi = JBPrintPageLength.defaultDpi)
        {
            // Dots divided by dpi give inches; example: 96 dots at 96 dpi → 1 inch → 0.0254 m, and
            // the same dpi is kept for later To_dots calls.
            return From_inch(value / _dpi, _dpi);
        }
    }
}
