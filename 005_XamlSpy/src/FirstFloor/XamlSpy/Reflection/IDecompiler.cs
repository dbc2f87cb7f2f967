/*
 * Contract for an external tool located by an executable path. It validates a candidate path,
 * persists its settings through SaveToConfig, opens assemblies, and reports through
 * SupportsOpenType whether it can open a single type by full name.
 */
namespace FirstFloor.XamlSpy.Reflection {
    public interface IDecompiler {
        string Name { get; }
        string FileDialogFilter { get; }
        bool IsEnabled { get; }
        string ExePath { get; set; }
        bool SupportsOpenType { get; }

        bool IsValidExePath(string exePath);
        void OpenAssemblies(params AssemblyInfo[] assemblies);
        void OpenType(AssemblyInfo assembly, string fullTypeName);
        bool SaveToConfig();
    }
}
