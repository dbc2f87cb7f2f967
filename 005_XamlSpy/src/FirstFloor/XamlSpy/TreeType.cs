/*
 * Chooses between the logical tree and the visual tree.
 */
namespace FirstFloor.XamlSpy {
    public enum TreeType {
        Logical,
        Visual,
    }
}
