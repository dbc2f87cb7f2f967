/*
 * Three selection border thicknesses, none, thin and thick, numbered 0 to 2.
 */
namespace FirstFloor.XamlSpy
{
    public enum SelectionBorderThickness
    {
        None = 0,
        Thin = 1,
        Thick = 2
    }
}
