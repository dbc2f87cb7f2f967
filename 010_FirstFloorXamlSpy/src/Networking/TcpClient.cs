using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Windows.Networking.Sockets;

namespace FirstFloor.XamlSpy.Networking
{
	/// <summary>
	/// Simple overlapped asynchronous TCP client.
	/// </summary>
	class TcpClient
    {
		private const int BufferSize = 1024 * 8;

		private StreamSocket socket;
		private string remoteEndPoint;

		/// <summary>
		/// Gets boolean telling if client is connected to server.
		/// </summary>
		public bool Connected
		{
			// Connected means remoteEndPoint is set. This happens only after ConnectAsync
			// succeeds, and CloseSocket clears it.
			get { return remoteEndPoint != null; }
		}

		/// <summary>
		/// Gets remote end point.
		/// </summary>
		public string RemoteEndPoint
		{
			get { return remoteEndPoint; }
		}

		/// <summary>
		/// Initiates connection with remote end point.
		/// </summary>
		/// <param name="remoteEndPoint">Remote end point</param>
		public async Task Connect(string remoteEndPoint)
		{
			if (remoteEndPoint == null) throw new ArgumentNullException("remoteEndPoint");

			// Closing clears remoteEndPoint, so a closed client can connect again.
			if (this.remoteEndPoint != null)
				throw new InvalidOperationException("Already connected or busy connecting");

			// Parse end point into host name and service name (port)
			Windows.Networking.HostName hostName;
			string serviceName;
			// Throws ArgumentException when the end point has no ':'.
			NetworkingUtility.ParseEndPoint(remoteEndPoint, out hostName, out serviceName);

			// WinRT manifest capability check
			if (NetworkingUtility.IsRemoteMachine(hostName) && !DeploymentHelper.HasCapability("privateNetworkClientServer"))
			{
				throw new InvalidOperationException("Connecting to remote host requires capability privateNetworkClientServer");
			}

			// Create and connect socket
			this.socket = new StreamSocket();
			await this.socket.ConnectAsync(hostName, serviceName);
			// Set only after a successful connect, so a failed ConnectAsync leaves the client not
			// connected.
			this.remoteEndPoint = remoteEndPoint;
			this.OnConnected();
		}

		/// <summary>
		/// Continuously listens for incoming data while connected.
		/// </summary>
		public async Task Listen()
		{
			// Create stream for reading; works reliably for much larger amounts of data than using DataReader
			var input = this.socket.InputStream.AsStreamForRead(BufferSize);
			byte[] buffer = new byte[BufferSize];

			// The loop ends once CloseSocket clears remoteEndPoint, whether after a read error, a
			// zero-byte read or Close.
			while (this.Connected)
			{
				try
				{
					int bytes = await input.ReadAsync(buffer, 0, BufferSize);

					if (bytes == 0)
					{
						// Connection closed remotely
						CloseSocket(new TcpException("Connection closed by remote party"));
					}

					// The receiver gets an array of exactly the bytes read, which the next read
					// does not overwrite.
					byte[] data = new byte[bytes];
					Array.Copy(buffer, data, bytes);
					OnDataReceived(data);
				}
				catch (Exception exc)
				{
					// Force close socket; immediately to stop trying to receive more data
					CloseSocket(exc);
				}
			}
		}

		/// <summary>
		/// Closes connection.
		/// </summary>
		public void Close()
		{
			// Closing while Connected will cause an exception in receive to be raised which will initiate close of the socket
			CloseSocket(null);
		}

		/// <summary>
		/// Called on connection.
		/// </summary>
		protected virtual void OnConnected()
		{ }

		/// <summary>
		/// Called on disconnection.
		/// </summary>
		protected virtual void OnClosed(Exception error)
		{ }

		/// <summary>
		/// Called when bytes are received from remote end point.
		/// </summary>
		protected virtual void OnDataReceived(byte[] data)
		{
			Debug.WriteLine("Client data: {0} bytes ({1})", data.Length, remoteEndPoint);
		}

		/// <summary>
		/// Send data to remote end point.
		/// </summary>
		/// <param name="data">Data</param>
		protected async Task SendData(byte[] data)
		{
			if (data == null) throw new ArgumentNullException("data");

			// An empty array writes nothing and does not require a connection.
			if (data.Length > 0)
			{
				if (!this.Connected)
					throw new TcpException("Cannot send data; not connected");

				var output = this.socket.OutputStream.AsStreamForWrite();
				await output.WriteAsync(data, 0, data.Length);
				await output.FlushAsync();
			}
		}

		private void CloseSocket(Exception e)
		{
			this.remoteEndPoint = null;

			// The socket check makes OnClosed fire once per connection, even when both Close and
			// the read loop call CloseSocket.
			if (this.socket != null)
			{
				this.socket.Dispose();
				this.socket = null;

				OnClosed(e);
			}
		}
	}
}
