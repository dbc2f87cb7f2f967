namespace FirstFloor.XamlSpy.Networking
{
    /// <summary>
    /// State of a TCP client's connection.
    /// </summary>
    internal enum ConnectionStatus
    {
        Disconnected,
        Connecting,
        Connected
    }
}
