/// <summary>
/// The error messages of the build tasks' assembly.
/// </summary>
internal static class ErrorMessages {
    internal static string ServiceSettingsExpected() {
        return "The XamlSpy service settings are required to decorate the XAML with the service.";
    }

    internal static string InvalidXamlResolver() {
        return "The XAML decorator settings have no type resolver.";
    }

    internal static string ConfigExpected() {
        return "The XAML decorator settings have no config.";
    }
}
