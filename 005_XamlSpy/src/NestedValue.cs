/*
 * Container value, code 7, holding one inner DataValueBase. CopyFrom accepts only another
 * NestedValue. Both CopyFrom and Clone share the inner reference instead of cloning it, so a
 * change to the inner value shows through every copy.
 */
using System;

internal sealed class NestedValue : ContainerValueBase
{
    private DataValueBase _inner;

    public DataValueBase GetInner()
    {
        return _inner;
    }

    public void SetInner(DataValueBase value)
    {
        _inner = value;
    }

    public override int SerializationCode
    {
        get { return 7; }
    }

    public override DataValueBase CopyFrom(DataValueBase value)
    {
        SetSerializationId(value.GetSerializationId());
        int code = value.SerializationCode;

        if (code == 7)
        {
            SetInner(((NestedValue)value).GetInner());
        }
        else
        {
            throw new ArgumentOutOfRangeException();
        }

        return this;
    }
    
    public override DataValueBase Clone()
    {
        var x = new NestedValue();
        x.SetInner(GetInner());
        x.SetSerializationId(GetSerializationId());
        return x;
    }
}
