namespace TORVIRIA.External.Aero.GlassLib.DwmHelpers {
    using System;

    using TORVIRIA.External.Aero.GlassLib.Internal;

    /// <summary>
    ///   Represents the attributes needed to obtain and apply window attributes.
    /// </summary>
    internal class WindowAttributes {

        /// <summary>
        ///   Returns the value of a window attribute.
        /// </summary>
        /// <param name="hwnd">
        ///   The window to receive the attribute value.
        /// </param>
        /// <param name="wa">
        ///   The window attribute.
        /// </param>
        /// <returns>
        ///   The current value of the window attribute.
        /// </returns>
        public static IntPtr GetValue(
            IntPtr hwnd,
            WindowAttribute wa) {

            // Returns zero when the feature is unavailable, which cannot be told apart from an
            // attribute whose value is zero.
            if (!Dwm.IsFeatureAvailable()) {
                return IntPtr.Zero;
            }

            IntPtr pvAttribute = IntPtr.Zero;

            // Only four bytes are requested, so only attributes that fit in a 32-bit value can be
            // read correctly here. On 64-bit, the upper half of the IntPtr stays zero.
            NativeMethods.SUCCEEDED(
                NativeMethods.DwmGetWindowAttribute(
                    hwnd, wa, out pvAttribute, sizeof(Int32)));

            return pvAttribute;
        }

        /// <summary>
        ///   Sets the value of a window attribute.
        /// </summary>
        /// <param name="hwnd">
        ///   The window to receive the attribute value.
        /// </param>
        /// <param name="wa">
        ///   The window attribute.
        /// </param>
        /// <param name="value">
        ///   The value of the window attribute.
        /// </param>
        public static void SetValue(
            IntPtr hwnd,
            WindowAttribute wa,
            IntPtr value) {

            if (!Dwm.IsFeatureAvailable()) {
                return;
            }

            // Passes four bytes from the start of the pointer-sized value. On little-endian
            // Windows, these are the low 32 bits of value.
            NativeMethods.SUCCEEDED(
                NativeMethods.DwmSetWindowAttribute(
                        hwnd, wa, ref value, sizeof(Int32)));
        }
    }
}
