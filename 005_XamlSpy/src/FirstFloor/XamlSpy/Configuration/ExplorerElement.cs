/*
 * Holds six boolean settings with constructor defaults: AutoCollapseAll, AutoGotoSource,
 * AutoUpdateSource and ShowNoAppsMessage start true, and AutoSelectTemplatedParent and ShowAllApps
 * start false.
 */
namespace FirstFloor.XamlSpy.Configuration
{
    public class ExplorerElement
    {
        public ExplorerElement()
        {
            AutoCollapseAll = true;
            AutoGotoSource = true;
            AutoSelectTemplatedParent = false;
            AutoUpdateSource = true;
            ShowAllApps = false;
            ShowNoAppsMessage = true;
        }

        public bool AutoCollapseAll { get; set; }

        public bool AutoGotoSource { get; set; }

        public bool AutoSelectTemplatedParent { get; set; }

        public bool AutoUpdateSource { get; set; }

        public bool ShowAllApps { get; set; }

        public bool ShowNoAppsMessage { get; set; }
    }
}
