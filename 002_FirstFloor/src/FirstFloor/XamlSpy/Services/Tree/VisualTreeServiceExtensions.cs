/*
 * Finds the visual whose public instance property Element holds a given object. It searches the
 * service's roots and all their descendants, compares by reference, and returns the first match or
 * null.
 */
using System.Linq;
using System.Windows;

namespace FirstFloor.XamlSpy.Services.Tree {
	public static class VisualTreeServiceExtensions {
		public static T GetVisualFromFormsObject<T>(this VisualTreeService<T> service, object o) where T : class {
			if (service == null)
				throw new System.ArgumentNullException("service");
			if (o == null)
				throw new System.ArgumentNullException("o");
			return service
				.GetDescendantsAndSelf(service.GetRootObjects())
				.Select(e => new {e, elementProperty = e.GetType().GetPublicInstanceProperty("Element", false)})
				.Where(a => a.elementProperty != null && a.elementProperty.GetValue(a.e, null) == o)
				.Select(a => a.e).FirstOrDefault();
		}
	}
}
