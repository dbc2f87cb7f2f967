using System;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace FirstFloor.XamlSpy.Networking
{
    /// <summary>
    /// Asynchronous TCP client: connects to an end point "address:port", then reads on a background
    /// loop and hands each block of received bytes to OnDataReceived until the connection closes.
    /// </summary>
    internal class TcpClient
    {
        private Socket socket;
        private string remoteEndPoint;
        private object syncRoot = new object();

        /// <summary>
        /// Gets the state of the connection.
        /// </summary>
        public ConnectionStatus Status { get; private set; }

        /// <summary>
        /// Gets the end point this client is connected to; null while disconnected.
        /// </summary>
        public string RemoteEndPoint
        {
            get { return this.remoteEndPoint; }
        }

        /// <summary>
        /// Connects to the remote end point; the task fails when the connection can't be made.
        /// </summary>
        public async Task ConnectAsync(string remoteEndPoint)
        {
            if (remoteEndPoint == null)
                throw new ArgumentNullException("remoteEndPoint");

            var endPoint = NetworkingUtility.ParseEndPoint(remoteEndPoint);
            Socket s;
            lock (this.syncRoot)
            {
                if (this.Status != ConnectionStatus.Disconnected)
                    throw new InvalidOperationException("Already connected or busy connecting");
                this.Status = ConnectionStatus.Connecting;
                this.socket = s = new Socket(endPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            }

            try
            {
                await Task.Factory.FromAsync(s.BeginConnect, s.EndConnect, endPoint, null).ConfigureAwait(false);
            }
            catch (Exception)
            {
                lock (this.syncRoot)
                {
                    this.socket = null;
                    this.Status = ConnectionStatus.Disconnected;
                }
                s.Close();
                throw;
            }

            this.remoteEndPoint = remoteEndPoint;
            this.Status = ConnectionStatus.Connected;
            this.OnConnected();
            this.Listen(s);
        }

        /// <summary>
        /// Closes the connection.
        /// </summary>
        public void Close()
        {
            this.CloseSocket("Connection closed");
        }

        protected virtual void OnConnected()
        {
        }

        protected virtual void OnClosing(string reason)
        {
        }

        protected virtual void OnClosed(string reason)
        {
        }

        protected virtual void OnDataReceived(byte[] data)
        {
        }

        /// <summary>
        /// Sends the data; calls are serialized, so packets of two callers never interleave.
        /// </summary>
        protected void SendData(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("data");

            lock (this.syncRoot)
            {
                if (this.Status != ConnectionStatus.Connected)
                    throw new InvalidOperationException("Cannot send data; not connected");
                this.socket.Send(data);
            }
        }

        private async void Listen(Socket s)
        {
            var buffer = new byte[NetworkingUtility.BufferSize];
            while (true)
            {
                int count;
                try
                {
                    count = await Task.Factory.FromAsync<int>(s.BeginReceive(buffer, 0, buffer.Length, SocketFlags.None, null, null), s.EndReceive).ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    this.CloseSocket(s, e.Message);
                    return;
                }

                if (count == 0)
                {
                    this.CloseSocket(s, "Connection closed by remote party");
                    return;
                }

                var data = new byte[count];
                Array.Copy(buffer, data, count);
                try
                {
                    this.OnDataReceived(data);
                }
                catch (Exception e)
                {
                    // data that can't be read ends the connection
                    this.CloseSocket(s, e.Message);
                    return;
                }
            }
        }

        private void CloseSocket(string reason)
        {
            this.CloseSocket(this.socket, reason);
        }

        /// <summary>
        /// Closes the given socket if it is still this client's; OnClosing and OnClosed run once
        /// per connection.
        /// </summary>
        private void CloseSocket(Socket s, string reason)
        {
            lock (this.syncRoot)
            {
                if (s == null || s != this.socket || this.Status != ConnectionStatus.Connected)
                    return;
                this.socket = null;
            }

            this.OnClosing(reason);
            try
            {
                s.Shutdown(SocketShutdown.Both);
            }
            catch (SocketException)
            {
            }
            s.Close();

            lock (this.syncRoot)
            {
                this.remoteEndPoint = null;
                this.Status = ConnectionStatus.Disconnected;
            }
            this.OnClosed(reason);
        }
    }
}
