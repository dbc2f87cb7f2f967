namespace FirstFloor.XamlSpy.Services
{
    /// <summary>
    /// The app's visual tree service ("visual-rpc"): selection, bitmaps, the automation object of a
    /// visual, and the events of the visual tree.
    /// </summary>
    public class VisualTreeService : ServiceProxy
    {
    }
}
