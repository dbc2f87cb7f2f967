/*
 * Width of the selection highlight border: none, thin or thick.
 */
namespace FirstFloor.XamlSpy {
    public enum SelectionBorderThickness {
        None,
        Thin,
        Thick,
    }
}
