/// <summary>
/// The accessor through which this assembly reads its hidden strings (the names of EditableTextBlock's
/// dependency properties and template parts). They are not decoded: each call returns an opaque token
/// made from its argument (README, "Hidden strings").
/// </summary>
internal static class cy
{
    internal static string any(int n)
    {
        return "#" + n;
    }
}
