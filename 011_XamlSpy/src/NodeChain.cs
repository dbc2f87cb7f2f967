/*
 * Both methods follow GetParent links upward; GetAncestors excludes this node, while GetProbes
 * includes this node's own probes first.
 */
using System.Collections.Generic;

internal sealed partial class NodeChain {
	public IEnumerable<NodeChain> GetAncestors() {
		for (var node = GetParent(); node != null; node = node.GetParent())
			yield return node;
	}

	public IEnumerable<PropertyProbe> GetProbes() {
		for (var node = this; node != null; node = node.GetParent()) {
			foreach (var probe in node.GetOwnProbes())
				yield return probe;
		}
	}
}
