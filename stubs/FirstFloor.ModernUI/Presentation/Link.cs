// Stand-in for FirstFloor.ModernUI (not available here): holds only what this code base calls,
// written from its callers.
using System;

namespace FirstFloor.ModernUI.Presentation
{
    /// <summary>
    /// A link to a content page, by its source address.
    /// </summary>
    public class Link
    {
        public Uri Source { get; set; }
    }
}
