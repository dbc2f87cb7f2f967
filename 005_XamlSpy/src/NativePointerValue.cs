/*
 * Native-sized integer member of the DataValueBase family, with code 3. It holds an nint and
 * clones itself with its serialization id. It converts from other value kinds by
 * SerializationCode, including the function pointer of a method value.
 */
using System;

internal sealed class NativePointerValue : DataValueBase
{
    private nint _value;

    public nint GetValue()
    {
        return _value;
    }

    public void SetValue(nint value)
    {
        _value = value;
    }

    public override DataValueBase Clone()
    {
        var x = new NativePointerValue();
        x.SetValue(_value);
        x.SetSerializationId(GetSerializationId());
        return x;
    }

    public override object BoxedValue
    {
        get
        {
            return GetValue();
        }
        set
        {
            // Unboxing demands a boxed nint exactly. A boxed int or long throws
            // InvalidCastException, unlike IntValue's converting setter.
            SetValue((nint)value);
        }
    }

    public override int SerializationCode
    {
        get { return 3; }
    }

    public override DataValueBase CopyFrom(DataValueBase value)
    {
        // The id changes before the source kind is checked, so a rejected source still leaves its
        // id here.
        SetSerializationId(value.GetSerializationId());
        int code = value.SerializationCode;

        switch (code)
        {
            case 3:
                SetValue(((NativePointerValue)value).GetValue());
                break;
            case 24:
                SetValue((IntPtr)(int)((CharValue2)value).Value());
                break;
            case 2:
                SetValue((IntPtr)(int)((Int16Value)value).Value());
                break;
            case 18:
                // A signed int widens with its sign, so -1 stays -1 instead of becoming a large
                // unsigned address.
                SetValue((IntPtr)((IntValue)value).GetValue());
                break;
            case 9:
                SetValue((IntPtr)(int)((ShortValue)value).Value());
                break;
            case 22:
                SetValue((IntPtr)(int)((UIntValue)value).Value());
                break;
            case 5:
                SetValue((IntPtr)(long)((SByteValue2)value).Value());
                break;
            case 16:
                SetValue((IntPtr)((LongValue)value).Value());
                break;
            case 4:
                SetValue((IntPtr)(long)((DecimalValue)value).Value());
                break;
            case 21:
                SetValue((nint)((ByteValue)value).Value());
                break;
            case 15:
                SetValue((IntPtr)(long)((FloatValue)value).Value());
                break;
            case 11:
                // new IntPtr(long) throws OverflowException in a 32-bit process when the enum's
                // value does not fit in 32 bits.
                SetValue(new IntPtr(Convert.ToInt64(((EnumValue)value).Value())));
                break;
            case 14:
                SetValue((IntPtr)(long)((SByteValue)value).Value());
                break;
            case 20:
                MethodValue method = (MethodValue)value;
                // For code 20, the method value's function pointer is stored as the address.
                SetValue(method.FunctionPointer());
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        return this;
    }
}
