using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using FirstFloor.XamlSpy.Networking;
using Xunit;
using RpcSerializer = ArrayTypeCatalog;

namespace FirstFloor.XamlSpy.Tests
{
    public class AgentWireTests
    {
        private static List<object> Parse(RpcSerializer serializer, byte[] data, int chunkSize)
        {
            var state = new ReceiveState();
            var messages = new List<object>();
            for (int i = 0; i < data.Length; i += chunkSize)
                serializer.ParseMessages(data.Skip(i).Take(chunkSize).ToArray(), state, (message, size) => messages.Add(message));
            return messages;
        }

        [Fact]
        public void RequestTravelsWithItsArgumentsInPieces()
        {
            var serializer = new RpcSerializer();
            var appId = Guid.NewGuid();
            var request = new _Request
            {
                RequestId = 7,
                ServiceName = "obj-rpc",
                MethodName = "GetMembers",
                Args = new object[] { new _ObjectIdentifier { Scheme = "visual", Key = "12", MemberPath = "Content" }, true, appId, new[] { "a", "b" } }
            };

            var packet = serializer.SerializeWithLengthPrefix(request);
            Assert.Equal(packet.Length - 4, BitConverter.ToInt32(packet, 0));

            // 3-byte pieces split both the length prefix and the body
            var result = (_Request)Assert.Single(Parse(serializer, packet, 3));
            Assert.Equal(7, result.RequestId);
            Assert.Equal("obj-rpc.GetMembers", result.ToString());
            Assert.Equal(new _ObjectIdentifier { Scheme = "visual", Key = "12", MemberPath = "Content" }, result.Args[0]);
            Assert.Equal(true, result.Args[1]);
            Assert.Equal(appId, result.Args[2]);
            Assert.Equal(new[] { "a", "b" }, result.Args[3]);
        }

        [Fact]
        public void ResponsesThatArriveTogetherAreReadInOrder()
        {
            var serializer = new RpcSerializer();
            var page = new _Response
            {
                RequestId = 1,
                Result = new _TreeObjectCollectionPage
                {
                    TotalCount = 1,
                    PageSize = 10,
                    Items = new[] { new _TreeObject { Id = new _ObjectIdentifier { Scheme = "visual", Key = "1" }, DisplayName = "Window", TypeId = 4, SourceInfo = "MainWindow.xaml|3" } }
                }
            };
            var error = new _Response { RequestId = 2, Result = new _Exception { FullTypeName = "System.ArgumentException", Message = "Could not find object 9" } };
            var registration = new _Response { RequestId = 3, Result = new _AppRegistration { EndPoint = "127.0.0.1:4530", SelectionSettings = new _SelectionSettings { Options = SelectionOptions.Default, Color = 0xffff0000 } } };

            var data = serializer.SerializeWithLengthPrefix(page).Concat(serializer.SerializeWithLengthPrefix(error)).Concat(serializer.SerializeWithLengthPrefix(registration)).ToArray();
            var messages = Parse(serializer, data, data.Length).Select(m => (_Response)m).ToList();

            Assert.Equal(new long[] { 1, 2, 3 }, messages.Select(m => m.RequestId));
            var items = ((_TreeObjectCollectionPage)messages[0].Result).Items;
            Assert.Equal("Window", Assert.Single(items).DisplayName);
            Assert.Equal("MainWindow.xaml|3", items[0].SourceInfo);
            Assert.Equal(error.Result, messages[1].Result);
            Assert.Equal(SelectionOptions.Default, ((_AppRegistration)messages[2].Result).SelectionSettings.Options);
        }
    

        private class RecordingClient : FirstFloor.XamlSpy.Networking.TcpClient
        {
            public readonly List<byte> Received = new List<byte>();
            public readonly List<string> Closed = new List<string>();
            public readonly ManualResetEventSlim Done = new ManualResetEventSlim();

            protected override void OnDataReceived(byte[] data) { lock (Received) Received.AddRange(data); }
            protected override void OnClosed(string reason) { Closed.Add(reason); Done.Set(); }
            public void Send(byte[] data) { SendData(data); }
        }

        [Fact]
        public void TcpClientExchangesDataUntilTheRemotePartyCloses()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                var client = new RecordingClient();
                var port = ((IPEndPoint)listener.LocalEndpoint).Port;
                var accepted = listener.AcceptSocketAsync();
                Assert.True(client.ConnectAsync("localhost:" + port).Wait(20000));
                Assert.Equal(ConnectionStatus.Connected, client.Status);
                Assert.Throws<AggregateException>(() => client.ConnectAsync("localhost:" + port).Wait());

                using (var server = accepted.Result)
                {
                    client.Send(new byte[] { 1, 2, 3 });
                    var buffer = new byte[3];
                    Assert.Equal(3, server.Receive(buffer));
                    Assert.Equal(new byte[] { 1, 2, 3 }, buffer);
                    server.Send(new byte[] { 4, 5 });
                    server.Shutdown(SocketShutdown.Both);
                }

                Assert.True(client.Done.Wait(20000));
                Assert.Equal(new byte[] { 4, 5 }, client.Received);
                Assert.Equal(new[] { "Connection closed by remote party" }, client.Closed);
                Assert.Equal(ConnectionStatus.Disconnected, client.Status);
                Assert.Null(client.RemoteEndPoint);
                client.Close();
                Assert.Single(client.Closed);
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
