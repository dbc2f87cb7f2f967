using System;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using FirstFloor.XamlSpy;
using FirstFloor.XamlSpy.Networking;
using NLog;

internal sealed class SocketConnection
{
	private readonly TcpServer _server;

	private readonly Socket _socket;

	private readonly string _remoteAddress;

	private readonly bool _isRemote;

	private readonly SocketAsyncEventArgs _receiveArgs;

	private readonly SocketAsyncEventArgs _sendArgs;

	private bool _isSending;

	private SendQueue _sendQueue = new SendQueue();

	private byte[] _receiveBuffer = new byte[8192];

	private byte[] _sendBuffer = new byte[8192];

	private object _syncRoot = new object();

	private static Logger Log = LogManager.GetLogger("ClientSocketHandler");

	public SocketConnection(TcpServer server, Socket socket)
	{
		this._server = server;
		this._socket = socket;
		this._socket.ReceiveBufferSize = 8192;
		this._socket.SendBufferSize = 8192;
		this._socket.NoDelay = true;
		this._remoteAddress = NetworkingUtility.ToString(socket.RemoteEndPoint);
		this._isRemote = (((IPEndPoint)socket.RemoteEndPoint).Address.Equals(((IPEndPoint)socket.LocalEndPoint).Address) == false);
		this._receiveArgs = new SocketAsyncEventArgs();
		this._receiveArgs.SetBuffer(this._receiveBuffer, 0, this._receiveBuffer.Length);
		this._receiveArgs.Completed += this.OnReceiveCompleted;
		this._sendArgs = new SocketAsyncEventArgs();
		this._sendArgs.SetBuffer(this._sendBuffer, 0, this._sendBuffer.Length);
		this._sendArgs.Completed += this.OnSendCompleted;
	}

	public string RemoteAddress()
	{
		return this._remoteAddress;
	}

	public bool IsRemote()
	{
		return this._isRemote;
	}

	public void Send(byte[] data)
	{
		lock (this._syncRoot)
		{
			this._sendQueue.Enqueue(data);
		}
		this.SendPending();
	}

	public void Close()
	{
		this._socket.Close();
		lock (this._syncRoot)
		{
			this._sendQueue.Clear();
		}
		this._sendArgs.Dispose();
		this._receiveArgs.Dispose();
	}

	internal void StartReceive()
	{
		if (this._socket.Connected)
		{
			if (this._socket.ReceiveAsync(this._receiveArgs) == false)
			{
				this.OnReceiveCompleted(this._socket, this._receiveArgs);
			}
		}
	}

	private void SendPending()
	{
		int count = 0;
		lock (this._syncRoot)
		{
			if (this._isSending == false)
			{
				count = this._sendQueue.Dequeue(this._sendBuffer);
				this._isSending = (count > 0);
			}
		}
		if (count > 0 && this._socket.Connected)
		{
			this._sendArgs.SetBuffer(0, count);
			if (this._socket.SendAsync(this._sendArgs) == false)
			{
				this.OnSendCompleted(this._socket, this._sendArgs);
			}
		}
	}

	private void OnReceiveCompleted(object sender, SocketAsyncEventArgs args)
	{
		if (SocketError.Success == args.SocketError)
		{
			if (args.BytesTransferred == 0)
			{
				SocketConnection.Log.Trace("Client disconnecting, EndPoint: {0}.", this._remoteAddress);
				this._server.Disconnect(this._remoteAddress, ErrorMessages.ConnectionClosed());
				return;
			}
			byte[] data = new byte[args.BytesTransferred];
			Array.Copy(args.Buffer, data, args.BytesTransferred);
			try
			{
				this._server.OnDataReceived(this, data);
				this.StartReceive();
				return;
			}
			catch (Exception exception)
			{
				SocketConnection.Log.Warn<string, Exception>(CultureInfo.InvariantCulture, "Processing message from client failed, EndPoint: {0}", this._remoteAddress, exception);
				SocketConnection.Log.Trace("Client disconnecting, EndPoint: {0}.", this._remoteAddress);
				this._server.Disconnect(this._remoteAddress, exception.GetRootCauseMessage());
				return;
			}
		}
		SocketConnection.Log.Trace("Client disconnected, EndPoint: {0}.", this._remoteAddress);
		if (SocketError.OperationAborted != args.SocketError)
		{
			this._server.Disconnect(this._remoteAddress, this.GetErrorMessage(args.SocketError));
		}
	}

	private void OnSendCompleted(object sender, SocketAsyncEventArgs args)
	{
		if (SocketError.Success == args.SocketError)
		{
			lock (this._syncRoot)
			{
				this._isSending = false;
			}
			this.SendPending();
			return;
		}
		SocketConnection.Log.Trace("Client disconnected, EndPoint: {0}.", this._remoteAddress);
		this._server.Disconnect(this._remoteAddress, this.GetErrorMessage(args.SocketError));
	}

	private string GetErrorMessage(SocketError socketError)
	{
		if (socketError == SocketError.ConnectionReset)
		{
			return ErrorMessages.ConnectionClosed();
		}
		return socketError.ToString();
	}
}
