using System;
using System.Windows.Media;
using TORVIRIA.External.Aero.GlassLib.Internal;
using TORVIRIA.External.Aero.GlassLib.DwmHelpers;

namespace TORVIRIA.External.Aero.GlassLib {
	public sealed class Dwm {
		#region Fields
		private static EventsHelper s_eh = new EventsHelper();
		private static NonClientAreaHelper s_nch = new NonClientAreaHelper();
		private static BlurHelper s_bh = new BlurHelper();
		private static GlassHelper s_gh = new GlassHelper();
		private static CompositionHelper s_ch = new CompositionHelper();
		private static FlipHelper s_f3dh = new FlipHelper();
		private static DwmExceptionTypes s_fThrowExceptions = DwmExceptionTypes.DesktopWindowManager;   // default
		private static Color s_crColorizationOld;
		private static Color s_crColorizationNew;
		private static bool s_fIsOpaqueTransition = false;
		#endregion Fields

		#region Constructor/Destructor
		private Dwm() { }
		#endregion Constructor/Destructor

		#region IsFeatureAvailable

		/// <summary>
		/// Retrieves information about whether the DWM system features are available.
		/// </summary>
		/// <returns>
		/// <b>true</b> if the DWM system available to use.
		/// </returns>
		public static bool IsFeatureAvailable() {
			// Not supported under pre-Vista OSes
			Version osVersion = System.Environment.OSVersion.Version;
			// Requires a 6.x or later major version with build 5384 or above; the minor version
			// check is always true.
			bool isFeatureAvailable = (6 <= osVersion.Major) && (0 <= osVersion.Minor) && (5384 <= osVersion.Build);  // Vista, Beta 2 build and above
			// Throws only when the UnsupportedFeatures flag is set; otherwise callers just get
			// false.
			if (DwmExceptionTypes.UnsupportedFeatures == (ThrowExceptionTypes & DwmExceptionTypes.UnsupportedFeatures)) {
				if (!isFeatureAvailable)
					throw new InvalidOperationException("The selected operation is not available on the current operating system.");
			}
			return isFeatureAvailable;
		}
		#endregion

		#region Colorization

		/// <summary>
		/// Gets or sets the system's current <see cref="GlassLib.DwmColorization"/>.
		/// </summary>
		public static DwmColorization Colorization {
			get {
				// No accent is supported
				if (!IsFeatureAvailable()) {
					// Without the feature a default, non-system instance is returned, so changes
					// to it never reach the system.
					return new DwmColorization();
				}

				bool fOpaqueBlend;
				uint crColor;
				// The result of SUCCEEDED is ignored, so a failed query still returns whatever the
				// out values hold.
				NativeMethods.SUCCEEDED(NativeMethods.DwmGetColorizationColor(out crColor, out fOpaqueBlend));
				return new DwmColorization(crColor, fOpaqueBlend) { Id = DwmColorization.DefaultId };
			}

			set {
				if (null == value) {
					throw new ArgumentNullException("value");
				}

				if (!IsFeatureAvailable()) {
					return;
				}

				// With a nonzero duration the change is animated, and each tick applies an
				// in-between color; only the blend flag of the target is kept for all ticks.
				if (Composition.Enabled && (DwmColorization.TransitionDuration != TimeSpan.Zero)) {
					// Old and new colors are static, so a second animated change started before
					// the first ends overwrites the endpoints the first clock uses.
					s_crColorizationOld = DwmColorization.ToWpfColor(Colorization);
					s_crColorizationNew = DwmColorization.ToWpfColor(value);
					s_fIsOpaqueTransition = value.OpaqueBlend;

					System.Windows.Duration duration = new System.Windows.Duration(DwmColorization.TransitionDuration);
					System.Windows.Media.Animation.ColorAnimation colorAnimation = new System.Windows.Media.Animation.ColorAnimation(s_crColorizationOld, s_crColorizationNew, duration);

					System.Windows.Media.Animation.AnimationClock clock = colorAnimation.CreateClock();
					clock.CurrentTimeInvalidated += OnAnimationClockTick;
					// The last argument differs from the tick path: true here for a direct change,
					// false for each animation step.
					clock.Controller.Begin();
				}
				else {
					NativeMethods.SUCCEEDED(
						NativeMethods.DwmpSetColorizationColor(
						value.Color,
						value.OpaqueBlend,
						true));
				}
			}
		}

		private static void OnAnimationClockTick(object sender, EventArgs e) {
			System.Windows.Media.Animation.AnimationClock clock = sender as System.Windows.Media.Animation.AnimationClock;
			NativeMethods.SUCCEEDED(
				NativeMethods.DwmpSetColorizationColor(
				DwmColorization.FromWpfColor((Color)clock.GetCurrentValue(s_crColorizationOld, s_crColorizationNew)).Color,
				s_fIsOpaqueTransition,
				false));
		}
		#endregion Colorization

		#region DWM Composite Helpers
		/// <summary>
		/// Gets a convenience object that deals with everything that is related
		/// to the phenomenon known as composition but was missing in the Windows'
		/// plumbing through the years like a simple enum for colorization state.
		/// </summary>
		public static CompositionHelper Composition {
			get {
				return s_ch;
			}
		}

		/// <summary>
		/// Gets a convenience object that provides easy access to everything
		/// that is related to glassing forms and windows.
		/// </summary>
		public static GlassHelper Glass {
			get {
				return s_gh;
			}
		}

		/// <summary>
		/// Gets a convenience object that provides easy access to everything
		/// that is related to using DWM's blur behind windows.
		/// </summary>
		public static BlurHelper Blur {
			get {
				return s_bh;
			}
		}

		/// <summary>
		/// Gets a convenience object that lets you set each form's and each
		/// window's non-client area settings.
		/// </summary>
		public static NonClientAreaHelper NonClientArea {
			get {
				return s_nch;
			}
		}

		/// <summary>
		/// Gets a convenience object that allows to hook up to
		/// events intercepted and raised by GlassLib.
		/// </summary>
		public static EventsHelper Events {
			get {
				return s_eh;
			}
		}

		/// <summary>
		/// Gets a convenience object that allows for live previewing
		/// windows in Flip3D.
		/// </summary>
		public static FlipHelper Flip3D {
			get {
				return s_f3dh;
			}
		}
		#endregion DWM Composite Helpers

		#region Settings
		/// <summary>
		/// Gets or sets the throw exception types from API call failures.
		/// </summary>
		public static DwmExceptionTypes ThrowExceptionTypes {
			get {
				return s_fThrowExceptions;
			}
			set {
				s_fThrowExceptions = value;
			}
		}
		#endregion Settings

		#region Event
		public static event UnhandledExceptionEventHandler UnhandledException;
		/// <summary>
		/// Returns whether any listener got the exception, so the caller can decide whether to
		/// throw instead.
		/// </summary>
		internal static bool AlertUnhandledException(DwmException exc) {
			if (null != UnhandledException) {
				UnhandledException(exc, new UnhandledExceptionEventArgs(exc, false));
				return true;
			}
			return false;
		}
		#endregion Event
	}
}
