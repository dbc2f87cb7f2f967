/*
 * Lazily yields objects under root that a filter built from the query and arguments accepts, stops
 * after MaxResults matches, and converts each through ObjectInfoFactory.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
namespace FirstFloor.XamlSpy.Services
{
    public partial class  UIService : RpcService
    {
        IEnumerable<ObjectInfo> FindObjects(QueryArguments arguments, string query, DependencyObject root)
        {
            var filter = new VisualQueryFilter();
            filter.arj = arguments;
            filter.ark = query;
            foreach (var obj in TreeEnumerators.acc(root).Where(filter.arl).Take(filter.arj.MaxResults))
                yield return ObjectInfoFactory.abv(obj);
                    }}}
