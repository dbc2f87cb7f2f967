namespace FirstFloor.XamlSpy
{
    using System.Runtime.Serialization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Markup;

    /// <summary>
    /// Represents a bitmap.
    /// </summary>
    [DataContract(Name = "b")]
    public class _Bitmap
    {
        /// <summary>
        /// Gets or sets pixel width.
        /// </summary>
        [DataMember(Name = "w")]
        public int PixelWidth { get; set; }
        
        /// <summary>
        /// Gets or sets pixel height.
        /// </summary>
        [DataMember(Name = "h")]
        public int PixelHeight { get; set; }

        /// <summary>
        /// Gets or sets pixel data.
        /// </summary>
        [DataMember(Name = "p")]
        public byte[] Pixels { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether pixel data is in bgra format.
        /// </summary>
        [DataMember(Name = "b")]
        public bool IsBgra { get; set; }
    }
}
