using System.Runtime.CompilerServices;

// The tests drive the relay server and the settings helpers through their internal classes.
[assembly: InternalsVisibleTo("XamlSpy.Tests")]
// The WPF agent speaks the P2P wire through the same serializer, handler and receive state.
[assembly: InternalsVisibleTo("XamlSpy.Wpf")]
