using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;

/// <summary>
/// A property of a type, or an attached property with its static Get and Set methods, named
/// "Owner.Property" when attached.
/// </summary>
internal sealed class MemberInfoEntry
{
    private readonly Type ownerType;
    private readonly Type propertyType;
    private readonly string name;
    private readonly PropertyInfo property;
    private readonly MethodInfo getter;
    private readonly MethodInfo setter;
    private readonly DependencyProperty dependencyProperty;

    private MemberInfoEntry(Type ownerType, Type propertyType, string name, PropertyInfo property, MethodInfo getter, MethodInfo setter, DependencyProperty dependencyProperty)
    {
        this.ownerType = ownerType;
        this.propertyType = propertyType;
        this.name = name;
        this.property = property;
        this.getter = getter;
        this.setter = setter;
        this.dependencyProperty = dependencyProperty;
    }

    public static MemberInfoEntry FromProperty(PropertyInfo property)
    {
        var descriptor = DependencyPropertyDescriptor.FromName(property.Name, property.DeclaringType, property.DeclaringType);
        return new MemberInfoEntry(property.DeclaringType, property.PropertyType, property.Name, property, null, null, descriptor == null ? null : descriptor.DependencyProperty);
    }

    /// <summary>
    /// Null when the owner has no public static Get method for the property.
    /// </summary>
    public static MemberInfoEntry FromAttachedProperty(Type ownerType, DependencyProperty dependencyProperty)
    {
        MethodInfo getter = ownerType.GetMethod("Get" + dependencyProperty.Name, BindingFlags.Public | BindingFlags.Static);
        if (getter == null || getter.GetParameters().Length != 1)
        {
            return null;
        }
        MethodInfo setter = ownerType.GetMethod("Set" + dependencyProperty.Name, BindingFlags.Public | BindingFlags.Static);
        return new MemberInfoEntry(ownerType, dependencyProperty.PropertyType, ownerType.Name + "." + dependencyProperty.Name, null, getter, setter, dependencyProperty);
    }

    public string Name
    {
        get { return name; }
    }

    public DependencyProperty Property
    {
        get { return dependencyProperty; }
    }

    public bool IsAttached()
    {
        return property == null;
    }

    /// <summary>
    /// A property applies to the objects of its type, an attached property to those its Get method
    /// takes.
    /// </summary>
    public bool AppliesTo(object target)
    {
        return property != null || getter.GetParameters()[0].ParameterType.IsInstanceOfType(target);
    }

    public string GetName()
    {
        return name;
    }

    public void SetValue(object target, object value)
    {
        if (IsReadOnly())
        {
            throw new InvalidOperationException(string.Format("Property {0} is read-only.", name));
        }
        if (property != null)
        {
            property.SetValue(target, value, null);
        }
        else
        {
            setter.Invoke(null, new[] { target, value });
        }
    }

    public object GetValue(object target)
    {
        return property != null ? property.GetValue(target, null) : getter.Invoke(null, new[] { target });
    }

    public TypeMetadata GetPropertyType()
    {
        return TypeMetadata.FromType(propertyType);
    }

    public DependencyProperty GetDependencyProperty()
    {
        return dependencyProperty;
    }

    public TypeMetadata GetOwnerType()
    {
        return TypeMetadata.FromType(ownerType);
    }

    /// <summary>
    /// The category of the property's CategoryAttribute; null when it has none.
    /// </summary>
    public string GetCategory()
    {
        var attribute = GetAttribute<CategoryAttribute>();
        return attribute == null ? null : attribute.Category;
    }

    public string GetDescription()
    {
        var attribute = GetAttribute<DescriptionAttribute>();
        return attribute == null ? null : attribute.Description;
    }

    public bool IsReadOnly()
    {
        if (dependencyProperty != null && dependencyProperty.ReadOnly)
        {
            return true;
        }
        return property != null ? !property.CanWrite || property.GetSetMethod() == null : setter == null;
    }

    /// <summary>
    /// The default value of a dependency property as text; null for other properties or a default
    /// without a text form.
    /// </summary>
    public string GetDefaultValueText()
    {
        if (dependencyProperty == null)
        {
            return null;
        }
        string text;
        object value = dependencyProperty.GetMetadata(ownerType).DefaultValue;
        return value != null && CollectionValueLookup.TryConvertToString(value, out text) ? text : null;
    }

    private T GetAttribute<T>() where T : Attribute
    {
        MemberInfo member = (MemberInfo)property ?? getter;
        return member.GetCustomAttributes(typeof(T), true).OfType<T>().FirstOrDefault();
    }
}
