using System;
using System.Windows.Forms;

namespace TORVIRIA.External.Aero.GlassLib {
	/// <summary>
	/// Represents the event data for a System.Windows.Forms.Form or System.Windows.Window event.
	/// </summary>
	public class DwmEventArgs : EventArgs {
		#region Fields
		private DwmEvent m_dweEvent;
		private bool m_fCompositionEnabled;
		private DwmColorization m_ciColorization;
		private bool m_fMaximized;
		private object m_Handle;
		#endregion Fields

		#region Accessors
		/// <summary>
		/// Gets the event that raised the event.
		/// </summary>
		public DwmEvent Event {
			get {
				return m_dweEvent;
			}
		}

		/// <summary>
		/// Gets the event's window handle.
		/// </summary>
		public object Handle {
			get {
				return m_Handle;
			}
		}

		/// <summary>
		/// Gets the current state of the desktop window manager's composite functionality.
		/// </summary>
		public bool CompositionEnabled {
			get {
				return m_fCompositionEnabled;
			}
		}

		/// <summary>
		/// Gets the DWM colorization.
		/// </summary>
		public DwmColorization Colorization {
			get {
				return m_ciColorization;
			}
		}

		/// <summary>
		/// Gets the current state of the maximized window.
		/// </summary>
		public bool Maximized {
			get {
				return m_fMaximized;
			}
		}
		#endregion Accessors

		#region Constructors

		/// <summary>
		/// Initiazes a new instance of <see cref="GlassLib.DwmEventArgs"/>.
		/// </summary>
		/// <param name="event">Event that occurred.</param>
		public DwmEventArgs(DwmEvent @event) {
			m_dweEvent = @event;
			// Only the field matching the event is filled in; other events leave the composition
			// flag false and the colorization null.
			switch (m_dweEvent) {
				case DwmEvent.CompositionChanged:
					m_fCompositionEnabled = Dwm.Composition.Enabled;
					break;

				case DwmEvent.ColorizationChanged:
					// Reads the system scheme at construction, which calls into DWM and so can
					// fail or return a default scheme.
					m_ciColorization = Dwm.Colorization;
					break;
			}
		}

		/// <summary>
		/// Initiazes a new instance of <see cref="GlassLib.DwmEventArgs"/>.
		/// </summary>
		/// <param name="event">Event that occurred.</param>
		/// <param name="H">Window handle associated with the event.</param>
		public DwmEventArgs(DwmEvent @event, object H)
			: this(@event) {
			// The handle is kept as object, so it may be a Forms or WPF handle type.
			m_Handle = H;
		}

		/// <summary>
		/// Initiazes a new instance of <see cref="GlassLib.DwmEventArgs"/>.
		/// </summary>
		/// <param name="event">Event that occurred.</param>
		/// <param name="color">Colorization</param>
		public DwmEventArgs(DwmEvent @event, DwmColorization color)
			: this(@event) {
			// The given colorization replaces the one read by the base constructor for a
			// ColorizationChanged event.
			m_ciColorization = color;
		}

		/// <summary>
		/// Initiazes a new instance of <see cref="GlassLib.DwmEventArgs"/>.
		/// </summary>
		/// <param name="event">Event that occurred.</param>
		/// <param name="isMaximized">Form's maximization state.</param>
		public DwmEventArgs(DwmEvent @event, bool isMaximized)
			: this(@event) {
			m_fMaximized = isMaximized;
		}

		/// <summary>
		/// The String representation of this instance.
		/// </summary>
		/// <returns>String representation of this instance.</returns>
		public override string ToString() {
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{{Event = {0}}}", m_dweEvent);
		}
		#endregion Constructors
	}
}
