namespace TORVIRIA.External.Aero.GlassLib.DwmHelpers {

    using System.Windows.Threading;

    using TORVIRIA.External.Aero.GlassLib.Internal;

    /// <summary>
    ///   Represents the ability to enable and disable DWM related attributes.
    /// </summary>
    public sealed class CompositionHelper {

        /// <summary>
        /// This field is only read, so it always supplies false.
        /// </summary>
        private bool m_fDummy;

        private bool m_fMmCssEnabled;

        internal CompositionHelper() {
        }

        /// <summary>
        ///   Gets or sets a value indiciating whether Desktop Window Manager composition is enabled.
        /// </summary>
        /// <remarks>
        ///   Setting the property to false is the equivalent of calling DwmEnableComposition()
        ///   with DWM_EC_DISABLECOMPOSITION and setting it to true is equivalent of calling 
        ///   DwmEnableComposition() with DWM_EC_ENABLECOMPOSITION. 
        /// </remarks>
        public bool Enabled {
            get {
                // Starts from false so the getter reports composition as off when the feature is
                // unavailable.
                bool fEnabled = m_fDummy;

                if (Dwm.IsFeatureAvailable()) {
                    NativeMethods.SUCCEEDED(
                        NativeMethods.DwmIsCompositionEnabled(out fEnabled));
                }

                return fEnabled;
            }
            set {

                if (Dwm.IsFeatureAvailable()) {
                    NativeMethods.SUCCEEDED(
                        NativeMethods.DwmEnableComposition(value));
                }
            }
        }

        /// <summary>
        ///   Gets a value indiciating whether the current process 
        ///   is both aware and capable of supporting Desktop Window Manager API's.
        /// </summary>
        public bool Capable {
            get {
                bool fCapable1 = false;
                bool fCapable2 = false;

                if (Dwm.IsFeatureAvailable()) {
                    NativeMethods.SUCCEEDED(
                        NativeMethods.DwmpIsCompositionCapable(ref fCapable1, ref fCapable2));
                }

                // Only the second capability flag is returned. The first is filled in and then
                // ignored.
                return fCapable2;
            }
        }

        /// <summary>
        ///   Gets or sets a value indiciating whether Multimedia Class Scheduler (MMCSS) thread priority boost 
        ///   is enabled for the calling process. 
        /// </summary>
        public bool MMCSSEnabled {
            get {
                return m_fMmCssEnabled;
            }
            set {

                if (Dwm.IsFeatureAvailable()) {
                    NativeMethods.SUCCEEDED(
                        NativeMethods.DwmEnableMMCSS(value));

                    // The cached flag is only a record of the last value set. It is not read back
                    // from the system, and it starts out false.
                    m_fMmCssEnabled = value;
                }
            }
        }

        /// <summary>
        ///   Stops and restarts Desktop Window Manager (DWM) composition.
        /// </summary>
        public void Restart() {

            if (Dwm.IsFeatureAvailable()) {
                NativeMethods.SUCCEEDED(
                    NativeMethods.DwmpRestartComposition());
            }
        }
    }
}
