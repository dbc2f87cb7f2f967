/*
 * Exposes automation peers, addressed by string key and resolved through the automation tree
 * service, to remote clients. Clients can list which automation patterns a peer supports and reach
 * the visual element that owns a peer, either to select it or to serialize it. Peers that are not
 * framework element peers, or that have no owner, are ignored by selection and give null from
 * GetVisual.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Automation.Peers;

namespace FirstFloor.XamlSpy.Services.Tree {
	/// <summary>
	/// Implements a RPC service that can be used by clients to access WPF automation tree api.
	/// </summary>
	class AutomationRpcService : NamedService, IRpcService {
		/// <summary>
		/// A null key is rejected here before any lookup is tried; all other resolving is left to
		/// AutomationTreeService.
		/// </summary>
		private AutomationPeer GetRequiredObject(string key) {
			if (key == null) throw new ArgumentNullException("key");
			return ServiceProvider.GetService<AutomationTreeService>().GetRequiredObject<AutomationPeer>(key);
		}

		private T GetPattern<T>(string key, PatternInterface pattern) {
			var response = (T)GetRequiredObject(key).GetPattern(pattern);
			// A null result from GetPattern means the peer does not support that pattern, so it is
			// reported as an ArgumentException that names the pattern.
			if (response == null) throw new ArgumentException(TextFormatter.Format("Automation object does not support pattern {0}", pattern));
			return response;
		}

		private IEnumerable<string> GetSupportedPatternsImpl(AutomationPeer o) {
			// Special-name fields are skipped so that only the enum members remain; each member's
			// value is tested on the peer, and the member name is yielded when a pattern comes
			// back.
			foreach (var field in typeof (PatternInterface).GetFields().Where(@field => !@field.IsSpecialName)) {
				if (o.GetPattern((PatternInterface) field.GetValue(null)) != null) {
					yield return field.Name;
				}
			}
		}

		[Obfuscation(Feature = "renaming")]
		public string[] GetSupportedPatterns(string key) {
			var peer = GetRequiredObject(key);
			// ToArray runs the lazy iterator at once, so every pattern is probed during this call.
			return GetSupportedPatternsImpl(peer).ToArray();
		}

		[Obfuscation(Feature = "renaming")]
		public void SelectVisual(string key) {
			var peer = GetRequiredObject(key) as FrameworkElementAutomationPeer;
			// Selection goes through VisualRpcService.SelectVisual, which stops the resulting
			// selection-changed event from being raised again for this request.
			if (peer != null && peer.Owner != null)
				ServiceProvider.GetService<VisualRpcService>().SelectVisual(peer.Owner);
		}

		[Obfuscation(Feature = "renaming")]
		public _TreeObject GetVisual(string key) {
			var peer = GetRequiredObject(key) as FrameworkElementAutomationPeer;
			if (peer != null && peer.Owner != null)
				return ServiceProvider.GetService<VisualTreeService>().Serialize(peer.Owner);
			return null;
		}
	}
}
