using System;

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// An app connected to or disconnected from the inspector.
    /// </summary>
    public class ClientEventArgs : EventArgs
    {
        public ClientEventArgs(Client client)
        {
            this.Client = client;
        }

        public Client Client { get; private set; }
    }
}
