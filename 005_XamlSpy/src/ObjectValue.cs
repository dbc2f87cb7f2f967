/*
 * Data value, code 12, holding a boxed value type or null. The constructor and SetValue reject any
 * reference type, strings included, with ArgumentException. CopyFrom either copies fields into the
 * box already held or replaces it, and Clone shares the same box.
 */
using System;
using System.Reflection;

internal sealed class ObjectValue : DataValueBase
{
    private object _value;

    public ObjectValue(object value)
    {
        if (value != null && !(value is ValueType))
        {
            throw new ArgumentException();
        }
        
        _value = value;
    }

    public object GetValue()
    {
        return _value;
    }

    public void SetValue(object value)
    {
        if (value != null && !(value is ValueType))
        {
            throw new ArgumentException();
        }

        _value = value;
    }

    public override object BoxedValue
    {
        get
        {
            return GetValue();
        }
        set
        {
            SetValue(value);
        }
    }

    public override int SerializationCode
    {
        get { return 12; }
    }

    public override DataValueBase CopyFrom(DataValueBase value)
    {
        SetSerializationId(value.GetSerializationId());

        switch (value.SerializationCode)
        {
            case 12:
                if (GetValue() != null)
                {
                    const BindingFlags bindingFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy | BindingFlags.GetField | BindingFlags.SetField;

                    object other = ((ObjectValue)value).GetValue();
                    var type = GetValue().GetType();
                    // Fields are copied into the existing box only when this holds a
                    // non-primitive, non-enum value and the source's value is of an assignable
                    // type, such as two boxed structs of the same type. In that case the box
                    // itself changes, and any clone sharing it sees the change too. An int 5
                    // receiving 7, or a null source, takes the replace path instead.
                    if (other != null && !type.IsPrimitive && !type.IsEnum && type.IsAssignableFrom(other.GetType()))
                    {
                        foreach (FieldInfo field in type.GetFields(bindingFlags))
                        {
                            field.SetValue(GetValue(), field.GetValue(other));
                        }
                    }
                    else
                    {
                        SetValue(other);
                    }
                }
                else
                {
                    SetValue(((ObjectValue)value).GetValue());
                }
                break;

            case 21:
                SetValue(((ByteValue)value).Value());
                break;

            default:
                // Any other kind hands over its boxed value, which must itself be a value type or
                // null.
                SetValue(value.BoxedValue);
                break;
        }

        return this;
    }

    public override DataValueBase Clone()
    {
        var x = new ObjectValue(_value);
        x.SetSerializationId(GetSerializationId());
        return x;
    }
}
