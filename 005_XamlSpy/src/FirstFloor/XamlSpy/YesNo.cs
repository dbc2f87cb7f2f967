/*
 * Two-value answer in which No is zero, the default value.
 */
namespace FirstFloor.XamlSpy {
    public enum YesNo {
        No,
        Yes,
    }
}
