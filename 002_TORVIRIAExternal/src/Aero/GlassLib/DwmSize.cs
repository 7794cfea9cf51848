namespace TORVIRIA.External.Aero.GlassLib {
    using System;
    using System.Globalization;
    using System.Windows;

    /// <summary>
    ///   Represents a two-dimensional size.
    /// </summary>
    public struct DwmSize {
        /// <summary>
        /// Width comes before Height to match the native SIZE layout that
        /// DwmQueryThumbnailSourceSize writes into.
        /// </summary>
        private int m_iWidth;
        private int m_iHeight;

        /// <summary>
        ///   Gets or sets the value of the width of this size.
        /// </summary>
        public int Width {
            get {
                return m_iWidth;
            }
            set {
                m_iWidth = value;
            }
        }

        /// <summary>
        ///   Gets or sets the value of the height of this size.
        /// </summary>
        public int Height {
            get {
                return m_iHeight;
            }
            set {
                m_iHeight = value;
            }
        }

        /// <summary>
        ///   Determines whether two DwmSize are equal.
        /// </summary>
        /// <param name="obj">
        ///   Object to compare with the current instance.
        /// </param>
        /// <returns>
        ///   True if objects are equal; otherwise, false.
        /// </returns>
        public override bool Equals(object obj) {

            if ((obj == null) || (obj.GetType() != typeof(DwmSize))) {
                return false;
            }

            DwmSize objTwo = (DwmSize)obj;

            return ((objTwo.Width == this.Width) && (objTwo.Height == this.Height));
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
        ///   Compares two DwmSize for equality.
        /// </summary>
        /// <returns>
        ///   True if objects are equal; otherwise, false.
        /// </returns>
        public static bool operator ==(DwmSize objOne, DwmSize objTwo) {

            return objOne.Equals(objTwo);
        }

        /// <summary>
        ///   Compares two DwmSize for inequality.
        /// </summary>
        /// <returns>
        ///   True if objects are not equal; otherwise, false.
        /// </returns>
        public static bool operator !=(DwmSize objOne, DwmSize objTwo) {

            return (objOne.Equals(objTwo) == false);
        }

        /// <summary>
        ///   Converts a DwmSize object to a WPF Size object.
        /// </summary>
        /// <param name="value">
        ///   DwmSize object to convert.
        /// </param>
        /// <returns>
        ///   WPF Size object that was converted.
        /// </returns>
        public static implicit operator Size(DwmSize value) {

            // A negative width or height makes the WPF Size setters throw ArgumentException.
            return new Size() { Width = value.m_iWidth, Height = value.m_iHeight };
        }

        /// <summary>
        ///   Converts a WPF Size object into a DwmSize object.
        /// </summary>
        /// <param name="value">
        ///   WPF Size object to convert.
        /// </param>
        /// <returns>
        ///   DwmSize object that was converted.
        /// </returns>
        public static implicit operator DwmSize(Size value) {

            // Each value is truncated toward zero. Size.Empty has infinite dimensions, so it does
            // not give a meaningful integer.
            return new DwmSize() { m_iWidth = (int)value.Width, m_iHeight = (int)value.Height };
        }

        /// <summary>
        ///   Converts a WPF Size object into a DwmSize object.
        /// </summary>
        /// <param name="value">
        ///   WPF Size object to convert.
        /// </param>
        /// <returns>
        ///   DwmSize object that was converted.
        /// </returns>
        public static DwmSize FromWpfSize(Size value) {

            return value;
        }

        /// <summary>
        ///   Converts a DwmSize object into a WPF Size object.
        /// </summary>
        /// <param name="value">
        ///   DwmSize object to convert.
        /// </param>
        /// <returns>
        ///   WPF Size object that was converted.
        /// </returns>
        public static Size ToWpfSize(DwmSize value) {

            return value;
        }

        /// <summary>
        ///   Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        ///   A string that represents the current DwmSize.
        /// </returns>
        public override string ToString() {

            // The doubled braces print literal braces, for example {Width = 3, Height = 4}.
            return String.Format(CultureInfo.InvariantCulture, "{{Width = {0}, Height = {1}}}",
                this.m_iWidth, this.m_iHeight);
        }
    }
}
