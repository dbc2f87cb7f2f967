using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using FirstFloor.XamlSpy;

internal sealed partial class PropertyProvider
{
	/// <summary>
	/// The properties of the object, with the attached properties that apply to it when asked for;
	/// each value says whether it is set locally, bound, or differs from the default.
	/// </summary>
	public override IEnumerable<PropertyValue> GetPropertyValues(ObjectIdentifier id, object target, bool includeAttached)
	{
		IEnumerable<MemberInfoEntry> members = TypeMemberCollector.GetMembers(target.GetType(), false);
		if (includeAttached && target is UIElement)
		{
			members = members.Concat(GetProperties());
		}
		foreach (MemberInfoEntry member in DistinctByBase.DistinctBy(members, m => m.GetName()))
		{
			if (!member.AppliesTo(target))
			{
				continue;
			}
			object value = null;
			try
			{
				value = member.GetValue(target);
			}
			catch (Exception)
			{
			}
			object localValue = null;
			DependencyObject dependencyObject = target as DependencyObject;
			if (dependencyObject != null && member.GetDependencyProperty() != null && !(member.IsAttached() && member.GetOwnerType().GetClrType() == typeof(Storyboard) && !(target is Timeline)))
			{
				localValue = dependencyObject.ReadLocalValue(member.GetDependencyProperty());
			}
			bool hasLocalValue = localValue != null && localValue != DependencyProperty.UnsetValue;
			PropertyValue result;
			if (!TryBuildPropertyValue(id, member.GetName(), value, member.GetDefaultValueText(), hasLocalValue, out result))
			{
				continue;
			}
			if (member.GetDependencyProperty() != null)
			{
				var expression = localValue as BindingExpression;
				if (expression != null)
				{
					result.Source = PropertyValueSource.LocalBinding;
					result.SourceDescription = "{Binding" + string.Join(",", new BindingPropertyList().GetDetails(expression.ParentBinding).Select(d => string.Format(CultureInfo.InvariantCulture, " {0}={1}", d.Key, d.Value))) + "}";
				}
				else if (localValue == DependencyProperty.UnsetValue)
				{
					object defaultValue = member.GetDependencyProperty().GetMetadata(dependencyObject).DefaultValue;
					if (value != null && !value.Equals(defaultValue))
					{
						result.Source = PropertyValueSource.Inherited;
					}
				}
				else if (localValue != null)
				{
					result.Source = PropertyValueSource.Local;
				}
			}
			yield return result;
		}
	}

	/// <summary>
	/// The class types of the loaded assemblies that can declare attached properties.
	/// </summary>
	private static IEnumerable<Type> GetAttachedPropertyOwnerTypes()
	{
		Func<AssemblyName, bool> filter = PredicateCache.AssemblyNameFilter ?? (PredicateCache.AssemblyNameFilter = new Func<AssemblyName, bool>(PredicateCache.Instance.MayDeclareAttachedProperties));
		foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
		{
			if (assembly.IsDynamic || !filter(assembly.GetName()))
			{
				continue;
			}
			Type[] types;
			try
			{
				types = assembly.GetExportedTypes();
			}
			catch (Exception)
			{
				continue;
			}
			foreach (Type type in types)
			{
				if (type.IsClass && !type.IsGenericType)
				{
					yield return type;
				}
			}
		}
	}

	private sealed partial class PredicateCache
	{
		/// <summary>
		/// The content property, the one XAML fills with an element's content.
		/// </summary>
		internal bool IsContentProperty(MemberInfoEntry member)
		{
			var attribute = member.GetOwnerType().GetClrType().GetCustomAttributes(typeof(ContentPropertyAttribute), true).OfType<ContentPropertyAttribute>().FirstOrDefault();
			return attribute != null && attribute.Name == member.GetName();
		}

		/// <summary>
		/// Leaves out the base class libraries, which declare no attached properties.
		/// </summary>
		internal bool MayDeclareAttachedProperties(AssemblyName name)
		{
			return name.Name != "mscorlib" && !name.Name.StartsWith("System", StringComparison.Ordinal) && !name.Name.StartsWith("Microsoft.", StringComparison.Ordinal);
		}
	}

	private sealed partial class PropertyNameFilter
	{
		internal bool HasPropertyName(MemberInfoEntry member)
		{
			return member.GetName() == PropertyName;
		}
	}
}
