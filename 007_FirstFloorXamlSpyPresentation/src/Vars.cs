namespace FirstFloor.XamlSpy.Presentation
{
    /// <summary>
    /// Names of the notification bar: its properties, and the icons of the statuses.
    /// </summary>
    internal static class Vars
    {
        public const string Notification = "Notification";
        public const string StatusIcon = "StatusIcon";
        public const string IsVisible = "IsVisible";
        public const string HasClearNotificationButton = "HasClearNotificationButton";
        public const string FCritical = "StatusCritical";
        public const string FInfo = "StatusInfo";
        public const string FWarning = "StatusWarning";
    }
}
