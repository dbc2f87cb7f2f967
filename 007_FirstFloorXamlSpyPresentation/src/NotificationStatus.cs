namespace FirstFloor.XamlSpy.Presentation
{
    /// <summary>
    /// How much a notification matters; a higher status is shown before a lower one.
    /// </summary>
    public enum NotificationStatus
    {
        None,
        Info,
        Warning,
        Error,
        Critical
    }
}
