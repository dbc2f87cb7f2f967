/*
 * Integer member of the DataValueBase family. It holds an int, exposes it boxed, and clones itself
 * with its serialization id. It converts from other kinds of value, chosen by their
 * SerializationCode. Its own code is 18, which its same-kind case and NativePointerValue.CopyFrom
 * use to recognize it.
 */
using System;

internal sealed class IntValue : DataValueBase
{
    private int _value;

    public int GetValue()
    {
        return _value;
    }

    public void SetValue(int value)
    {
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
            // The listed numeric types go through explicit casts, which truncate toward zero: 2.7
            // becomes 2. Anything else goes through Convert.ToInt32, which rounds halves to even
            // (decimal 2.5 becomes 2, 3.5 becomes 4). It also parses strings such as "12", turns
            // null into 0, and throws OverflowException when the value does not fit.
            if (value is long)
            {
                SetValue((int)(long)value);
            }
            else if (value is ushort)
            {
                SetValue((int)(ushort)value);
            }
            else if (value is uint)
            {
                SetValue((int)(uint)value);
            }
            else if (value is ulong)
            {
                SetValue((int)(ulong)value);
            }
            else if (value is float)
            {
                SetValue((int)(float)value);
            }
            else if (value is double)
            {
                SetValue((int)(double)value);
            }
            else
            {
                SetValue(Convert.ToInt32(value));
            }
        }
    }

    public override DataValueBase Clone()
    {
        var x = new IntValue();
        x.SetValue(_value);
        x.SetSerializationId(GetSerializationId());
        return x;
    }

    public override int SerializationCode
    {
        get { return 18; }
    }

    public override DataValueBase CopyFrom(DataValueBase value)
    {
        // The source's id is copied before the switch, so it is replaced even when the source kind
        // is then rejected.
        SetSerializationId(value.GetSerializationId());

        switch (value.SerializationCode)
        {
            case 23:
                // Convert.ToByte maps true to 1 and false to 0.
                SetValue(Convert.ToByte(((BoolValue)value).GetValue()));
                break;
            case 24:
                SetValue((int)((CharValue2)value).Value());
                break;
            case 2:
                SetValue((int)((Int16Value)value).Value());
                break;
            case 18:
                SetValue(((IntValue)value).GetValue());
                break;
            case 9:
                SetValue((int)((ShortValue)value).Value());
                break;
            case 22:
                SetValue((int)((UIntValue)value).Value());
                break;
            case 16:
                // Unlike the cast cases, Convert.ToInt32 throws OverflowException for a value
                // outside the int range.
                SetValue(Convert.ToInt32(((LongValue)value).Value()));
                break;
            case 11:
                SetValue(Convert.ToInt32(((EnumValue)value).Value()));
                break;
            case 21:
                SetValue(Convert.ToInt32(((ByteValue)value).Value()));
                break;
            case 3:
                // IntPtr.ToInt32 throws OverflowException in a 64-bit process when the pointer
                // value does not fit in 32 bits.
                SetValue(((IntPtr)((NativePointerValue)value).GetValue()).ToInt32());
                break;
            case 13:
                SetValue((int)((UIntPtr)((NativeUIntValue)value).Value()).ToUInt32());
                break;
            case 15:
                SetValue((int)((FloatValue)value).Value());
                break;
            case 14:
                SetValue((int)((SByteValue)value).Value());
                break;
            case 4:
                SetValue((int)((DecimalValue)value).Value());
                break;
            case 5:
                SetValue((int)((SByteValue2)value).Value());
                break;
            default:
                // Any code not listed, such as 7 or 12, is rejected.
                throw new ArgumentOutOfRangeException();
        }

        return this;
    }
}
