/*
 * Event data naming the remote app that an event concerns, plus a reason text for disconnects;
 * both are set only in the constructors.
 */
namespace FirstFloor.XamlSpy.Services.Client {
	using System;
	using FirstFloor.XamlSpy.Services;

	
		
	public class AppDisconnectedEventArgs : AppEventArgs {
		string reason;
		
		/// <summary>
		/// Neither constructor checks its arguments, so App and Reason may be null.
		/// </summary>
		public AppDisconnectedEventArgs(RemoteApp app, string reason) : base(app) {
			Init(reason);
		}
		
		public string Reason {
			get { return reason; }
		}
		
		void Init(string reason) {
			this.reason = reason;
		}
	}
	
	public class AppEventArgs : EventArgs {
		RemoteApp app;
		
		public AppEventArgs(RemoteApp app) {
			Init(app);
		}
		
		public RemoteApp App {
			get { return app; }
		}
		
		void Init(RemoteApp app) {
			this.app = app;
		}
	}
}
