/*
 * A DependencyObject that holds mirrored property values in dependency properties registered on
 * itself. GetOrRegisterProperty registers one property per owner type and member name, then reuses
 * it. AttachTo clears the values of the previously attached set before collecting a new one from
 * bca, with isUpdating set for the duration.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;

internal sealed partial class ValueSourceHost : DependencyObject
{
	private DependencyProperty[] attachedProperties;

	private bool isUpdating;

	private readonly Dictionary<string, DependencyProperty> registeredProperties = new Dictionary<string, DependencyProperty>();

	private DependencyProperty GetOrRegisterProperty(MemberInfoEntry p)
	{
		// Lookups are keyed by owner XAML type name and member name. The registered name uses a
		// new GUID instead, so repeated registrations on ValueSourceHost never share a name.
		string text = string.Format(CultureInfo.InvariantCulture, ResourceStringDecoder.GetString(-1878153557), p.GetOwnerType().GetXamlTypeName(), p.GetName());
		if (!registeredProperties.TryGetValue(text, out var value))
		{
			string name = string.Format(CultureInfo.InvariantCulture, ResourceStringDecoder.GetString(-1878153557), Guid.NewGuid(), p.GetName());
			Type type = p.GetPropertyType().GetClrType();
			value = DependencyProperty.Register(name, type, typeof(ValueSourceHost), new PropertyMetadata(OnValueChanged));
			registeredProperties[text] = value;
		}
		return value;
	}

	private static void OnValueChanged(DependencyObject document, DependencyPropertyChangedEventArgs e)
	{
		_ = ((ValueSourceHost)document).isUpdating;
	}

	public void AttachTo(FrameworkElement e)
	{
		isUpdating = true;
		if (attachedProperties != null)
		{
			DependencyProperty[] array = attachedProperties;
			foreach (DependencyProperty k in array)
			{
				ClearValue(k);
			}
			attachedProperties = null;
		}
		// A null element only detaches, leaving attachedProperties null.
		if (e != null)
		{
			attachedProperties = bca(e).ToArray();
		}
		isUpdating = false;
	}
}
