/*
 * Serializes a single SelectionSettings value under the contract name "clientri" and the member
 * name "s".
 */
namespace FirstFloor.XamlSpy
{
    using System.Runtime.Serialization;

    [DataContract(Name = "clientri")]
    public class ClientRegistrationInfo
    {
        public ClientRegistrationInfo()
        {
        }

        [DataMember(Name = "s")]
        public SelectionSettings SelectionSettings { get; set; }
    }
}
