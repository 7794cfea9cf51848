using System;
using System.Windows.Media;

namespace TORVIRIA.External.Aero.GlassLib {
	/// <summary>
	/// Represents a Desktop Window Manager (DWM) colorization scheme.
	/// </summary>
	public class DwmColorization {
		#region Fields
		/// <summary>
		/// Only an instance whose id equals the all-ones id passes changes back to the system;
		/// fresh instances get a random id and never do.
		/// </summary>
		private Guid m_uidId = Guid.NewGuid();     // Used to determine if this is a client or system instance
		private readonly static DwmColorization s_ciDefault = new DwmColorization(779336421, false);   // Default
		/// <summary>
		/// The all-ones id marks the instance returned by Dwm.Colorization as the system one.
		/// </summary>
		private readonly static Guid s_uidDefault = new Guid(0xffffffff, 0xffff, 0xffff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff);    // Default
		private static TimeSpan s_tsTransitionDuration = TimeSpan.Zero;

		// Fixed colorizations
		private readonly static DwmColorization s_ciAero = new DwmColorization(0, false, true);
		/// <summary>
		/// Fixed schemes are read-only; setting Color or OpaqueBlend on them throws.
		/// </summary>
		private readonly static DwmColorization s_ciFrost = new DwmColorization(2315255807, false, true);
		private readonly static DwmColorization s_ciSmoke = new DwmColorization(3239968768, false, true);
		private readonly static DwmColorization s_ciSeafoam = new DwmColorization(1449958281, false, true);
		private readonly static DwmColorization s_ciHeritage = new DwmColorization(1285568512, false, true);
		private readonly static DwmColorization s_ciSky = new DwmColorization(1107310591, false, true);
		private readonly static DwmColorization s_ciHeart = new DwmColorization(3050511131, false, true);
		private readonly static DwmColorization s_ciCandy = new DwmColorization(1978615791, false, true);

		// Internal members
		private uint m_crColor;
		private bool m_fOpaqueBlend;
		private bool m_fIsReadOnly;
		#endregion Fields

		#region Constructor/Destructor
		/// <summary>
		/// Initializes a new instance of the <see cref="GlassLib.DwmColorization"/> class.
		/// </summary>
		public DwmColorization() {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="GlassLib.DwmColorization"/> class.
		/// </summary>
		/// <param name="original"><see cref="GlassLib.DwmColorization"/> to copy the value of.</param>
		public DwmColorization(DwmColorization original) {
			// The copy takes only color and blend; its id is new and it is writable, so changing
			// it never alters the system scheme.
			m_crColor = original.m_crColor;
			m_fOpaqueBlend = original.m_fOpaqueBlend;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="GlassLib.DwmColorization"/> class.
		/// </summary>
		/// <param name="color">A color value of the DWM color scheme.</param>
		/// <param name="opaqueBlend">
		/// <b>true</b> if colors are blended using an opaque blend.
		/// <b>false</b> for a transparent blend.
		/// </param>
		public DwmColorization(uint color, bool opaqueBlend) {
			m_crColor = color;
			m_fOpaqueBlend = opaqueBlend;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="GlassLib.DwmColorization"/> class.
		/// </summary>
		/// <param name="color">A color value of the DWM color scheme.</param>
		/// <param name="opaqueBlend">
		/// <b>true</b> if colors are blended using an opaque blend.
		/// <b>false</b> for a transparent blend.
		/// </param>
		public DwmColorization(Color color, bool opaqueBlend)
			: this((uint)(color.A << 24 | color.R << 16 | color.G << 8 | color.B), opaqueBlend) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="GlassLib.DwmColorization"/> class.
		/// </summary>
		/// <param name="color">A color value of the DWM color scheme.</param>
		/// <param name="opaqueBlend">
		/// <b>true</b> if colors are blended using an opaque blend.
		/// <b>false</b> for a transparent blend.
		/// </param>
		/// <param name="isReadOnly"><b>true</b> if changes to are blocked.</param>
		private DwmColorization(uint color, bool opaqueBlend, bool isReadOnly) {
			m_crColor = color;
			m_fOpaqueBlend = opaqueBlend;
			m_fIsReadOnly = isReadOnly;
		}
		#endregion Constructor/Destructor

		#region Operators/ToString
		/// <summary>
		/// Implicitly converts a <see cref="GlassLib.DwmColorization"/> to <see cref="System.Windows.Media.Color"/>.
		/// </summary>
		/// <param name="value">Value to convert.</param>
		/// <returns>A converted <see cref="System.Windows.Media.Color"/>.</returns>
		public static implicit operator Color(DwmColorization value) {
			// Inverse of the ARGB packing; each cast to byte keeps only the low eight bits after
			// the shift.
			byte alpha = (byte)(value.m_crColor >> 24);
			byte red = (byte)(value.m_crColor >> 16);
			byte green = (byte)(value.m_crColor >> 8);
			byte blue = (byte)value.m_crColor;
			return System.Windows.Media.Color.FromArgb(alpha, red, green, blue);
		}

		/// <summary>
		/// Implicitly converts a <see cref="System.Windows.Media.Color"/> to <see cref="GlassLib.DwmColorization"/>.
		/// </summary>
		/// <param name="value">Value to convert.</param>
		/// <returns>A converted <see cref="GlassLib.DwmColorization"/>.</returns>
		public static implicit operator DwmColorization(Color value) {
			// Colors converted this way always use a transparent blend.
			return new DwmColorization(value, false);
		}

		/// <summary>
		/// Casts <paramref name="value"/> to <see cref="GlassLib.DwmColorization"/>.
		/// </summary>
		/// <param name="value">Value to cast.</param>
		/// <returns>The <see cref="GlassLib.DwmColorization"/>.</returns>
		public static DwmColorization FromWpfColor(Color value) {
			return value;
		}

		/// <summary>
		/// Casts <paramref name="value"/> to <see cref="System.Windows.Media.Color"/>.
		/// </summary>
		/// <param name="value">Value to cast.</param>
		/// <returns>The <see cref="System.Windows.Media.Color"/>.</returns>
		public static Color ToWpfColor(DwmColorization value) {
			return value;
		}

		/// <summary>
		/// Determines if two <see cref="GlassLib.DwmColorization"/> instances contain the same values.
		/// </summary>
		/// <param name="obj">An instance to compare for equality.</param>
		/// <returns>true if the parameter's values are equal to this instance.</returns>
		public override bool Equals(object obj) {
			// The exact type check makes instances of derived types never equal.
			if ((null == obj) || (obj.GetType() != typeof(DwmColorization))) {
				return false;
			}

			DwmColorization dwmcOther = (DwmColorization)obj;

			// The id and read-only flag take no part in equality.
			return (dwmcOther.m_crColor == this.m_crColor && dwmcOther.m_fOpaqueBlend == this.m_fOpaqueBlend);
		}

		public override int GetHashCode() {
			// Built from the same values as Equals.
			return m_crColor.GetHashCode() ^ m_fOpaqueBlend.GetHashCode();
		}

		/// <summary>
		/// Determines if two <see cref="GlassLib.DwmColorization"/> instances contain the same values.
		/// </summary>
		/// <param name="objOne">Initial instance to compare.</param>
		/// <param name="objTwo">Following instance to compare.</param>
		/// <returns>true if the parameter's values are equal to this instance.</returns>
		public static bool operator ==(DwmColorization objOne, DwmColorization objTwo) {
			if (ReferenceEquals(objOne, null)) return ReferenceEquals(objTwo, null);
			return objOne.Equals(objTwo);
		}

		/// <summary>
		/// Determines if two <see cref="GlassLib.DwmColorization"/> instances do not contain the same values.
		/// </summary>
		/// <param name="objOne">Initial instance to compare.</param>
		/// <param name="objTwo">Following instance to compare.</param>
		/// <returns>true if the parameter's values are different to this instance.</returns>
		public static bool operator !=(DwmColorization objOne, DwmColorization objTwo) {
			return !(objOne == objTwo);
		}

		/// <summary>
		/// The String representation of this instance.
		/// </summary>
		/// <returns>String representation of this instance.</returns>
		public override string ToString() {
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{{Color = #{0:X8}, OpaqueBlend = {1}}}", m_crColor, m_fOpaqueBlend);
		}
		#endregion Operators/ToString

		#region Accessors
		/// <summary>
		/// Gets or sets the color represented as a 32-bit ARGB color.
		/// </summary>
		/// <remarks>
		/// The setter on the "global" DWM colorization - the one that belongs
		/// to the "system" - will set the colorization instantly.
		/// </remarks>
		public uint Color {
			get {
				return m_crColor;
			}
			set {
				if (m_fIsReadOnly) {
					throw new InvalidOperationException("The value of this GlassLib.DwmColorization instance is read-only.");
				}

				m_crColor = value;

				// This is the system/global colorization
				// setting it will change it instantly.
				if (m_uidId == s_uidDefault) {
					// Writing to the system instance applies the whole scheme at once, including
					// the blend flag.
					Dwm.Colorization = this;
				}
			}
		}

		/// <summary>
		/// Specifies how long the transition between one DWM colorization
		/// and another will take. Setting this value to
		/// <see cref="System.TimeSpan.Zero"/> will completely disable
		/// the transition effect.
		/// </summary>
		public static TimeSpan TransitionDuration {
			get {
				return s_tsTransitionDuration;
			}
			set {
				s_tsTransitionDuration = value;
			}
		}

		/// <summary>
		/// Indicates whether the DWM colorization color is blended opaque
		/// or transparent.
		/// </summary>
		public bool OpaqueBlend {
			get {
				return m_fOpaqueBlend;
			}
			set {
				if (m_fIsReadOnly) {
					throw new InvalidOperationException("The value of this GlassLib.DwmColorization instance is read-only.");
				}

				m_fOpaqueBlend = value;

				// This is the system/global colorization
				// setting it will change it instantly.
				if (m_uidId == s_uidDefault) {
					Dwm.Colorization = this;
				}
			}
		}

		/// <summary>
		/// Gets a default <see cref="GlassLib.DwmColorization"/> instance.
		/// </summary>
		public static DwmColorization Default {
			get {
				return s_ciDefault;
			}
		}

		/// <summary>
		/// Gets the system's current <see cref="GlassLib.DwmColorization"/>.
		/// </summary>
		public static DwmColorization Current {
			get {
				return Dwm.Colorization;
			}
		}

		internal Guid Id {
			set {
				m_uidId = value;
			}
		}

		internal static Guid DefaultId {
			get {
				return s_uidDefault;
			}
		}

		// Default colors
		/// <summary>
		/// Gets the Aero <see cref="GlassLib.DwmColorization"/> value.
		/// </summary>
		public static DwmColorization Aero {
			get {
				return s_ciAero;
			}
		}

		/// <summary>
		/// Gets the Frost <see cref="GlassLib.DwmColorization"/> value.
		/// </summary>
		public static DwmColorization Frost {
			get {
				return s_ciFrost;
			}
		}

		/// <summary>
		/// Gets the Smoke <see cref="GlassLib.DwmColorization"/> value.
		/// </summary>
		public static DwmColorization Smoke {
			get {
				return s_ciSmoke;
			}
		}

		/// <summary>
		/// Gets the Seafoam <see cref="GlassLib.DwmColorization"/> value.
		/// </summary>
		public static DwmColorization Seafoam {
			get {
				return s_ciSeafoam;
			}
		}

		/// <summary>
		/// Gets the Heritage <see cref="GlassLib.DwmColorization"/> value.
		/// </summary>
		public static DwmColorization Heritage {
			get {
				return s_ciHeritage;
			}
		}

		/// <summary>
		/// Gets the Sky <see cref="GlassLib.DwmColorization"/> value.
		/// </summary>
		public static DwmColorization Sky {
			get {
				return s_ciSky;
			}
		}

		/// <summary>
		/// Gets the Heart <see cref="GlassLib.DwmColorization"/> value.
		/// </summary>
		public static DwmColorization Heart {
			get {
				return s_ciHeart;
			}
		}

		/// <summary>
		/// Gets the Candy <see cref="GlassLib.DwmColorization"/> value.
		/// </summary>
		public static DwmColorization Candy {
			get {
				return s_ciCandy;
			}
		}
		#endregion Accessors
	}
}
