/// <summary>
/// A hidden string table: each string is read by its number. No table ships and none is decoded:
/// bby returns an opaque token made from the number only, "_" and the number, which is a valid XML
/// name, as its callers use the strings as names of XML attributes (README, "Hidden strings").
/// </summary>
internal static class gd {
    internal static string bby(int n) {
        return "_" + n;
    }
}
