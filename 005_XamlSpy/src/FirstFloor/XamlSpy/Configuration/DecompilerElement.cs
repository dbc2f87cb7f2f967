/*
 * Holds four optional tool paths. Each starts null, and null ones are left out when saved.
 */
namespace FirstFloor.XamlSpy.Configuration
{
    public class DecompilerElement
    {
        public string DotPeekPath { get; set; }

        public string ILSpyPath { get; set; }

        public string JustDecompilePath { get; set; }

        public string ReflectorPath { get; set; }
    }
}
