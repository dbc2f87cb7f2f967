using System;

namespace FirstFloor.XamlSpy.Services {
    /// <summary>
    /// An inspected application and an inspector window waiting for their peer connection: the end
    /// point of each side is set when that side's peer connection has registered.
    /// </summary>
    internal class P2PClientPair {
        public ClientInfo Client1Info { get; set; }
        public ClientInfo Client2Info { get; set; }

        public Guid Client1Id {
            get { return Client1Info.ClientId; }
        }

        public Guid Client2Id {
            get { return Client2Info.ClientId; }
        }

        public string Client1EndPoint { get; private set; }
        public string Client2EndPoint { get; private set; }

        public void SetClient1(string endPoint) {
            Client1EndPoint = endPoint;
        }

        public void SetClient2(string endPoint) {
            Client2EndPoint = endPoint;
        }
    }
}
