/// <summary>
/// Data value wrapping a bool, read through GetValue, for example by IntValue.CopyFrom.
/// </summary>
internal sealed class BoolValue : DataValueBase
{
    private bool _value;

    public BoolValue()
    {
        
    }

    public bool GetValue()
    {
        return _value;
    }
}
