namespace FirstFloor.XamlSpy.Services
{
    /// <summary>
    /// The app's automation tree service ("automation-rpc"): patterns, and the visual of an
    /// automation object.
    /// </summary>
    public class RemoteAppService : ServiceProxy
    {
    }

    /// <summary>
    /// The app's Xamarin.Forms tree service ("forms-rpc"): the visual of a forms object.
    /// </summary>
    public class FormsTreeService : ServiceProxy
    {
    }

    /// <summary>
    /// The app's diagnostics information; no call of the desktop uses it.
    /// </summary>
    public class DiagnosticsInformationService : ServiceProxy
    {
    }

    /// <summary>
    /// The app's storage tree service ("storage-rpc"): the content of a file of the storage tree.
    /// </summary>
    public class StorageFileService : ServiceProxy
    {
    }
}
