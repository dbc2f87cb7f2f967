/// <summary>
/// The assembly's error messages. Members with short, hidden names stand for hidden strings: each
/// returns an opaque token made from its own name only (README, "Hidden strings"). Partial, so that
/// each caller's message is added beside the others.
/// </summary>
internal static partial class ErrorMessages {
    internal static string bzv() {
        return "#bzv";
    }

    internal static string of() {
        return "#of";
    }

    internal static string oe() {
        return "#oe";
    }

    internal static string ConnectionClosed() {
        return "#ConnectionClosed";
    }

    internal static string mr() {
        return "#mr";
    }

    internal static string nb() {
        return "#nb";
    }

    internal static string nj() {
        return "#nj";
    }

    internal static string os() {
        return "#os";
    }

    internal static string nc() {
        return "#nc";
    }

    internal static string GetErrorPrefix() {
        return "#GetErrorPrefix";
    }

    internal static string Unsupported_MemberDictionarySetValueSync() {
        return "#Unsupported_MemberDictionarySetValueSync";
    }

    internal static string Unsupported_MemberDictionarySetReadOnlyValue() {
        return "#Unsupported_MemberDictionarySetReadOnlyValue";
    }

    internal static string Unsupported_MemberDictionaryRemove() {
        return "#Unsupported_MemberDictionaryRemove";
    }

    internal static string XamlSpyVersionMismatchMessage() {
        return "#XamlSpyVersionMismatchMessage";
    }

    internal static string AccessIsDeniedToDebugService() {
        return "#AccessIsDeniedToDebugService";
    }

    internal static string ReconnectFailureMessage() {
        return "#ReconnectFailureMessage";
    }

    internal static string WaveClosedMessage() {
        return "#WaveClosedMessage";
    }

    internal static string WaveAlreadyRegisteredExceptionMessage() {
        return "#WaveAlreadyRegisteredExceptionMessage";
    }

    internal static string WaveNotFoundExceptionMessage() {
        return "#WaveNotFoundExceptionMessage";
    }

    internal static string WaveAlreadyMappedExceptionMessage() {
        return "#WaveAlreadyMappedExceptionMessage";
    }
}
