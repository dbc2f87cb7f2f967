/*
 * Finds loaded UI roots that match a search request and converts each hit to an ObjectInfo,
 * lazily, stopping after req.MaxResults matches.
 */
namespace FirstFloor.XamlSpy.Services {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Automation;
    
    public partial class UIService : RpcService {
        
        private IEnumerable<ObjectInfo> SearchImpl(SearchRequestInfo req, DependencyObject root) {
            IEnumerable<DependencyObject> matches = ElementHelper.GetAllLoadedRoots(root).Where(delegate(DependencyObject r) {
                        // An exact full type name match suffices alone; only when TypeFilter is
                        // null do the title, compared with the automation name, or a non-null Tag,
                        // compared with Tag or AutomationId, count.
                        return ((r.GetType().FullName == req.TypeFilter) 
                                    || ((req.TypeFilter == null) 
                                    && ((AutomationProperties.GetName(r) == req.Title) 
                                    || ((req.Tag != null) && (object.Equals(r.GetValue(FrameworkElement.TagProperty), req.Tag) 
                                    || object.Equals(r.GetValue(AutomationProperties.AutomationIdProperty), req.Tag))))));
                    }).Take(req.MaxResults);
            foreach (DependencyObject d in matches) {
                yield return XamlInfoExtensions.ToObjectInfo(d);
            }
        }
    }
}
