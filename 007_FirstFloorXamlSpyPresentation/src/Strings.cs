namespace FirstFloor.XamlSpy.Presentation
{
    /// <summary>
    /// Texts of the view models and nodes.
    /// </summary>
    internal static class Strings
    {
        public const string ApplyCmdName = "Apply";
        public const string Category_ObjectVisual = "Object";
        public const string Description_LocalCommand = "The program that opens this file on this computer.";
        public const string EmptyTWindow = "The tree is empty.";
        public const string LoadingNodes = "Loading...";
        public const string NeedToAttachToApp = "Attach to the app to see this tree.";
    }

    /// <summary>
    /// Texts of the application's commands.
    /// </summary>
    internal static class ApplicationStrings
    {
        public const string AutomationInvokePatternInvokeError = "Could not invoke the element. {0}";
        public const string ShowOptionsError = "Could not show the options. {0}";
    }
}
