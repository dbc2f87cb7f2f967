/*
 * Walks a Xamarin.Forms element tree through reflection alone, resolving Forms types by name from
 * the loaded Xamarin.Forms.Core assembly and reading their properties by name. The walk starts at
 * Application.Current, and the children of each node come from the first matching type branch in
 * GetChildren. GetKey turns an element's Id into a string key and stores a weak reference to the
 * element, so GetObject can later return it while it is still alive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace FirstFloor.XamlSpy.Services.Tree {
	internal class XamarinFormsTreeService : TreeService<object> {
		private readonly Dictionary<string, Type> formTypes = new Dictionary<string, Type>();
		private readonly Dictionary<string, WeakReference> formElements = new Dictionary<string, WeakReference>();
		private Assembly formsAssembly;
		/// <summary>
		/// The assembly is looked up once and then cached. If it is not loaded, this throws
		/// NotSupportedException, so every reflective call below fails the same way.
		/// </summary>
		private Assembly GetFormsAssembly() {
			if (this.formsAssembly == null) {
				this.formsAssembly = AppDomain.CurrentDomain.GetAssembly("Xamarin.Forms.Core");
			}
			if (this.formsAssembly == null) {
				throw new NotSupportedException("Required assembly Xamarin.Forms.Core not found");
			}
			return this.formsAssembly;
		}
		private Type GetFormsType(string typeName) {
			Type result;
			if (!this.formTypes.TryGetValue(typeName, out result)) {
				// Passing true makes an unknown type name throw instead of returning null, so the
				// cache never holds null entries.
				result = this.GetFormsAssembly().GetType(typeName, true);
				this.formTypes[typeName] = result;
			}
			return result;
		}
		private object GetValue(string typeName, string propertyName, object o) {
			Type type = this.GetFormsType(typeName);
			return this.GetValue(type, propertyName, o, true);
		}
		/// <summary>
		/// A null instance selects a static property, which is how Application.Current is read. If
		/// the lookup is not required and finds nothing, this returns null instead of reading a
		/// value.
		/// </summary>
		private object GetValue(Type type, string propertyName, object o, bool required = true) {
			PropertyInfo propertyInfo;
			if (o == null) {
				propertyInfo = type.GetPublicStaticProperty(propertyName, required);
			} else {
				propertyInfo = type.GetPublicInstanceProperty(propertyName, required);
			}
			if (propertyInfo == null) {
				return null;
			}
			return propertyInfo.GetValue(o, null);
		}
		private bool IsAssignableFrom(string typeName, Type type) {
			return this.GetFormsType(typeName).IsAssignableFromEx(type);
		}
		/// <summary>
		/// Keeps only items assignable to Xamarin.Forms.Element. A null or non-enumerable value
		/// yields nothing, and ListView items that are plain data objects are skipped.
		/// </summary>
		private IEnumerable FromEnum(object o) {
			IEnumerable enumerable = o as IEnumerable;
			if (enumerable != null) {
				foreach (object current in from e in enumerable.OfType<object>()
				where this.IsAssignableFrom("Xamarin.Forms.Element", e.GetType())
				select e) {
					yield return current;
				}
			}
			yield break;
		}
		public override IEnumerable<object> GetRootObjects() {
			yield return this.GetValue("Xamarin.Forms.Application", "Current", null);
			yield break;
		}
		public override object GetParent(object o) {
			return this.GetValue("Xamarin.Forms.Element", "Parent", o);
		}
		/// <summary>
		/// The branches are tested in order and only the first match applies. A type matching none
		/// of them has no children. A yielded value can be null, for example an unset MainPage.
		/// </summary>
		public override IEnumerable<object> GetChildren(object o) {
			Type t = o.GetType();
			if (this.IsAssignableFrom("Xamarin.Forms.Application", t)) {
				object obj = this.GetValue(t, "MainPage", o, true);
				yield return obj;
			}
			else if (this.IsAssignableFrom("Xamarin.Forms.ContentPage", t)) {
				object obj2 = this.GetValue(t, "Content", o, true);
				yield return obj2;
			}
			else if (this.IsAssignableFrom("Xamarin.Forms.MasterDetailPage", t)) {
				object obj3 = this.GetValue(t, "Master", o, true);
				yield return obj3;
				object obj4 = this.GetValue(t, "Detail", o, true);
				yield return obj4;
			}
			else if (this.IsAssignableFrom("Xamarin.Forms.NavigationPage", t)) {
				object obj5 = this.GetValue(t, "CurrentPage", o, true);
				yield return obj5;
			}
			else if (this.IsAssignableFrom("Xamarin.Forms.Layout", t)) {
				// Layout's Children lookup is not required, so a missing property gives null and
				// no children.
				object o2 = this.GetValue(t, "Children", o, false);
				foreach (object current in this.FromEnum(o2)) {
					yield return current;
				}
			}
			else if (this.IsAssignableFrom("Xamarin.Forms.ViewCell", t)) {
				object obj6 = this.GetValue(t, "View", o, true);
				yield return obj6;
			}
			else if (this.IsAssignableFrom("Xamarin.Forms.ContentView", t)) {
				object obj7 = this.GetValue(t, "Content", o, true);
				yield return obj7;
			}
			else if (this.IsAssignableFrom("Xamarin.Forms.ListView", t)) {
				object o3 = this.GetValue(t, "ItemsSource", o, true);
				foreach (object current2 in this.FromEnum(o3)) {
					yield return current2;
				}
			}
			else if (this.IsAssignableFrom("Xamarin.Forms.ScrollView", t)) {
				object obj8 = this.GetValue(t, "Content", o, true);
				yield return obj8;
			}
			yield break;
		}
		public override string GetKey(object o) {
			string text = this.GetValue("Xamarin.Forms.Element", "Id", o).ToString();
			// Each call overwrites the entry for this Id, so the map holds the most recently keyed
			// element for it.
			this.formElements[text] = new WeakReference(o);
			return text;
		}
		/// <summary>
		/// A dead reference is removed when it is found. Unknown keys and collected elements both
		/// return null.
		/// </summary>
		public override object GetObject(string key) {
			WeakReference weakReference;
			if (this.formElements.TryGetValue(key, out weakReference)) {
				if (weakReference.IsAlive) {
					return weakReference.Target;
				}
				this.formElements.Remove(key);
			}
			return null;
		}
	}
}
