// Stand-in for FirstFloor.ModernUI (not available here): holds only what this code base calls,
// written from its callers.
namespace FirstFloor.ModernUI.Presentation
{
    /// <summary>
    /// The app's font size setting.
    /// </summary>
    public enum FontSize
    {
        Large,
        Small
    }
}
