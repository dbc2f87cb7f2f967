/*
 * Two-state value for whether a package needs elevated permissions.
 */
namespace FirstFloor.XamlSpy.Platforms.Packaging {
    public enum ElevatedPermissions {
        NotRequired,
        Required,
    }
}
