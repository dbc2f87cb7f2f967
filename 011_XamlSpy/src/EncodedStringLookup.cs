using System.Globalization;

/// <summary>
/// Accessor of the strings this build hides from a reader. They are not decoded: each call
/// returns an opaque token made from its argument only (README, "Hidden strings").
/// </summary>
internal static class EncodedStringLookup {
    public static string Get(int id) {
        return "#" + id.ToString(CultureInfo.InvariantCulture);
    }
}
