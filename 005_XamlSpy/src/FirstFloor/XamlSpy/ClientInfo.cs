/*
 * Describes one connected client for serialization. It covers the client's id and XamlSpy version,
 * client type, platform details, automation id and tag, main window handle, and whether it is a
 * remote device with its end point. Each member is stored under a short name of one to four
 * letters, so any change to these names changes the serialized form.
 */
namespace FirstFloor.XamlSpy
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// The contract name "a" is also the AutomationId member's name. Contract and member names are
    /// separate scopes.
    /// </summary>
    [DataContract(Name = "a")]
    public class ClientInfo
    {
        public ClientInfo()
        {
        }

        [DataMember(Name = "i")]
        public Guid ClientId { get; set; }

        [DataMember(Name = "v")]
        public string XamlSpyVersion { get; set; }

        [DataMember(Name = "n")]
        public string Name { get; set; }

        [DataMember(Name = "t")]
        public ClientType ClientType { get; set; }

        [DataMember(Name = "p")]
        public Platform Platform { get; set; }

        [DataMember(Name = "sp")]
        public string SubPlatform { get; set; }

        [DataMember(Name = "pver")]
        public string PlatformVersion { get; set; }

        [DataMember(Name = "a")]
        public string AutomationId { get; set; }

        [DataMember(Name = "tg")]
        public string Tag { get; set; }

        [DataMember(Name = "h")]
        public int MainWindowHandle { get; set; }

        [DataMember(Name = "rd")]
        public bool IsRemoteDevice { get; set; }

        [DataMember(Name = "re")]
        public string RemoteEndPoint { get; set; }
    }
}
