namespace FirstFloor.XamlSpy
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Identifies an object of the inspected app: the dependency object by id, and a value inside it by
    /// property path (null for the dependency object itself).
    /// </summary>
    [DataContract(Name = "oid")]
    public partial class ObjectIdentifier
    {
        public ObjectIdentifier()
        {
        }

        [DataMember(Name = "d")]
        public Guid DependencyId { get; set; }

        [DataMember(Name = "p")]
        public string PropertyPath { get; set; }
    }
}
