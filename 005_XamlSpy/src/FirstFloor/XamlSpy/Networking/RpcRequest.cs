using System.Runtime.Serialization;

namespace FirstFloor.XamlSpy.Networking {
    /// <summary>
    /// A call of a service method on the other side (P2P generation wire). Each request is answered
    /// with an RpcResponse of the same RequestId.
    /// </summary>
    [DataContract]
    public class RpcRequest {
        [DataMember]
        public long RequestId { get; set; }

        [DataMember]
        public string ServiceName { get; set; }

        [DataMember]
        public string MethodName { get; set; }

        [DataMember]
        public object[] Args { get; set; }
    }
}
