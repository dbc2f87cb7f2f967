/*
 * Yes/No choice that lets property grids show a flag as words, as LicenseSettings.Expired does.
 */
namespace FirstFloor.XamlSpy.VisualStudio.Settings
{
    public enum YesNo
    {
        No = 0,
        Yes = 1,
    }
}
