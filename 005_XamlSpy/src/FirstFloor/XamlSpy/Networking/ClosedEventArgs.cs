using System;

namespace FirstFloor.XamlSpy.Networking {
	/// <summary>
	/// Provides data for closed event and other events that occur when a connection is closed.
	/// </summary>
	public class ClosedEventArgs : EventArgs {
		/// <summary>
		/// Carries an optional text explaining why a connection closed; it may be null.
		/// </summary>
		private string __reason;

		/// <summary>
		/// Initializes a new instance of the <see cref="ClosedEventArgs"/> class.
		/// </summary>
		/// <param name="reason">The reason why the connection was closed.</param>
		public ClosedEventArgs(string reason) {
			this.Reason = reason;
		}

		/// <summary>
		/// Gets the reason why the connection was closed.
		/// </summary>
		public string Reason {
			get { return __reason; }
			private set { __reason = value; }
		}
	}
}
