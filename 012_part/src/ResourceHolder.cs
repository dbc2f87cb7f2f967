/// <summary>
/// Owns one DisposableResource created at construction, hands out that same instance, and forwards
/// Dispose and Refresh to it.
/// </summary>
internal sealed class ResourceHolder : HolderBase, System.IDisposable {
    private readonly DisposableResource resource;
    public ResourceHolder() {
        resource = new DisposableResource();
    }
    /// <summary>
    /// Callers get the held instance itself, so disposing this holder also disposes what they
    /// received.
    /// </summary>
    public DisposableResource GetResource() {
        return resource;
    }
    public void Dispose() {
        resource.Dispose();
    }
    public void Refresh() {
        resource.Refresh();
    }
}
