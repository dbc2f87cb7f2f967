using System.Reflection;
using System.Runtime.CompilerServices;

// The tests drive the relay server and the settings helpers through their internal classes.
[assembly: InternalsVisibleTo("XamlSpy.Tests")]
// The WPF agent speaks the P2P wire through the same serializer, handler and receive state.
[assembly: InternalsVisibleTo("XamlSpy.Wpf")]
// The agent (002) runs the object generation's client built here, with its internal helpers.
[assembly: InternalsVisibleTo("FirstFloor.XamlSpy")]
// The Visual Studio package (009) calls the same ThreadHelper, NetworkingUtility and TextFormatter.
[assembly: InternalsVisibleTo("FirstFloor.XamlSpy.VisualStudio")]
// An app reports the version of the client it runs when it registers (DeploymentHelper.DefineMe,
// built here); the registration server accepts major version 3.
[assembly: AssemblyFileVersion("3.0.0.0")]
