using System.Reflection;
using System.Runtime.CompilerServices;

// The agent's version. What an app reports when it registers is the version of the client it runs
// (DeploymentHelper, built in 005), which 005 sets alike.
[assembly: AssemblyFileVersion("3.0.0.0")]
[assembly: InternalsVisibleTo("XamlSpy.Tests")]
// The Visual Studio package (009) shows App.Views.VisualizerView in its visualizer tool window and
// hands it the view model (SetViewModel).
[assembly: InternalsVisibleTo("FirstFloor.XamlSpy.VisualStudio")]
