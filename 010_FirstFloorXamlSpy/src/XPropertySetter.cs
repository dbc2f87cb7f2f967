using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using Windows.UI.Xaml;
using FirstFloor.XamlSpy.ComponentModel;

namespace FirstFloor.XamlSpy
{
    /// <summary>
    /// Represents a operation that sets a property value.
    /// </summary>
    [DataContract(Name = "xp")]
    public class XPropertySetter
    {
        /// <summary>
        /// Gets or sets the property name.
        /// </summary>
        [DataMember(Name = "n")]
        public String Name { get; set; }

        /// <summary>
        /// Gets or sets the property value.
        /// </summary>
        [DataMember(Name = "v")]
        public String Value { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is simple value.
        /// </summary>
        [DataMember(Name = "p")]
        public Boolean IsPrimitiveValue { get; set; }
    }
}
