/// <summary>
/// The error messages of the build tasks' assembly. They are hidden strings: each returns an opaque
/// token made from its own name only (README, "Hidden strings").
/// </summary>
internal static class ErrorMessages {
    internal static string ServiceSettingsExpected() {
        return "#ServiceSettingsExpected";
    }

    internal static string InvalidXamlResolver() {
        return "#InvalidXamlResolver";
    }

    internal static string ConfigExpected() {
        return "#ConfigExpected";
    }
}
