// Stand-in for FirstFloor.ModernUI (not available here): holds only what this code base calls,
// written from its callers.
using System;

namespace FirstFloor.ModernUI.Windows.Navigation
{
    /// <summary>
    /// Passed to a content page when the fragment of its address changes.
    /// </summary>
    public class FragmentNavigationEventArgs : EventArgs
    {
        public string Fragment { get; set; }
    }
}
