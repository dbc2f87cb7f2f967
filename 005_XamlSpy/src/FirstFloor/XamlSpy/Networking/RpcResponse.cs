using System.Runtime.Serialization;

namespace FirstFloor.XamlSpy.Networking {
    /// <summary>
    /// The answer to the RpcRequest of the same RequestId: the method's result, or, when IsError is
    /// set, the error message.
    /// </summary>
    [DataContract]
    public class RpcResponse {
        [DataMember]
        public long RequestId { get; set; }

        [DataMember]
        public object Result { get; set; }

        [DataMember]
        public bool IsError { get; set; }
    }
}
