using System.Runtime.CompilerServices;

// The tests drive the relay server and the settings helpers through their internal classes.
[assembly: InternalsVisibleTo("XamlSpy.Tests")]
