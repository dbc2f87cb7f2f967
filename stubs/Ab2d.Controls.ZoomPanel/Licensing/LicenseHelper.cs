// Stand-in for the commercial Ab2d ZoomPanel (not available here): holds only what this code base
// calls, written from its callers. It only holds the assembly that carries the licence.
using System.Reflection;

namespace Ab2d.Licensing.ZoomPanel
{
    public static class LicenseHelper
    {
        public static Assembly EmbeddedLicenseAssembly { get; set; }
    }
}
