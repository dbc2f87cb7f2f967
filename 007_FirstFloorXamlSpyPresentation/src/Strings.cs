namespace FirstFloor.XamlSpy.Presentation
{
    /// <summary>
    /// Texts of the view models and nodes.
    /// </summary>
    internal static class Strings
    {
        public const string Category_ObjectVisual = "Object";
        public const string Description_LocalCommand = "The program that opens this file on this computer.";
        public const string EmptyTWindow = "The tree is empty.";
        public const string LoadingNodes = "Loading...";
        public const string NeedToAttachToApp = "Attach to the app to see this tree.";
    }
}
