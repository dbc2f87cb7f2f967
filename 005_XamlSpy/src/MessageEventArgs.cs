using System;

/// <summary>
/// Tells which end point a routed message came from (RpcClient raises it when a client closes).
/// </summary>
internal sealed class MessageEventArgs : EventArgs
{
    public MessageEventArgs(string endPoint, string message)
    {
        this.EndPoint = endPoint;
        this.Message = message;
    }

    public string EndPoint { get; private set; }

    public string Message { get; private set; }
}
