/*
 * Navigates to and edits source code, with per-solution-path checks for whether navigation or
 * updates are supported.
 */
namespace FirstFloor.XamlSpy.ApplicationServices {
    public interface ISourceCodeService {
        bool SupportsAutoNavigate(string solutionPath);
        bool SupportsAutoUpdate(string solutionPath);
        void GoToSource(SourceInfo source);
        void UpdateSource(SourceInfo source, string propertyPath, string propertyValue);
    }
}
