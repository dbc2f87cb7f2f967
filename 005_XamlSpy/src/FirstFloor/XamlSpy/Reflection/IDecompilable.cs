using System.Threading.Tasks;

namespace FirstFloor.XamlSpy.Reflection {
    public interface IDecompilable {
        bool CanDecompile(IDecompiler decompiler);
        Task DecompileAsync(IDecompiler decompiler);
    }
}
