/*
 * Exception type that GlassLib passes to Dwm.UnhandledException subscribers; besides the standard
 * constructors, one wraps another exception and reuses its message, or an empty message when that
 * is null.
 */
using System;
using System.Runtime.Serialization;

namespace TORVIRIA.External.Aero.GlassLib {
	[Serializable()]
	public class DwmException : Exception {
		public DwmException() : base() { }
		public DwmException(string message) : base(message) { }
		public DwmException(string message, Exception innerException) : base(message, innerException) { }
		protected DwmException(SerializationInfo info, StreamingContext context) : base(info, context) { }

		public DwmException(Exception innerException) : base(innerException != null ? innerException.Message : string.Empty, innerException) { }
	}
}
