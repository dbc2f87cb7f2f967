using System;

namespace FirstFloor.XamlSpy.Networking
{
    /// <summary>
    /// Raised by <see cref="TcpClient"/> when the connection is closed by the remote party or is
    /// used while not connected.
    /// </summary>
    public class TcpException : Exception
    {
        public TcpException(string message)
            : base(message)
        {
        }
    }
}
