/*
 * Connects VisualTreeService to remote clients. It forwards selection and tree changes as named
 * events and offers calls that select, serialize or render a visual, or serialize its automation
 * peer, all addressed by key. Initialize must run first to attach the handlers and start the
 * one-second poll. That poll scans only while a client is listening for "Changed". A selection
 * made by a client sets a mute flag, so the change is not sent back to clients as an event.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Threading;

namespace FirstFloor.XamlSpy.Services.Tree {
	/// <summary>
	/// Implements a RPC service that can be used by clients to access WPF visual tree.
	/// </summary>
	class VisualRpcService : RpcEventService, IBootstrapService {
		/// <summary>
		/// Resolved when the object is built, so VisualTreeService must already be registered with
		/// ServiceProvider at that point.
		/// </summary>
		private VisualTreeService service = ServiceProvider.GetService<VisualTreeService>();

		#region IBootstrapService Members

		public void Initialize() {
			service.SelectedVisualChanged += OnSelectedVisualChanged;
			service.Changed += OnVisualTreeChanged;
			// the tree is compared with its last copy each second while an inspector listens for changes
			var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
			timer.Tick += (sender, e) => { if (ShouldRaiseEvent("Changed")) service.ScanForChanges(); };
			timer.Start();
		}

		#endregion

		/// <summary>
		/// The selected-visual setter raises its event synchronously, so this flag, set only inside
		/// SelectVisual, is enough to hold back the echo of a selection the client made itself.
		/// </summary>
		private bool muteSelectedVisualChanged;

		private void OnSelectedVisualChanged(object sender, EventArgs e) {
			if (muteSelectedVisualChanged) return;
			if (ShouldRaiseEvent("SelectedVisualChanged")) {
				string[] chain = null;
				if (service.SelectedVisual != null) {
					// The chain holds the keys of the selected visual's ancestors in the order
					// GetAncestors returns them. It stays null when nothing is selected.
					chain = service.GetAncestors(service.SelectedVisual).Select(a => service.GetKey(a)).ToArray();
				}
				RaiseEvent("SelectedVisualChanged", 100, GetSelectedVisual(), chain);
			}
		}

		private void OnVisualTreeChanged(object sender, TreeChangedEventArgs e) {
			if (ShouldRaiseEvent("Changed")) {
				RaiseEvent("Changed", 0, e.Changes);
			}
		}

		#region Service Methods

		[Obfuscation(Feature = "renaming")]
		public void SetSelectionSettings(_SelectionSettings settings) {
			service.SelectionSettings = settings;
		}

		[Obfuscation(Feature = "renaming")]
		public void Select(string key) {
			// A null key clears the selection and is not looked up.
			var visual = key == null ? null : service.GetRequiredObject<DependencyObject>(key);
			SelectVisual(visual);
		}

		internal void SelectVisual(DependencyObject visual) {
			try {
				muteSelectedVisualChanged = true;
				service.SelectedVisual = visual;
			}
			finally {
				muteSelectedVisualChanged = false;
			}
		}

		[Obfuscation(Feature = "renaming")]
		public _TreeObject GetSelectedVisual() {
			if (service.SelectedVisual != null)
				return service.Serialize(service.SelectedVisual);
			return null;
		}

		public _Bitmap RenderToBitmap(string key, double maxWidth, double maxHeight) {
			var visual = service.GetRequiredObject<DependencyObject>(key);
			return service.RenderToBitmap(visual, maxWidth, maxHeight);
		}

		[Obfuscation(Feature = "renaming")]
		public _TreeObject GetAutomationObject(string key) {
			var visual = service.GetRequiredObject<DependencyObject>(key);
			// Only UIElements can get a peer, and CreatePeerForElement can still return null, in
			// which case null is returned.
			var p = visual is UIElement ? UIElementAutomationPeer.CreatePeerForElement((UIElement)visual) : null;
			if (p != null) {
				return ServiceProvider.GetService<AutomationTreeService>().Serialize(p);
			}
			return null;
		}

		#endregion
	}
}
