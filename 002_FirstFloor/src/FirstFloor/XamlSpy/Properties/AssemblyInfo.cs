using System.Reflection;
using System.Runtime.CompilerServices;

// The agent's version. What an app reports when it registers is the version of the client it runs
// (DeploymentHelper, built in 005), which 005 sets alike.
[assembly: AssemblyFileVersion("3.0.0.0")]
[assembly: InternalsVisibleTo("XamlSpy.Tests")]
