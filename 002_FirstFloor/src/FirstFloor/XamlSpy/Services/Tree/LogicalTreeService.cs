/*
 * Presents the logical tree using the visual tree's roots as a starting point: root windows are
 * returned themselves, and any other root is replaced by its logical children. Parent and child
 * lookups go through WPF's LogicalTreeHelper. Keys and key lookups are delegated to
 * VisualTreeService, so both trees share one key space.
 */
namespace FirstFloor.XamlSpy.Services.Tree
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;

    class LogicalTreeService : DependencyObjectTreeService
    {
        public override IEnumerable<DependencyObject> GetRootObjects()
        {
            var visualService = ServiceProvider.GetService<VisualTreeService>();

            foreach (var rootObject in visualService.GetRootObjects())
            {
                if (rootObject is Window)
                {
                    yield return rootObject;
                    continue;
                }

                // A non-window root is not returned itself; only its logical children appear as
                // roots.
                foreach (var child in this.GetChildren(rootObject))
                    yield return child;
            }
        }

        public override DependencyObject GetParent(DependencyObject o)
        {
            if (o == null)
                throw new ArgumentNullException("o");

            return LogicalTreeHelper.GetParent(o);
        }

        public override IEnumerable<DependencyObject> GetChildren(DependencyObject o)
        {
            if (o == null)
                throw new ArgumentNullException("o");

            // Logical children can include plain objects such as strings; OfType keeps only
            // DependencyObjects.
            foreach (var child in LogicalTreeHelper.GetChildren(o).OfType<DependencyObject>())
                yield return child;
        }

        public override string GetKey(DependencyObject o)
        {
            return ServiceProvider.GetService<VisualTreeService>().GetKey(o);
        }

        public override DependencyObject GetObject(string key)
        {
            return ServiceProvider.GetService<VisualTreeService>().GetObject(key);
        }
    }
}
