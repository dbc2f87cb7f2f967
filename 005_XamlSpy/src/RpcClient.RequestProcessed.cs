using System;
using FirstFloor.XamlSpy;

namespace FirstFloor.XamlSpy.Services.Server;

internal sealed partial class RpcClient
{
    /// <summary>
    /// Sends the result of a request that an end point made back to it, unless the request was
    /// one-way; an exception's serialized form is sent like any result.
    /// </summary>
    private void OnRequestProcessed(string endPoint, _Request request, object result)
    {
        if (request.IsOneWay)
        {
            return;
        }

        var data = _serializer.SerializeWithLengthPrefix(new _Response { RequestId = request.RequestId, Result = result });
        Log.Debug("Sending response to {0}: {1}, size={2}", endPoint, request.RequestId, data.Length);

        try
        {
            Send(endPoint, data);
        }
        catch (Exception e)
        {
            Log.Warn(e, "Failed to send response to {0}", endPoint);
        }
    }
}
