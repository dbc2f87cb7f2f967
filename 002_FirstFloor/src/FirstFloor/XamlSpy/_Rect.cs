namespace FirstFloor.XamlSpy
{
    using System.Runtime.Serialization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Markup;

    /// <summary>
    /// Represents a rectangle.
    /// </summary>
    [DataContract(Name = "r")]
    public class _Rect
    {
        /// <summary>
        /// Gets or sets X.
        /// </summary>
        [DataMember(Name = "x")]
        public double X { get; set; }
        
        /// <summary>
        /// Gets or sets Y.
        /// </summary>
        [DataMember(Name = "y")]
        public double Y { get; set; }
        
        /// <summary>
        /// Gets or sets width.
        /// </summary>
        [DataMember(Name = "w")]
        public double Width { get; set; }
        
        /// <summary>
        /// Gets or sets height.
        /// </summary>
        [DataMember(Name = "h")]
        public double Height { get; set; }
    }
}
