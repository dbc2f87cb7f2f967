/*
 * Shows one performance counter as a leaf node whose only capability is properties, and ties live
 * sampling to selection. Selecting the node starts the property collection's timer and deselecting
 * it stops the timer. LoadProperties creates the properties on demand and starts sampling if the
 * node is already selected. Together the two paths cover both orders: selection before loading and
 * loading before selection.
 */
namespace FirstFloor.XamlSpy.Presentation.Performance
{
    using System.Globalization;

    using FirstFloor.XamlSpy.ComponentModel;
    using FirstFloor.XamlSpy.Services.Proxy;

    public class PerformanceMonitorNode : Node
    {
        private PerformanceServiceProxy service;

        private PerformanceMonitorInfo monitor;

        public PerformanceMonitorNode(IHierarchicalViewModel owner, PerformanceServiceProxy service, PerformanceMonitorInfo monitor)
            : base(owner)
        {
            this.service = service;
            this.monitor = monitor;
            // Lower-casing first gives a uniform title case, because ToTitleCase leaves
            // all-capital words unchanged. For example, "CPU USAGE" becomes "Cpu Usage".
            this.DisplayName = CultureInfo.InvariantCulture.TextInfo.ToTitleCase(this.monitor.Title.ToLowerInvariant());
            this.Capabilities = NodeCapabilities.Properties;
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == "IsSelected")
            {
                var properties = this.GetProperties();
                // Nothing happens if the properties are not loaded yet or are not a
                // PerformancePropertyCollection. In that case LoadProperties starts sampling
                // later, once the node is selected.
                if (properties != null)
                {
                    var collection = properties.Collection as PerformancePropertyCollection;
                    if (collection != null)
                    {
                        if (this.IsSelected)
                        {
                            collection.StartMonitoring();
                        }
                        else
                        {
                            collection.StopMonitoring();
                        }
                    }
                }
            }
        }

        protected override PropertyCollection LoadProperties()
        {
            var collection = new PerformancePropertyCollection(this.service, this.monitor);
            if (this.IsSelected)
            {
                collection.StartMonitoring();
            }

            return collection;
        }
    }
}
