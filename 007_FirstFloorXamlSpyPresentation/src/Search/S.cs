namespace FirstFloor.XamlSpy.Presentation.Search
{
    /// <summary>
    /// Texts of the search nodes of the connected apps, and the names of their properties that
    /// change.
    /// </summary>
    internal static class S
    {
        public const string NoResultsFound = "No results found";
        public const string PleaseWait = "Searching...";
        public const string PropertyMaxResultCount = "Maximum results";
        public const string PropertyMaxResultCountDescription = "The largest number of results shown.";
        public const string PropertyResultCount = "ResultCount";
        public const string PropertyResultDescription = "ResultDescription";
        public const string PropertyResultDescriptionDescription = "The number of results found.";
        public const string PropertyResultDescriptionName = "Results";
        public const string PropertyTextForeground = "TextForeground";
        public const string ResultSingular = "result";
        public const string ResultsFound = "More than {0} results";
        public const string SearchStorage = "storage";
        public const string SearchStorageIcon = "storage";
        public const string SearchStorageOpen = "storage-open";
        public const string SearchUserInterface = "user interface";
        public const string SearchUserInterfaceIcon = "/Img/applications16.png";
    }
}
