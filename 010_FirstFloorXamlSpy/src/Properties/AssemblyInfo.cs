using System.Reflection;

// Sent as ClientInfo.XamlSpyVersion; the relay service takes clients of major version 2 and up.
[assembly: AssemblyVersion("2.0.0.0")]
