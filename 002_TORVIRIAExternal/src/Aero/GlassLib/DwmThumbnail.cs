namespace TORVIRIA.External.Aero.GlassLib {

    using System;
    using System.Windows.Media;

    using System.Windows;

    using TORVIRIA.External.Aero.GlassLib;
    using TORVIRIA.External.Aero.GlassLib.DwmHelpers;
    using TORVIRIA.External.Aero.GlassLib.Internal;

    /// <summary>
    ///   Represents a DwmThumbnail object used to access and control the 
    ///   properties of a Desktop Window Manager (DWM) instanced thumbnail.
    /// </summary>
    public class DwmThumbnail : FrameworkElement, IDisposable {
        private Visual m_wndSrc;
        private Visual m_wndDest;

        private IntPtr m_hwndSrc = IntPtr.Zero;
        private IntPtr m_hwndDest = IntPtr.Zero;
        /// <summary>
        /// A zero value here means no thumbnail is registered. Register only acts while this is
        /// zero.
        /// </summary>
        private IntPtr m_hThumb = IntPtr.Zero;

        private DwmRect m_rcSrc;
        private DwmRect m_rcDest;

        private bool m_fClientAreaOnly;
        /// <summary>
        /// The defaults of visible and full opacity are kept until a property is set while the
        /// handle is valid.
        /// </summary>
        private bool m_fVisible = true;
        private bool m_fDisposed;

        private double m_flOpacity = 1.0;

        /// <summary>
        ///   Initializes a new instance of the DwmThumbnail object.
        /// </summary>
        public DwmThumbnail(
            IntPtr sourceWindow) {

            m_hwndSrc = sourceWindow;

            // Layout changes push the element's on-screen position, opacity and visibility to the
            // thumbnail.
            LayoutUpdated +=
                new EventHandler(OnLayoutUpdated);
        }

        /// <summary>
        ///   Initializes a new instance of the DwmThumbnail object.
        /// </summary>
        public DwmThumbnail(
            IntPtr sourceWindow,
            IntPtr targetWindow)
            : this(sourceWindow) {

            m_hwndDest = targetWindow;

            Register(targetWindow);
        }

        /// <summary>
        ///   Registers and initializes the live thumbnail within the window.
        /// </summary>
        public void Register(
            IntPtr targetWindow) {

            if (!Dwm.IsFeatureAvailable()) {
                return;
            }

            // A second call while a thumbnail already exists does nothing, including when a
            // different target window is passed.
            if (m_hThumb == IntPtr.Zero) {

                m_hwndDest = targetWindow;

                // Hook up DWM composition change events. If events are non-existent, nothing happens.
                Dwm.Events[m_hwndDest].CompositionChanged -=
                    OnCompositionChanged;
                Dwm.Events[m_hwndDest].CompositionChanged +=
                    OnCompositionChanged;

                // If the call fails and the exception is not thrown, the handle stays zero and the
                // property setters below do nothing.
                NativeMethods.SUCCEEDED(NativeMethods.DwmRegisterThumbnail(
                    m_hwndDest, m_hwndSrc, out m_hThumb));

                DwmRect rcSrc = new DwmRect();

                // SourceSize queries the system twice here. Both calls return the full source
                // window size.
                rcSrc.Width = this.SourceSize.Width;
                rcSrc.Height = this.SourceSize.Height;

                SourceRectangle = rcSrc;

                // If the source width is zero, the ratio becomes infinite or NaN and the size of
                // the target rectangle is meaningless.
                double flHeightRatio = (double)rcSrc.Height / (double)rcSrc.Width;
                DwmRect rcDest = new DwmRect();

                // Fits the source into a 100-unit box while keeping its aspect ratio. For example,
                // an 800 by 600 source gives a ratio of 0.75 and a target of 100 by 75.
                if (flHeightRatio < 1.0) {
                    rcDest.Width = 100;
                    rcDest.Height = (int)(rcDest.Width * flHeightRatio);
                }
                else {
                    rcDest.Height = 100;
                    // A portrait source of 600 by 800 gives a ratio of about 1.33 and a target of
                    // 75 by 100.
                    rcDest.Width = (int)(rcDest.Height / flHeightRatio);
                }

                TargetRectangle = rcDest;
            }
        }

        /// <summary>
        ///   Unregisters a live thumbnail.
        /// </summary>
        public void Unregister() {

            if (!Dwm.IsFeatureAvailable()) {
                return;
            }

            // HasValidHandle is false while composition is off, so the system handle is not
            // released in that state.
            if (this.HasValidHandle) {
                NativeMethods.DwmUnregisterThumbnail(m_hThumb);
            }

            Dwm.Events[m_hwndDest].CompositionChanged -=
                OnCompositionChanged;

            // Clearing the target window means a later composition change will not register the
            // thumbnail again.
            m_hThumb = IntPtr.Zero;
            m_hwndDest = IntPtr.Zero;
        }

        /// <summary>
        ///   Occurs when the Dwm.CompositionChanged event occurs.
        /// </summary>
        private void OnCompositionChanged(
            object sender,
            DwmEventArgs e) {

            // Composition (Aero) enabled. Register thumbnail.
            if (e.CompositionEnabled) {

                if (m_hwndDest != IntPtr.Zero) {
                    Register(m_hwndDest);
                }
            }
            // Aero disabled. Empty thumbnail handle.
            else {
                // The handle is only cleared, not released, so the next Register call creates a
                // new thumbnail. The source and target rectangles revert to 100-unit defaults
                // until the next layout pass.
                m_hThumb = IntPtr.Zero;
            }
        }

        /// <summary>
        ///   Gets a value indiciating whether this DwmThumbnail object has a valid handle and may be used.
        /// </summary>
        public bool HasValidHandle {
            get {
                // Queries the system on every call, so the properties below each make one extra
                // system call.
                return (Dwm.Composition.Enabled && m_hThumb != IntPtr.Zero);
            }
        }

        /// <summary>
        ///   Gets a handle to the source window.
        /// </summary>
        public IntPtr SourceHWnd {
            get {
                return m_hwndSrc;
            }
        }

        /// <summary>
        ///   Gets a handle to the target window.
        /// </summary>
        public IntPtr TargetHWnd {
            get {
                return m_hwndDest;
            }
        }

        /// <summary>
        ///   Gets the unique ID that represents this DWM thumbnail.
        /// </summary>
        public IntPtr ID {
            get {
                return m_hThumb;
            }
        }

        /// <summary>
        ///   Gets or sets the rectangle defining the portion of the source window that shall be displayed.
        /// </summary>
        public DwmRect SourceRectangle {
            get {
                return m_rcSrc;
            }
            // Ignored when there is no valid handle. In that case the getter keeps returning the
            // previous value.
            set {

                if (!Dwm.IsFeatureAvailable()) {
                    return;
                }

                if (this.HasValidHandle) {

                    ThumbnailProperties tnProperties = new ThumbnailProperties();

                    tnProperties.dwFlags = ThumbnailPropertiesFlags.SourceRectangle;
                    tnProperties.rcSource = value;

                    NativeMethods.SUCCEEDED(
                        NativeMethods.DwmUpdateThumbnailProperties(m_hThumb, ref tnProperties));

                    // Stored only after the system call. A failure that throws leaves the old
                    // value in place.
                    m_rcSrc = value;
                }
            }
        }

        /// <summary>
        ///   Gets or sets the rectangle within the target window in which the thumbnail is displayed.
        /// </summary>
        public DwmRect TargetRectangle {
            get {
                return m_rcDest;
            }
            set {

                if (!Dwm.IsFeatureAvailable()) {
                    return;
                }

                if (this.HasValidHandle) {

                    ThumbnailProperties tnProperties = new ThumbnailProperties();

                    tnProperties.dwFlags = ThumbnailPropertiesFlags.DestinationRectangle;
                    tnProperties.rcDestination = value;

                    NativeMethods.SUCCEEDED(
                        NativeMethods.DwmUpdateThumbnailProperties(m_hThumb, ref tnProperties));

                    m_rcDest = value;
                }
            }
        }

        /// <summary>
        ///   Gets or sets a value indiciating whether only client area should be displayed.
        /// </summary>
        public bool ClientAreaOnly {
            get {
                return m_fClientAreaOnly;
            }
            set {

                if (!Dwm.IsFeatureAvailable()) {
                    return;
                }

                if (this.HasValidHandle) {

                    ThumbnailProperties tnProperties = new ThumbnailProperties();

                    tnProperties.dwFlags = ThumbnailPropertiesFlags.SourceClientAreaOnly;
                    tnProperties.fSourceClientAreaOnly = value;

                    NativeMethods.SUCCEEDED(
                        NativeMethods.DwmUpdateThumbnailProperties(m_hThumb, ref tnProperties));

                    m_fClientAreaOnly = value;
                }
            }
        }

        /// <summary>
        ///   Gets or sets a value indiciating whether the DwmThumbnail is visible.
        /// </summary>
        public bool Visible {
            get {
                return m_fVisible;
            }
            set {

                if (!Dwm.IsFeatureAvailable()) {
                    return;
                }

                if (this.HasValidHandle) {

                    ThumbnailProperties tnProperties = new ThumbnailProperties();

                    tnProperties.dwFlags = ThumbnailPropertiesFlags.Visible;
                    tnProperties.fVisible = value;

                    NativeMethods.SUCCEEDED(
                        NativeMethods.DwmUpdateThumbnailProperties(m_hThumb, ref tnProperties));

                    m_fVisible = value;
                }
            }
        }

        /// <summary>
        ///   Gets or sets the opacity applied to the DwmThumbnail.
        /// </summary>
        public double Opacity {
            get {
                return m_flOpacity;
            }
            set {

                if (!Dwm.IsFeatureAvailable()) {
                    return;
                }

                if (this.HasValidHandle) {

                    // The check runs only while the handle is valid. Without a valid handle, an
                    // out-of-range value is silently ignored.
                    if ((value < 0f) || (value > 1f)) {
                        throw new DwmException(
                            new ArgumentException("The selected value does not fall within the expected range (0.0 to 1.0)."));
                    }

                    ThumbnailProperties tnProperties = new ThumbnailProperties();

                    tnProperties.dwFlags = ThumbnailPropertiesFlags.Opacity;
                    // Scales 0.0 to 1.0 onto a byte and truncates. For example, 0.5 becomes 127,
                    // not 128.
                    tnProperties.opacity = (byte)(value * 255f);

                    NativeMethods.SUCCEEDED(
                        NativeMethods.DwmUpdateThumbnailProperties(m_hThumb, ref tnProperties));

                    m_flOpacity = value;
                }
            }
        }

        /// <summary>
        ///   Gets the size of the source window.
        /// </summary>
        public DwmSize SourceSize {
            get {

                DwmSize size = new DwmSize();

                // Returns 0 by 0 when there is no valid handle. This is what makes the aspect
                // ratio in Register undefined.
                if (Dwm.IsFeatureAvailable() && this.HasValidHandle) {

                    NativeMethods.SUCCEEDED(
                        NativeMethods.DwmQueryThumbnailSourceSize(
                        m_hThumb, out size));
                }

                return size;
            }
        }

        /// <summary>
        ///   Initializes a new instance of the DwmThumbnail object.
        /// </summary>
        public DwmThumbnail(
            Visual sourceVisual)
            : this(DwmHelpers.GlassAttributes.GetWpfHwnd(sourceVisual)) {

            m_wndSrc = sourceVisual;
        }

        /// <summary>
        ///   Initializes a new instance of the DwmThumbnail object.
        /// </summary>
        public DwmThumbnail(
            IntPtr sourceWindow,
            Visual targetVisual)
            : this(sourceWindow) {

            m_wndDest = targetVisual;

            // Calls Register(Visual), which takes the window handle of the target visual.
            Register(targetVisual);
        }

        /// <summary>
        ///   Initializes a new instance of the DwmThumbnail object.
        /// </summary>
        public DwmThumbnail(
            Visual sourceVisual,
            Visual targetVisual)
            : this(sourceVisual) {

            m_wndDest = targetVisual;

            Register(targetVisual);
        }

        /// <summary>
        ///   Registers and initializes the live thumbnail within the window.
        /// </summary>
        public void Register(
            Visual targetVisual) {

            m_wndDest = targetVisual;

            Register(DwmHelpers.GlassAttributes.GetWpfHwnd(targetVisual));
        }

        /// <summary>
        ///   Arranges the content of a FrameworkElement.
        /// </summary>
        protected override Size ArrangeOverride(
            Size finalSize) {

            // Scales the target rectangle to fill finalSize while keeping its aspect ratio. For
            // example, a 100 by 75 target in a 200 by 200 slot uses a scale of min(2, 2.67), which
            // is 2, giving 200 by 150.
            if (this.HasValidHandle) {

                // A zero width or height gives an infinite or NaN scale, so the returned size is
                // not finite.
                DwmSize size = ((Rect)this.TargetRectangle).Size;
                double flScale;

                flScale = finalSize.Width / size.Width;
                flScale = Math.Min(flScale, finalSize.Height / size.Height);

                return new Size(size.Width * flScale, size.Height * flScale);
            }
            
            // Reports 1 by 1 instead of zero when there is no thumbnail, so the element still
            // takes part in layout.
            return new Size(1, 1);
        }

        /// <summary>
        ///   Measures the size in layout required for child elements and determines 
        ///   a size for the FrameworkElement-derived class.
        /// </summary>
        protected override Size MeasureOverride(
            Size availableSize) {

            if (this.HasValidHandle) {

                DwmSize size = ((Rect)this.TargetRectangle).Size;
                double flScale = 1.0;

                // Only shrinks and never enlarges. For example, a 100 by 75 target with 50 units
                // available gives a scale of 0.5 and a size of 50 by 37.5.
                if (size.Width > availableSize.Width) {
                    flScale = availableSize.Width / size.Width;
                }

                if (size.Height > availableSize.Height) {
                    flScale = Math.Min(flScale,
                        availableSize.Height / size.Height);
                }

                return new Size(size.Width * flScale, size.Height * flScale);
            }
            
            return new Size(1, 1);
        }

        /// <summary>
        ///   Called when the layout of a process is updated.
        /// </summary>
        void OnLayoutUpdated(
            object sender,
            EventArgs e) {

            if (this.HasValidHandle) {

                // Target window may not reside in hosted visual if parent is detached.
                if (VisualTreeHelper.GetParent(this) != null) {

                    PresentationSource hPresentation =
                        PresentationSource.FromVisual(this);

                    if (hPresentation == null) {

                        // Destination Visual not hosted in presentation so 
                        // do not display thumbnail.
                        Visible = false;
                        return;
                    }

                    // The rectangle is taken relative to the root visual of the presentation
                    // source, because the target rectangle is in the coordinates of the target
                    // window.
                    GeneralTransform gtTarget =
                        this.TransformToAncestor(hPresentation.RootVisual);

                    Point ptTopLeft = gtTarget.Transform(
                        new Point(0, 0));
                    Point ptBottomRight = gtTarget.Transform(
                        new Point(ActualWidth, ActualHeight));

                    DwmRect rcDest = new DwmRect();
                    rcDest.Left = (int)ptTopLeft.X;
                    rcDest.Top = (int)ptTopLeft.Y;
                    rcDest.Right = (int)ptBottomRight.X;
                    rcDest.Bottom = (int)ptBottomRight.Y;

                    // A flip or rotation in the transform can put the bottom-right point to the
                    // left. This swaps the edges so the width is positive. The height is not
                    // normalized in the same way.
                    if (rcDest.Width < 0) {
                        rcDest.X += rcDest.Width;
                        rcDest.Width = -rcDest.Width;
                    }

                    // This runs on every layout pass, so the target rectangle follows any move or
                    // resize of the element.
                    TargetRectangle = rcDest;

                    // Update opacity
                    Opacity = base.Opacity;

                    // Update visibility
                    Visible = this.Visibility == Visibility.Visible;
                }
                else {

                    // Target is detached from presentation so hide thumbnail.
                    Visible = false;
                }
            }
        }

        /// <summary>
        ///   Gets the source visual.
        /// </summary>
        public Visual SourceVisual {
            get {
                return m_wndSrc;
            }
        }

        /// <summary>
        ///   Gets the target visual.
        /// </summary>
        public Visual TargetVisual {
            get {
                return m_wndDest;
            }
        }

        /// <summary>
        ///   Releases unmanaged resources and performs other cleanup operations 
        ///   before the DwmThumbnail is reclaimed by garbage collection.
        /// </summary>
        ~DwmThumbnail() {

            // Runs on the finalizer thread. Unregister then still makes the composition and system
            // calls.
            Dispose(false);
        }

        /// <summary>
        ///   Releases the unmanaged resources. Can also release managed resources.
        /// </summary>
        protected virtual void Dispose(
            bool disposing) {

            if (!this.m_fDisposed) {

                // Unregister returns early when the feature is unavailable. The flag is still set,
                // so disposal never retries.
                Unregister();
                this.m_fDisposed = true;

                if (disposing) {
                    GC.SuppressFinalize(this);
                }
            }
        }

        /// <summary>
        ///   Releases unmanaged and managed resources.
        /// </summary>
        public void Dispose() {

            Dispose(true);
        }
    }
}
