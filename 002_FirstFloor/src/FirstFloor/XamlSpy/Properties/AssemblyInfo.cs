using System.Reflection;
using System.Runtime.CompilerServices;

// The agent reports this version when it registers (DeploymentHelper.DefineMe); the desktop side
// accepts agents of major version 3.
[assembly: AssemblyFileVersion("3.0.0.0")]
[assembly: InternalsVisibleTo("XamlSpy.Tests")]
