namespace TORVIRIA.External.Aero.GlassLib {
    using System;
    using System.Globalization;
    using System.Windows;

    /// <summary>
    ///   Represents a rectangle.
    /// </summary>
    public struct DwmRect {
        /// <summary>
        /// The layout matches the native RECT order of left, top, right, bottom, because
        /// GetWindowRect and GetClientRect fill this struct directly.
        /// </summary>
        private int m_iLeft;
        private int m_iTop;
        private int m_iRight;
        private int m_iBottom;

        /// <summary>
        ///   Gets or sets the x-coordinate of the left side of the rectangle.
        /// </summary>
        public int Left {
            get {
                return m_iLeft;
            }
            set {
                m_iLeft = value;
            }
        }

        /// <summary>
        ///   Gets or sets the y-coordinate of the top side of the rectangle.
        /// </summary>
        public int Top {
            get {
                return m_iTop;
            }
            set {
                m_iTop = value;
            }
        }

        /// <summary>
        ///   Gets or sets the x-coordinate of the right side of the rectangle.
        /// </summary>
        public int Right {
            get {
                return m_iRight;
            }
            set {
                m_iRight = value;
            }
        }

        /// <summary>
        ///   Gets or sets the y-coordinate of the bottom side of the rectangle.
        /// </summary>
        public int Bottom {
            get {
                return m_iBottom;
            }
            set {
                m_iBottom = value;
            }
        }

        /// <summary>
        ///   Gets or sets the x-coordinate of the upper-left corner of the rectangle.
        /// </summary>
        public int X {
            get {
                return m_iLeft;
            }
            set {
                // Moving X keeps the width the same. For example, with Left 10 and Right 30,
                // setting X to 15 gives a delta of 5, so Left becomes 15 and Right becomes 35.
                int delta = value - m_iLeft;
                m_iLeft = value;
                m_iRight += delta;
            }
        }

        /// <summary>
        ///   Gets or sets the y-coordinate of the upper-left corner of the rectangle.
        /// </summary>
        public int Y {
            get {
                return m_iTop;
            }
            set {
                // Moving Y keeps the height the same, in the same way X does for the width.
                int delta = value - m_iTop;
                m_iTop = value;
                m_iBottom += delta;
            }
        }

        /// <summary>
        ///   Gets or sets the width of the rectangle.
        /// </summary>
        public int Width {
            get {
                return m_iRight - m_iLeft;
            }
            set {
                // Width is stored as an absolute Right edge, so set X before Width. Setting X
                // later moves the rectangle but keeps its width.
                m_iRight = m_iLeft + value;
            }
        }

        /// <summary>
        ///   Gets or sets the height of the rectangle.
        /// </summary>
        public int Height {
            get {
                return m_iBottom - m_iTop;
            }
            set {
                m_iBottom = m_iTop + value;
            }
        }

        /// <summary>
        ///   Determines whether the specified point is inside the defined rectangle.
        /// </summary>
        /// <param name="x">
        ///   The x-coordinate of the specified point.
        /// </param>
        /// <param name="y">
        ///   The y-coordinate of the specified point.
        /// </param>
        /// <returns>
        ///   This method returns true if the point represented 
        ///   by the x and y coordinates is contained within the 
        ///   defined rectangle; otherwise false.
        /// </returns>
        public bool Contains(
            int x,
            int y) {

            // The left and top edges are inclusive and the right and bottom edges are exclusive.
            // For example, Left 0 with Width 10 contains x from 0 to 9. A rectangle with zero or
            // negative width contains no points.
            return ((this.Left <= x) && (x < this.Left + this.Width) &&
                    (this.Top <= y) && (y < this.Top + this.Height));
        }

        /// <summary>
        ///   Determines whether two DwmRect are equal.
        /// </summary>
        /// <param name="obj">
        ///   The object to compare with the current object.
        /// </param>
        /// <returns>
        ///   True if objects are equal; otherwise, false.
        /// </returns>
        public override bool Equals(object obj) {

            if ((obj == null) || (obj.GetType() != typeof(DwmRect))) {
                return false;
            }

            DwmRect rect = (DwmRect)obj;

            return ((rect.Top == this.Top) && (rect.Left == this.Left) &&
                         (rect.Bottom == this.Bottom) && (rect.Right == this.Right));
        }

        /// <summary>
        ///   Gets the hash code for an object.
        /// </summary>
        /// <returns>
        ///   The hash code.
        /// </returns>
        public override int GetHashCode() {

            // Note: Retain use of GetHashCode from Object.
            return base.GetHashCode();
        }

        /// <summary>
        ///   Compares two DwmRect for equality.
        /// </summary>
        /// <returns>
        ///   True if objects are equal; otherwise, false.
        /// </returns>
        public static bool operator ==(DwmRect objOne, DwmRect objTwo) {

            return objOne.Equals(objTwo);
        }

        /// <summary>
        ///   Compares two DwmRect for inequality.
        /// </summary>
        /// <returns>
        ///   True if objects are not equal; otherwise, false.
        /// </returns>
        public static bool operator !=(DwmRect objOne, DwmRect objTwo) {

            return !objOne.Equals(objTwo);
        }

        /// <summary>
        ///   Converts a DwmRect object to a WPF Rect object.
        /// </summary>
        /// <returns>
        ///   The Rect object that was converted.
        /// </returns>
        public static implicit operator Rect(DwmRect value) {

            // A negative Width or Height here makes the WPF Rect constructor throw
            // ArgumentException.
            return new Rect((double)value.X, (double)value.Y, (double)value.Width, (double)value.Height);
        }

        /// <summary>
        ///   Converts a WPF Rect object to a DwmRect object.
        /// </summary>
        /// <returns>
        ///   The DwmRect object that was converted.
        /// </returns>
        public static implicit operator DwmRect(Rect value) {

            // X and Y are set before Width and Height, so Right and Bottom end up absolute. Each
            // value is truncated toward zero, so a width of 10.7 becomes 10.
            return new DwmRect() { X = (int)value.X, Y = (int)value.Y, Width = (int)value.Width, Height = (int)value.Height };
        }

        /// <summary>
        ///   Converts a WPF Rect object into a DwmRect object.
        /// </summary>
        /// <param name="value">
        ///   Rect object to convert.
        /// </param>
        /// <returns>
        ///   DwmRect object that was converted.
        /// </returns>
        public static DwmRect FromRectangle(Rect value) {

            return value;
        }

        /// <summary>
        ///   Converts a DwmRect object to a WPF object.
        /// </summary>
        /// <param name="value">
        ///   DwmRect object to convert.
        /// </param>
        /// <returns>
        ///   Rect object that was converted.
        /// </returns>
        public static Rect ToRectangle(DwmRect value) {

            return value;
        }

        /// <summary>
        ///   Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        ///   A string that represents the current DwmRect.
        /// </returns>
        public override string ToString() {

            return "{" + String.Format(CultureInfo.InvariantCulture,
                "X = {0}, Y = {1}, Width = {2}, Height = {3}",
                m_iLeft, m_iTop, this.Width, this.Height) + "}";
        }
    }
}
