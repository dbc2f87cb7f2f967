/// <summary>
/// The accessor of the assembly's hidden strings. The strings themselves are not in the repository and
/// are not decoded: each call returns an opaque token made from its argument only (README, "Hidden
/// strings"). Partial, so that each caller's accessor is added beside the others.
/// </summary>
internal static partial class ResourceStrings {
    internal static string aci(int id) {
        return "#" + id;
    }
}
