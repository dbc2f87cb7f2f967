namespace FirstFloor.XamlSpy.Build.Tasks {
    /// <summary>
    /// The code that DecorateXaml adds to the app: the attached properties that the decorated XAML
    /// sets, the same start code that IncludeXamlSpy writes.
    /// </summary>
    internal static class TypeResolverGenerator {
        public static string GenerateCsharp() {
            return ServiceCode.CSharp;
        }

        public static string GenerateVB() {
            return ServiceCode.VisualBasic;
        }
    }
}
