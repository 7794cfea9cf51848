/*
 * Holds fixed GlassLib error messages as constants; the private constructor prevents instances, so
 * they are read through the type name.
 */
namespace TORVIRIA.External.Aero.GlassLib.Internal {
    /// <summary>
    ///   Represents a set of constants.
    /// </summary>
    internal class DwmConst {
        public const string ColorizationIsReadOnly = "The value of this GlassLib.DwmColorization instance is read-only.";
        /// <summary>
        /// Matches the message DwmThumbnail.Opacity builds inline for values outside 0.0 to 1.0.
        /// </summary>
        public const string InvalidOpacity = "The selected value does not fall within the expected range (0.0 to 1.0).";

        public const string FeatureUnavailable = "The selected operation is not available on the current operating system.";

        private DwmConst() {
        }
    }
}
