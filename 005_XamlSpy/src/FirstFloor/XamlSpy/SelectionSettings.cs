namespace FirstFloor.XamlSpy
{
    using System.Runtime.Serialization;

    /// <summary>
    /// How an inspected application highlights the selected element (P2P generation wire). Color is
    /// packed as ARGB, alpha in the high byte.
    /// </summary>
    [DataContract(Name = "selset")]
    public class SelectionSettings
    {
        [DataMember(Name = "a")]
        public bool Animate { get; set; }

        [DataMember(Name = "b")]
        public SelectionBorderThickness BorderThickness { get; set; }

        [DataMember(Name = "c")]
        public uint Color { get; set; }

        [DataMember(Name = "f")]
        public bool Fill { get; set; }

        [DataMember(Name = "tp")]
        public bool SelectTemplatedParent { get; set; }

        [DataMember(Name = "t")]
        public bool ShowTooltip { get; set; }
    }
}
