namespace FirstFloor.XamlSpy.Services
{
    /// <summary>
    /// The methods of the in-app agents' UI service (ServiceNames.UIService) that the service proxy
    /// calls; each constant is the method's name.
    /// </summary>
    public static class MethodNames
    {
        public const string ClearPropertyValue = "ClearPropertyValue";
        public const string GetAttachedPropertyDefinitions = "GetAttachedPropertyDefinitions";
        public const string GetChildren = "GetChildren";
        public const string GetChildrenCollections = "GetChildrenCollections";
        public const string GetPropertyDefinitions = "GetPropertyDefinitions";
        public const string GetPropertyValueSources = "GetPropertyValueSources";
        public const string GetPropertyValues = "GetPropertyValues";
        public const string GetRootObjects = "GetRootObjects";
        public const string GetTypeDefinition = "GetTypeDefinition";
        public const string GetTypeDefinitions = "GetTypeDefinitions";
        public const string GetXaml = "GetXaml";
        public const string RemoveMember = "RemoveMember";
        public const string Search = "Search";
        public const string SelectElement = "SelectElement";
        public const string SetPropertyValue = "SetPropertyValue";
        public const string SetSelectionSettings = "SetSelectionSettings";
        public const string SyncSelectedElement = "SyncSelectedElement";
    }
}
