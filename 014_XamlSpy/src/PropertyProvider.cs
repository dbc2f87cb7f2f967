/*
 * Reads, writes and clears property values on objects by member name, resolving every name to a
 * MemberInfoEntry through FindProperty. Names containing a marker substring from
 * ResourceStringDecoder are searched among attached members of the owner types, which
 * GetProperties gathers once and caches. Other names are searched among the element type's own
 * members. SetPropertyValue converts some text directly and hands the rest to PropertyValueWriter.
 * SetValueText clears a local value and accepts only DependencyObject targets whose member has a
 * backing dependency property.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;

internal sealed partial class PropertyProvider : ValueSerializerBase
{
	/// <summary>
	/// Null until the first GetProperties call. Once filled, it is never rebuilt or cleared.
	/// </summary>
	private MemberInfoEntry[] allProperties;

	/// <summary>
	/// Built once from every type that GetAttachedPropertyOwnerTypes returns. Later calls return the same array.
	/// </summary>
	public MemberInfoEntry[] GetProperties()
	{
		if (allProperties == null)
		{
			List<MemberInfoEntry> metadataList = new List<MemberInfoEntry>();
			foreach (Type type in GetAttachedPropertyOwnerTypes())
			{
				metadataList.AddRange(TypeMemberCollector.GetAttachedMembers(type));
			}
			allProperties = metadataList.ToArray();
		}
		return allProperties;
	}

	public override string GetValueText(object dependencyObject)
	{
		// Takes the first member of the type's metadata for which IsContentProperty holds, or
		// returns null when none does. The predicate delegate is created once and kept in
		// PredicateCache, so later calls reuse it.
		MemberInfoEntry property = TypeMetadata.GetOrCreate(dependencyObject.GetType()).zs().FirstOrDefault(PredicateCache.PropertyFilter ?? (PredicateCache.PropertyFilter = new Func<MemberInfoEntry, bool>(PredicateCache.Instance.IsContentProperty)));
		if (property != null)
		{
			return property.GetName();
		}
		return null;
	}

	public override object GetMemberValue(object obj, string member)
	{
		return FindProperty(obj, member).GetValue(obj);
	}

	public override void SetPropertyValue(object element, string member, string valueString)
	{
		MemberInfoEntry propertyMetadata = FindProperty(element, member);
		// Text is converted directly when it equals one specific decoded string, or when it
		// appears in the HandledTypeNames of a standard value set registered for the property's
		// CLR type.
		if (valueString == ResourceStringDecoder.GetString(-1878153516) || (CollectionValueLookup.TryGetConverter(propertyMetadata.GetPropertyType().GetClrType(), out StandardValueSet collection) && collection.HandledTypeNames != null && collection.HandledTypeNames.Contains(valueString)))
		{
			object value = ValueSerializerBase.ConvertValue(propertyMetadata.GetPropertyType(), valueString);
			propertyMetadata.SetValue(element, value);
		}
		else
		{
			// Any other text goes to PropertyValueWriter, which receives the element and member
			// name rather than the entry resolved above.
			PropertyValueWriter.SetPropertyFromText(element, member, valueString, true);
		}
	}

	public override void SetValueText(object element, string member)
	{
		DependencyObject dependencyObject = element as DependencyObject;
		if (!(element is DependencyObject))
		{
			throw new NotSupportedException(ResourceStringDecoder.GetString(-1878152665));
		}
		MemberInfoEntry property = FindProperty(element, member);
		// Only members backed by a DependencyProperty can be cleared. Plain CLR properties throw
		// NotSupportedException.
		if (property.GetDependencyProperty() == null)
		{
			throw new NotSupportedException(ResourceStringDecoder.GetString(-1878152232));
		}
		dependencyObject.ClearValue(property.GetDependencyProperty());
	}

	public MemberInfoEntry FindProperty(object element, string member)
	{
		PropertyNameFilter filter = new PropertyNameFilter();
		filter.PropertyName = member;
		// The form of the name picks the search set. A name containing the decoded marker
		// substring is looked up among attached members from GetProperties; any other name among
		// the element type's members from GetMembers.
		IEnumerable<MemberInfoEntry> enumerable = ((!filter.PropertyName.Contains(ResourceStringDecoder.GetString(-1878152299))) ? TypeMemberCollector.GetMembers(element.GetType(), true) : GetProperties());
		MemberInfoEntry property = enumerable.FirstOrDefault(new Func<MemberInfoEntry, bool>(filter.HasPropertyName));
		if (property == null)
		{
			// An unknown name throws ArgumentException with the name formatted in, so the callers
			// in this class never receive null.
			throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, ResourceStringDecoder.GetString(-1878152291), filter.PropertyName));
		}
		return property;
	}

	[Serializable]
	private sealed partial class PredicateCache
	{
		public static Func<AssemblyName, bool> AssemblyNameFilter;

		public static Func<MemberInfoEntry, bool> PropertyFilter;

		public static readonly PredicateCache Instance = new PredicateCache();
	}

	private sealed partial class PropertyNameFilter
	{
		public string PropertyName;
	}
}
