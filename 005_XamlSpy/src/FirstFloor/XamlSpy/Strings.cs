namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// Messages of the relay server and the service proxies.
    /// </summary>
    internal static class Strings
    {
        public const string Main_ByteEndPoint = "No pending peer connection for end point {0}";
        public const string Main_ByteEndPoint2 = "Process {0} {1} at {2} disconnected.";
        public const string Main_OpeningP2PConnection2 = "Opening peer connection between {0} and {1}.";
        public const string Main_InternalErrorUNSPECIFIED = "Internal error: both clients of a pair are of the same type.";
        public const string Services_DownloadingFile1 = "Downloading {0} ({1})";
    }
}
