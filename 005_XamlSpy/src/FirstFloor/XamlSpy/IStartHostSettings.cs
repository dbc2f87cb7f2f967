/*
 * Exposes one read-only setting: whether the start host checks for updates.
 */
namespace FirstFloor.XamlSpy {
    public interface IStartHostSettings {
        bool CheckForUpdates { get; }
    }
}
