/*
 * Gives a WPF window a glass frame with fixed margins through the GlassLib Dwm facade. The
 * constructor sets the window's background and subscribes to SourceInitialized only when
 * composition is capable and enabled and the OS check passes; that event comes once the window has
 * a native handle. The handler then hooks the window's DWM events and runs the composition handler
 * once, so glass is applied at start and again whenever composition is turned back on.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace TORVIRIA.External.Aero {
	using TORVIRIA.External.Aero.GlassLib;

	public class EnableGlass {
		private DwmMargins Margin;
		private Window TheFenster;

		public EnableGlass(DwmMargins Thickness, Window temp) {
			this.Margin = Thickness;
			this.TheFenster = temp;
			this.TheFenster.Background = System.Windows.SystemColors.ControlBrush;
			try {
				if (Dwm.Composition.Capable && Dwm.Composition.Enabled && Dwm.IsFeatureAvailable()) {
					this.TheFenster.SourceInitialized += new EventHandler(GlassEnabler_SourceInitialized);
				}
			}
			catch { }
		}

		private void GlassEnabler_SourceInitialized(object sender, EventArgs e) {
			if (!Dwm.Composition.Capable) return;

			try {
				Dwm.UnhandledException += new UnhandledExceptionEventHandler(Dwm_UnhandledException);
				Dwm.Events[this.TheFenster].AddHandlers();
				Dwm.Events[this.TheFenster].CompositionChanged += new DwmEventHandler(GlassEnabler_CompositionChanged);
				// Calling the handler directly applies glass now, because no CompositionChanged
				// event is raised for the state that is already in place.
				GlassEnabler_CompositionChanged(this, new DwmEventArgs(DwmEvent.CompositionChanged));
			}
			catch { }
		}

		private void EnableAeroGlass() {
			Dwm.Glass[this.TheFenster].Enabled = true;
			Dwm.Glass[this.TheFenster].Margins = this.Margin;
		}

		private void GlassEnabler_CompositionChanged(object sender, DwmEventArgs e) {
			if (Dwm.Composition.Enabled) {
				// A window whose glass is already on is restored; otherwise glass is turned on with the
				// margins.
				if (Dwm.Glass[this.TheFenster].Enabled) {
					Dwm.Glass[this.TheFenster].Restore();
				}
				else {
					this.EnableAeroGlass();
				}
			}
		}

		private static void Dwm_UnhandledException(object sender, UnhandledExceptionEventArgs e) { }
	}
}
