namespace TORVIRIA.External.Aero.GlassLib {
    using System;
    using System.Globalization;
    using System.Windows;

    /// <summary>
    ///   Represents four integer values for left, right, top and bottom borders.
    /// </summary>
    public struct DwmMargins {
        /// <summary>
        /// The four fields stay in this order because the struct is passed by reference to
        /// DwmExtendFrameIntoClientArea, and their layout must match the native MARGINS order of
        /// left, right, top, bottom.
        /// </summary>
        private int m_iLeftWidth;
        private int m_iRightWidth;
        private int m_iTopHeight;
        private int m_iBottomHeight;

        /// <summary>
        ///   Gets an instance of a DwmMargins structure for the entire client area.
        /// </summary>
        public static DwmMargins EntireWindow {
            // Every border is -1, so IsEntireWindow is true only when all four margins are exactly
            // -1.
            get {
                // Note: This is actually -1 which generates borderless regions across the 
                // entire window (not just the client area)
                return new DwmMargins(-1);
            }
        }

        /// <summary>
        ///   Gets an instance of a DwmMargins structure without any defined margins. 
        /// </summary>
        public static DwmMargins None {
            get {
                // All four margins are zero, which is the default value of the struct.
                return new DwmMargins();
            }
        }

        /// <summary>
        ///   Gets or sets the left margin.
        /// </summary>
        public int LeftWidth {
            get {
                return m_iLeftWidth;
            }
            set {
                m_iLeftWidth = value;
            }
        }

        /// <summary>
        ///   Gets or sets the right margin.
        /// </summary>
        public int RightWidth {
            get {
                return m_iRightWidth;
            }
            set {
                m_iRightWidth = value;
            }
        }

        /// <summary>
        ///   Gets or sets the top margin.
        /// </summary>
        public int TopHeight {
            get {
                return m_iTopHeight;
            }
            set {
                m_iTopHeight = value;
            }
        }

        /// <summary>
        ///   Gets or sets the bottom margin.
        /// </summary>
        public int BottomHeight {
            get {
                return m_iBottomHeight;
            }
            set {
                m_iBottomHeight = value;
            }
        }

        /// <summary>
        ///   Gets or sets a value indiciating whether margins match those of an EntireWindow value.
        /// </summary>
        public bool IsEntireWindow {
            get {
                // Uses the overloaded == operator, which compares all four margins through Equals.
                return this == DwmMargins.EntireWindow;
            }
            // True sets every margin to -1; false turns entire-window margins into None and
            // leaves other margins as they are.
            set {
                if (value == IsEntireWindow) return;
                DwmMargins margins = value ? DwmMargins.EntireWindow : DwmMargins.None;
                LeftWidth = margins.LeftWidth;
                TopHeight = margins.TopHeight;
                RightWidth = margins.RightWidth;
                BottomHeight = margins.BottomHeight;
            }
        }

        /// <summary>
        ///   Initializes an instance of the DwmMargins structure with the specified value for all four borders.
        /// </summary>
        /// <param name="global">
        ///   Global margin to apply to all borders (left, right, top, bottom).
        /// </param>
        public DwmMargins(
            int global) {

            m_iLeftWidth = global;
            m_iRightWidth = global;
            m_iTopHeight = global;
            m_iBottomHeight = global;
        }

        /// <summary>
        ///   Initializes a new instance of the DwmMargins structure with the specified margins.
        /// </summary>
        /// <param name="leftWidth">
        ///   Left margin.
        /// </param>
        /// <param name="rightWidth">
        ///   Right margin.
        /// </param>
        /// <param name="topHeight">
        ///   Top margin.
        /// </param>
        /// <param name="bottomHeight">
        ///   Bottom margin.
        /// </param>
        public DwmMargins(
            int leftWidth,
            int rightWidth,
            int topHeight,
            int bottomHeight) {

            m_iLeftWidth = leftWidth;
            m_iRightWidth = rightWidth;
            m_iTopHeight = topHeight;
            m_iBottomHeight = bottomHeight;
        }

        /// <summary>
        ///   Determines whether two DwmMargins are equal.
        /// </summary>
        /// <param name="obj">
        ///   Object to compare with the current instance.
        /// </param>
        /// <returns>
        ///   True if objects are equal; otherwise, false.
        /// </returns>
        public override bool Equals(object obj) {

            // A boxed value of any other type, including Thickness, is never equal to this struct,
            // even when the numbers match.
            if (obj == null || obj.GetType() != typeof(DwmMargins)) {
                return false;
            }

            DwmMargins margins = (DwmMargins)obj;

            return (
                (margins.TopHeight == this.TopHeight)
                && (margins.LeftWidth == this.LeftWidth)
                && (margins.BottomHeight == this.BottomHeight)
                && (margins.RightWidth == this.RightWidth));
        }

        /// <summary>
        ///   Gets the hash code to use for this object in hash tables.
        /// </summary>
        /// <returns>
        ///   The hash code.
        /// </returns>
        public override int GetHashCode() {

            // Note: Retain use of GetHashCode from Object.
            return base.GetHashCode();
        }

        /// <summary>
        ///   Compares two DwmMargins for equality.
        /// </summary>
        /// <returns>
        ///   True if objects are equal; otherwise, false.
        /// </returns>
        public static bool operator ==(DwmMargins objOne, DwmMargins objTwo) {

            return objOne.Equals(objTwo);
        }

        /// <summary>
        ///   Compares two DwmMargins for inequality.
        /// </summary>
        /// <returns>
        ///   True if objects are not equal; otherwise, false.
        /// </returns>
        public static bool operator !=(DwmMargins objOne, DwmMargins objTwo) {

            return !objOne.Equals(objTwo);
        }

        /// <summary>
        ///   Converts a DwmMargins object to a WPF Thickness object.
        /// </summary>
        /// <returns>
        ///   The Thickness object that was converted.
        /// </returns>
        public static implicit operator Thickness(DwmMargins value) {

            // The arguments are reordered because Thickness takes left, top, right, bottom, while
            // this struct stores left, right, top, bottom.
            return new Thickness(
                value.LeftWidth, 
                value.TopHeight, 
                value.RightWidth, 
                value.BottomHeight);
        }

        /// <summary>
        ///   Converts a WPF Thickness object to a DwmMargins object.
        /// </summary>
        /// <returns>
        ///   The DwmMargins object that was converted.
        /// </returns>
        public static implicit operator DwmMargins(Thickness value) {

            // Each side is truncated toward zero, so a Thickness of 2.9 becomes 2 and -0.5 becomes
            // 0. A NaN or out-of-range side does not produce a meaningful integer.
            return new DwmMargins((int)value.Left, (int)value.Right, (int)value.Top, (int)value.Bottom);
        }

        /// <summary>
        ///   Converts a WPF Thickness object into a DwmMargins object.
        /// </summary>
        /// <param name="value">
        ///   Thickness object to convert.
        /// </param>
        /// <returns>
        ///   DwmMargins object that was converted.
        /// </returns>
        public static DwmMargins FromThickness(Thickness value) {

            return value;
        }

        /// <summary>
        ///   Converts a DwmMargins object to a WPF object.
        /// </summary>
        /// <param name="value">
        ///   DwmMargins object to convert.
        /// </param>
        /// <returns>
        ///   Thickness object that was converted.
        /// </returns>
        public static Thickness ToThickness(DwmMargins value) {

            return value;
        }

        /// <summary>
        ///   Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        ///   A string that represents the current DwmMargins.
        /// </returns>
        public override string ToString() {

            // Uses the invariant culture so the text is the same on every locale. An example
            // result is {Left = 1, Top = 2, Right = 3, Bottom = 4}.
            return "{" + String.Format(CultureInfo.InvariantCulture,
                "Left = {0}, Top = {1}, Right = {2}, Bottom = {3}",
                m_iLeftWidth, m_iTopHeight, m_iRightWidth, m_iBottomHeight) + "}";
        }
    }
}
