/*
 * Reads the current values of an object's members and, for dependency properties, classifies where
 * each value comes from. GetPropertyValues takes the type's descriptors, adds zc() for UIElement
 * targets when includeExtra is set, and removes duplicates. For each remaining member it reads the
 * value and the local value, then hands both to ObjectInspectorBase.hn, whose out result is what
 * gets yielded. AssemblyTypes separately lists classes from loaded assemblies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Data;
using System.Windows;
using FirstFloor.XamlSpy;

internal sealed partial class PropertyCollector : ObjectInspectorBase {
	
	public static IEnumerable<Type> AssemblyTypes {
		get {
			// Dynamic assemblies are skipped, and generic types and non-class types are filtered
			// out.
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies()) {
				if (assembly.IsDynamic)
					continue;
				
				foreach (Type type in MemberResolver.hq(assembly)) {
					if (!type.IsClass || type.IsGenericType) {
						continue;
					}
					
					yield return type;
				}
			}
		}
	}
	
	public IEnumerable<PropertyValue> GetPropertyValues(ObjectIdentifier id, object target, bool includeExtra) {
		IEnumerable<MemberDescriptor> members = PropertyEnumerators.kc(target.GetType(), true);
		if (includeExtra && target is System.Windows.UIElement) {
			members = members.Concat(zc());
		}
		
		// Members that the comparer judges equal, such as ones coming both from the type and from
		// zc(), are reported once.
		members = members.Distinct(new PropertyEqualityComparer());
		foreach (MemberDescriptor member in members) {
			if (member.aim() || !member.azy(target)) {
				continue;
			}
			
			object value = null;
			// A getter that throws leaves value null instead of ending the enumeration.
			try {
				value = member.azx(target);
			} catch (Exception) {
			}
			
			object localValue = null;
			System.Windows.DependencyObject dependencyObject = target as System.Windows.DependencyObject;
			if (dependencyObject != null && member.azr() != null && !member.azt()) {
				if (!(member.azp() && member.azs().auq() == typeof(System.Windows.Media.Animation.Storyboard) && !(dependencyObject is System.Windows.Media.Animation.Timeline))) {
					try {
						localValue = dependencyObject.ReadLocalValue(member.azr());
					} catch (Exception) {
					}
				}
			}
			
			// UnsetValue means nothing is set locally, and null means the read was skipped or
			// failed, so both count as no local value.
			bool hasLocalValue = localValue != null && localValue != System.Windows.DependencyProperty.UnsetValue;
			PropertyValue result;
			if (ObjectInspectorBase.hn(id, member.aii(), value, member.azw(), hasLocalValue, out result)) {
				if (member.azr() != null) {
					// A BindingExpression is marked as Binding and described with
					// BindingSerializer. UnsetValue counts as Inherited only when the value
					// differs from azq(). Any other local value is Local, and otherwise Source
					// stays as the out result had it.
					if (localValue is System.Windows.Data.BindingExpression) {
						result.Source = PropertyValueSource.Binding;
						System.Windows.Data.BindingExpression expression = (System.Windows.Data.BindingExpression)localValue;
						BindingSerializer serializer = new BindingSerializer();
						result.SourceDescription = serializer.Serialize(expression.ParentBinding);
					} else if (localValue == System.Windows.DependencyProperty.UnsetValue) {
						if (value != null && !value.Equals(member.azq())) {
							result.Source = PropertyValueSource.Inherited;
						}
					} else if (localValue != null) {
						result.Source = PropertyValueSource.Local;
					}
				}
				
				yield return result;
			}
		}
	}
}
