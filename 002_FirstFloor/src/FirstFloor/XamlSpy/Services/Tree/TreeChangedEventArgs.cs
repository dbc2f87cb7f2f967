/*
 * Carries a batch of tree changes, copied into an array so later edits to the caller's list don't
 * show.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace FirstFloor.XamlSpy.Services.Tree
{
	public class TreeChangedEventArgs : EventArgs
	{
	    public TreeChangedEventArgs(IList<_TreeChange> changes)
		{
			Changes = changes != null ? changes.ToArray() : null;
		}

		public _TreeChange[] Changes { get; private set; }
	}
}
