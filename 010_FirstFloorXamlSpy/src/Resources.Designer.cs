namespace FirstFloor.XamlSpy {
    internal static class Resources {
        public static string RpcServiceAlreadyExists {
            get {
                return "RPC service '{0}' already exists";
            }
        }

        public static string InvalidRpcServiceType {
            get {
                return "Type '{0}' is not a valid RPC service type";
            }
        }

        public static string UnexpectedToken {
            get {
                return "Unexpected token";
            }
        }

        public static string PolicyServerAddressInUse {
            get {
                return "Policy server address {0} is already in use";
            }
        }

        public static string UnknownTokenType {
            get {
                return "Unknown token type";
            }
        }
    }
}
