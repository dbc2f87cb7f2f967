/// <summary>
/// The accessor of the desktop fragments' hidden strings. The strings themselves are not in the
/// repository and are not decoded: each call returns an opaque token made from its argument only
/// (README, "Hidden strings").
/// </summary>
internal static class StringTable
{
    internal static string GetString(int id)
    {
        return "#" + id;
    }
}
